namespace SelroTro.MotoCls.Kontrahent
{
    /// <summary>
    /// Odbiorca towaru kontrahenta (jeden na kontrahenta).
    /// </summary>
    public class DcKontrOdbiorca
    {
        public string Nazwa { get; set; }

        public string Ulica { get; set; }

        public string KodPocztowy { get; set; }

        public string Miejscowosc { get; set; }

        public string Panstwo { get; set; }
    }
}

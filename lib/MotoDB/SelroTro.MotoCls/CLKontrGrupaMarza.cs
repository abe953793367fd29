namespace SelroTro.MotoCls
{
    /// <summary>
    /// Minimalna marża kontrahenta w bazie (grupie) rabatowej.
    /// </summary>
    public class CLKontrGrupaMarza
    {
        public int Baza { get; set; }

        public string Nazwa { get; set; }

        public decimal Marza { get; set; }
    }
}

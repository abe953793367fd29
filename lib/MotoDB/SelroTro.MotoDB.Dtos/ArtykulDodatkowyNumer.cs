namespace SelroTro.MotoDB.Dtos
{
    /// <summary>
    /// Dodatkowy numer artykułu prefiks.indeks z importu.
    /// </summary>
    public class ArtykulDodatkowyNumer
    {
        public string Prefiks { get; set; }

        public string Indeks { get; set; }

        public string Numer { get; set; }
    }
}

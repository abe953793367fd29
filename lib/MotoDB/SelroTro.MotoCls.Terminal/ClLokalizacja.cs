namespace SelroTro.MotoCls.Terminal
{
    /// <summary>
    /// Lokalizacja magazynowa na terminalu, ze stanem artykułu (MagId) na niej.
    /// </summary>
    public class ClLokalizacja
    {
        public int LokalizacjaId { get; set; }

        public string Nazwa { get; set; }

        public string KodKreskowy { get; set; }

        public bool Komis { get; set; }

        public int MagId { get; set; }

        public decimal Stan { get; set; }

        public bool Domyslna { get; set; }
    }
}

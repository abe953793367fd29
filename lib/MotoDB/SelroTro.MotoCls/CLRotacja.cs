namespace SelroTro.MotoCls
{
    /// <summary>
    /// Rotacja artykułu: stan, sprzedaż w okresie, na ile dni starczy stanu i ile zamówić.
    /// </summary>
    public class CLRotacja
    {
        public int ArtId { get; set; }

        public string Prefiks { get; set; }

        public string Indeks { get; set; }

        public string Nazwa { get; set; }

        public decimal Stan { get; set; }

        public decimal Sprzedaz { get; set; }

        /// <summary>
        /// Na ile dni sprzedaży starczy stanu; null gdy w okresie nic nie sprzedano.
        /// </summary>
        public decimal? Rotacja { get; set; }

        public decimal DoZamowienia { get; set; }
    }
}

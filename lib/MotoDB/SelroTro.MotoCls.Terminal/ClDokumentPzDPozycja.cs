namespace SelroTro.MotoCls.Terminal
{
    /// <summary>
    /// Pozycja dokumentu dostawy (PZD) z ilością przyjętą już na PZ.
    /// </summary>
    public class ClDokumentPzDPozycja
    {
        public int PozId { get; set; }

        public int ArtId { get; set; }

        public string Prefiks { get; set; }

        public string Indeks { get; set; }

        public string Nazwa { get; set; }

        public decimal Ilosc { get; set; }

        public decimal IloscPrzyjeta { get; set; }

        public decimal Cena { get; set; }
    }
}

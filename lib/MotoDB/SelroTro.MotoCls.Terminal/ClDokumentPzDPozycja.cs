namespace SelroTro.MotoCls.Terminal
{
    /// <summary>
    /// Pozycja dokumentu dostawy (PZD) z ilością przyjętą już na PZ; na terminalu z ilością zeskanowaną (rozłożoną), rekordem magazynowym i lokalizacją domyślną.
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

        public int DokspId { get; set; }

        public int MagId { get; set; }

        public decimal IloscZeskanowana { get; set; }

        public string Lokalizacja { get; set; }
    }
}

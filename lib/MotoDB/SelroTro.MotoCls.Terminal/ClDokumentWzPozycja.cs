namespace SelroTro.MotoCls.Terminal
{
    /// <summary>
    /// Pozycja WZ do zebrania: ilość, zebrano (skanowanie_wz), rekord magazynowy artykułu i jego lokalizacje.
    /// </summary>
    public class ClDokumentWzPozycja
    {
        public int PozId { get; set; }

        public int ArtId { get; set; }

        public string Prefiks { get; set; }

        public string Indeks { get; set; }

        public string Nazwa { get; set; }

        public decimal Ilosc { get; set; }

        public decimal IloscZebrana { get; set; }

        public int MagId { get; set; }

        public string Lokalizacje { get; set; }
    }
}

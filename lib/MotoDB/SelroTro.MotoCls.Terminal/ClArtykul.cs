namespace SelroTro.MotoCls.Terminal
{
    /// <summary>
    /// Artykuł znaleziony terminalem (po kodzie kreskowym) ze stanem w magazynie (MagId: wiersz stan_magazynowy).
    /// </summary>
    public class ClArtykul
    {
        public int ArtId { get; set; }
        public int MagId { get; set; }
        public string Prefiks { get; set; }
        public string Indeks { get; set; }
        public string Nazwa { get; set; }
        public decimal Stan { get; set; }
    }
}

namespace SelroTro.Ogolne.Dto.Artykuly
{
    /// <summary>
    /// Artykuł, do którego należy kod kreskowy KodKreskowy.
    /// </summary>
    public class ArtykulDto
    {
        public int ArtId { get; set; }

        public string Prefiks { get; set; }

        public string Indeks { get; set; }

        public string Nazwa { get; set; }

        public string KodKreskowy { get; set; }
    }
}

namespace SelroTro.Ogolne.Dto.Artykuly
{
    /// <summary>
    /// Kod kreskowy artykułu.
    /// </summary>
    public class KodKreskowyDto
    {
        public string Kod { get; set; }
    }
}

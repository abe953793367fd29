namespace SelroTro.Ogolne.Dto.Artykuly
{
    /// <summary>
    /// Numer (symbol) artykułu u dostawcy.
    /// </summary>
    public class ArtykulNumerDostawcyDto
    {
        public int KontrId { get; set; }
        public string SkrotKontrahenta { get; set; }
        public string Symbol { get; set; }
    }
}

namespace SelroTro.MotoDB.Dtos
{
    /// <summary>
    /// Symbol dostawcy (Symbol) artykułu ArtId.
    /// </summary>
    public class DostawcaArtMapDto
    {
        public int ArtId { get; set; }

        public string Symbol { get; set; }
    }
}

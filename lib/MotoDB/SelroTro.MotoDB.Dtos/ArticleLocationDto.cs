namespace SelroTro.MotoDB.Dtos
{
    /// <summary>
    /// Domyślna lokalizacja artykułu w magazynie.
    /// </summary>
    public class ArticleLocationDto
    {
        public int ArticleId { get; set; }

        public string Location { get; set; }
    }
}

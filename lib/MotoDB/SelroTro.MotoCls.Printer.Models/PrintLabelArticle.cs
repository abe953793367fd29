namespace SelroTro.MotoCls.Printer.Models
{
    /// <summary>
    /// Artykuł etykiety.
    /// </summary>
    public class PrintLabelArticle
    {
        public int ArticleId { get; set; }
    }
}

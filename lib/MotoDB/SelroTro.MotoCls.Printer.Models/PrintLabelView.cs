/*
 * Ties a user, an article and a barcode together.
 */
namespace SelroTro.MotoCls.Printer.Models
{
    public class PrintLabelView
    {
        public int UserId { get; set; }
        public int ArticleId { get; set; }
        public string Barcode { get; set; }
    }
}

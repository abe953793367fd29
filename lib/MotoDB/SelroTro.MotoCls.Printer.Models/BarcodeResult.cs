/*
 * Pairs one article id with one barcode string.
 */
namespace SelroTro.MotoCls.Printer.Models
{
    public class BarcodeResult
    {
        public int ArticleId { get; set; }
        public string Barcode { get; set; }
    }
}

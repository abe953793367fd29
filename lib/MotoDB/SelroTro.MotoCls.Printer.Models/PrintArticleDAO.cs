/*
 * Code, name and price of one article for a label, with no behaviour.
 */
namespace SelroTro.MotoCls.Printer.Models
{
    /// <summary>Artykuł (prefiks.indeks) na etykietę.</summary>
    public class PrintArticleDAO
    {
        public string Article { get; set; }
        public string Name { get; set; }
        public decimal Price { get; set; }
    }
}

/*
 * Holds an article's sale price, purchase price and stock, keyed by article id.
 */
namespace SelroTro.Ogolne.Dto.KsztaltowanieCeny
{
    public class PriceDTO
    {
        public int ArticleID { get; set; }
        public decimal Price { get; set; }
        public decimal PurchasePrice { get; set; }
        public decimal Stock { get; set; }
    }
}

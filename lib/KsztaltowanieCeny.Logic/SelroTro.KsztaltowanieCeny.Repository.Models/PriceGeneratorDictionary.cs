/*
 * One article's new sale price under a change ID, for PriceChangeService.ChangePrice.
 */
namespace SelroTro.KsztaltowanieCeny.Repository.Models
{
    public class PriceGeneratorDictionary
    {
        public int ArticleID { get; set; }
        public decimal NewPrice { get; set; }
        public string ChangeID { get; set; }
    }
}

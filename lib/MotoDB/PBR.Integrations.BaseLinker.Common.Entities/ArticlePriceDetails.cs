/*
 * Price and VAT for one article, as GetPriceDetails fills them.
 */
namespace PBR.Integrations.BaseLinker.Common.Entities
{
    public class ArticlePriceDetails
    {
        public int ArticleId { get; set; }
        public decimal Price { get; set; }
        public decimal Vat { get; set; }
    }
}

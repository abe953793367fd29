/*
 * Article-to-product link; zero ids and empty SKU are stored as null.
 */
namespace PBR.Integrations.BaseLinker.Common.Entities
{
    public class ArticleBaseLinkerBase
    {
        public int ArticleId { get; set; }
        public int ProductId { get; set; }
        public int ParentId { get; set; }
        public string Sku { get; set; }
    }
}

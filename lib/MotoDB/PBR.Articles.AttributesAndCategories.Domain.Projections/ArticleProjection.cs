/*
 * Holds one article row from the search; AttributeId is null when the article has no attribute.
 */
namespace PBR.Articles.AttributesAndCategories.Domain.Projections
{
    public class ArticleProjection
    {
        public int Id { get; set; }
        public string Prefix { get; set; }
        public string Index { get; set; }
        public string Name { get; set; }
        public int? AttributeId { get; set; }
    }
}

/*
 * Adds the attribute name, category id and category name, all null for articles without an
 * attribute.
 */
namespace PBR.Articles.AttributesAndCategories.Domain.Projections
{
    public class ArticleProjectionExtended : ArticleProjection
    {
        public string AttributeName { get; set; }
        public int? CategoryId { get; set; }
        public string CategoryName { get; set; }
    }
}

/*
 * Extends an attribute row with the name of its category.
 */
namespace PBR.Articles.AttributesAndCategories.Domain.Projections
{
    public class AttributeCategoryProjection : AttributeProjection
    {
        public string CategoryName { get; set; }
    }
}

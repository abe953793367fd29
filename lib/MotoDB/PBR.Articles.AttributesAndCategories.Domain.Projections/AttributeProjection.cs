/*
 * Holds an attribute's id and name with the id of its owning category.
 */
namespace PBR.Articles.AttributesAndCategories.Domain.Projections
{
    public class AttributeProjection
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int CategoryId { get; set; }
    }
}

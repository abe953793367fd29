/*
 * Holds a category's id and name as read from kategoria.
 */
namespace PBR.Articles.AttributesAndCategories.Domain.Projections
{
    public class CategoryProjection
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}

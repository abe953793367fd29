/*
 * Asks for the attributes of category Id; the handler treats 0 as all.
 */
namespace PBR.Articles.AttributesAndCategories.API.Queries
{
    public class ReadAttributesByCategoryId { public int Id; public ReadAttributesByCategoryId(int i) => Id = i; }
}

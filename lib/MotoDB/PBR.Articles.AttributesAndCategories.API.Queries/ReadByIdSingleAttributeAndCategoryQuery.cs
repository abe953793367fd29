/*
 * Asks for one attribute with its category name, by id.
 */
namespace PBR.Articles.AttributesAndCategories.API.Queries
{
    public class ReadByIdSingleAttributeAndCategoryQuery { public int Id; public ReadByIdSingleAttributeAndCategoryQuery(int i) => Id = i; }
}

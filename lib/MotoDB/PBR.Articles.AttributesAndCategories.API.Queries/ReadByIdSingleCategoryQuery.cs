/*
 * Asks for one category by id; none found gives null.
 */
namespace PBR.Articles.AttributesAndCategories.API.Queries
{
    public class ReadByIdSingleCategoryQuery { public int Id; public ReadByIdSingleCategoryQuery(int i) => Id = i; }
}

/*
 * Asks for one attribute by id; none found gives null.
 */
namespace PBR.Articles.AttributesAndCategories.API.Queries
{
    public class ReadByIdSingleAttributeQuery { public int Id; public ReadByIdSingleAttributeQuery(int i) => Id = i; }
}

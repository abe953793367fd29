/*
 * Empty marker asking for every attribute with its category.
 */
namespace PBR.Articles.AttributesAndCategories.API.Queries
{
    public class ReadAllAttributeQuery {  }
}

/*
 * Asks for the articles of a prefix that have no attribute.
 */
namespace PBR.Articles.AttributesAndCategories.API.Queries
{
    public class ReadNotLinkedArticlesQuery { public string Prefix; public ReadNotLinkedArticlesQuery(string p) => Prefix = p; }
}

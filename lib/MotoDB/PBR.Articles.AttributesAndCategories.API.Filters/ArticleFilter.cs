/*
 * Holds the prefix, index start and name fragment used to filter article lists.
 */
namespace PBR.Articles.AttributesAndCategories.API.Filters
{
    public class ArticleFilter
    {
        public string Prefix { get; set; }
        public string Index { get; set; }
        public string Name { get; set; }
    }
}

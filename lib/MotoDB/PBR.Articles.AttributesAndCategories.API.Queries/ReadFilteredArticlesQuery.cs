/*
 * Wraps an ArticleFilter of prefix, index start and name fragment.
 */
namespace PBR.Articles.AttributesAndCategories.API.Queries
{
    public class ReadFilteredArticlesQuery { public Filters.ArticleFilter Filter; public ReadFilteredArticlesQuery(Filters.ArticleFilter f) => Filter = f; }
}

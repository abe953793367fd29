/*
 * Adds no members; the concrete type the article queries return.
 */
namespace PBR.Integrations.BaseLinker.Common.Entities
{
    public class ArticleBaseLinker : ArticleBaseLinkerBase
    {
    }
}

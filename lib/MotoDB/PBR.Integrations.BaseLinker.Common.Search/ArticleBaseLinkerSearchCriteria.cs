/*
 * Free text matched anywhere in SKU, prefix.index and name.
 */
namespace PBR.Integrations.BaseLinker.Common.Search
{
    public class ArticleBaseLinkerSearchCriteria
    {
        public string Text { get; set; }
    }
}

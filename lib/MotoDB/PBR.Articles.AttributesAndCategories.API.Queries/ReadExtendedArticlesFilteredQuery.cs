/*
 * Holds every article search filter. Empty id arrays and a null Assigned turn those filters off.
 * Assigned true or false picks articles with or without an attribute.
 */
namespace PBR.Articles.AttributesAndCategories.API.Queries
{
    public class ReadExtendedArticlesFilteredQuery
    {
        public int[] CategoriesIds, AttributesIds;
        public string Name, Prefix, Index;
        public bool? Assigned;
        public ReadExtendedArticlesFilteredQuery(int[] k, int[] a, string n, string p, string i, bool? z) => (CategoriesIds, AttributesIds, Name, Prefix, Index, Assigned) = (k, a, n, p, i, z);
    }
}

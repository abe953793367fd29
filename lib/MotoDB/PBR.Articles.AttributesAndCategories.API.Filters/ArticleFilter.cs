namespace PBR.Articles.AttributesAndCategories.API.Filters
{
    /// <summary>Prefiks (pusty - wszystkie), początek indeksu i fragment nazwy.</summary>
    public class ArticleFilter
    {
        public string Prefix { get; set; }
        public string Index { get; set; }
        public string Name { get; set; }
    }
}

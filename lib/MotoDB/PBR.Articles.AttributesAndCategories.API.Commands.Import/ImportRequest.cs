namespace PBR.Articles.AttributesAndCategories.API.Commands.Import
{
    /// <summary>Przypisanie artykułu (prefiks.indeks) do atrybutu o nazwie Attribute w kategorii o nazwie Category.</summary>
    public class ImportRequest
    {
        public string Prefix { get; set; }
        public string Index { get; set; }
        public string Category { get; set; }
        public string Attribute { get; set; }
    }
}

/*
 * Article record with prefix, index and name, no behavior.
 */
namespace PBR.Integrations.BaseLinker.Common.Entities
{
    public class SimpleArticle
    {
        public string Prefix { get; set; }
        public string Index { get; set; }
        public string Name { get; set; }
    }
}

/*
 * Carries one article's id, prefix, index, name and price between layers.
 */
namespace SelroTro.Ogolne.Dto.KsztaltowanieCeny
{
    public class ArticleDTO
    {
        public int ArticleID { get; set; }
        public string Prefix { get; set; }
        public string Index { get; set; }
        public string Name { get; set; }
        public decimal Price { get; set; }
    }
}

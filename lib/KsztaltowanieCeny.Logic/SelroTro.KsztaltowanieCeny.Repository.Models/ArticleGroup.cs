/*
 * A grupa_notowan row, placing one article in a named group, with ParentID holding nr_grupy.
 */
namespace SelroTro.KsztaltowanieCeny.Repository.Models
{
    public class ArticleGroup
    {
        public int ID { get; set; }
        public int ArticleID { get; set; }
        public string Name { get; set; }
        public int? ParentID { get; set; }
    }
}

namespace SelroTro.KsztaltowanieCeny.Repository.Models
{
    /// <summary>
    /// Artykuł w grupie notowań Name (grupa_notowan); ParentID - grupa rabatowa.
    /// </summary>
    public class ArticleGroup
    {
        public int ID { get; set; }
        public int ArticleID { get; set; }
        public string Name { get; set; }
        public int? ParentID { get; set; }
    }
}

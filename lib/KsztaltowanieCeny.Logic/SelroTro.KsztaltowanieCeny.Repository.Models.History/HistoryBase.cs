/*
 * One historia_ceny row: an article's price before and after one change, with its change ID and
 * user.
 */
namespace SelroTro.KsztaltowanieCeny.Repository.Models.History
{
    public class HistoryBase
    {
        public int ID { get; set; }
        public string ChangeID { get; set; }
        public int ArticleID { get; set; }
        public decimal? OldPrice { get; set; }
        public decimal? NewPrice { get; set; }
        public int? UserID { get; set; }
    }
}

/*
 * One price change in summary: its earliest date, user, count of article rows, and whether every
 * row was reverted.
 */
namespace SelroTro.KsztaltowanieCeny.Repository.Models.History
{
    public class HistorySimple
    {
        public string ChangeID { get; set; }
        public System.DateTime Date { get; set; }
        public int? UserID { get; set; }
        public int Count { get; set; }
        public bool Reverted { get; set; }
    }
}

/*
 * Filter for HistoryService's grouped change list; a null date leaves that side open.
 */
namespace SelroTro.KsztaltowanieCeny.Repository.Models.History
{
    public class HistoryFilters
    {
        public System.DateTime? DateFrom { get; set; }
        public System.DateTime? DateTo { get; set; }
        public int UserID { get; set; }
    }
}

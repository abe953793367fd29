/*
 * One line of a partial inventory snapshot, with stock, a nullable count and a nullable LockedBy.
 * Id and LocationId are decimal here, unlike the int ids of CommissionInventoryItem.
 */
namespace SelroTro.Ogolne.Models.Inventory
{
    /// <summary>Pozycja migawki inwentaryzacji częściowej (rs_id) na lokalizacji.</summary>
    public class InventoryPartial
    {
        public decimal Id { get; set; }
        public int ArticleId { get; set; }
        public string Article { get; set; }
        public decimal LocationId { get; set; }
        public decimal Stock { get; set; }
        public decimal? Counted { get; set; }
        public int? LockedBy { get; set; }
    }
}

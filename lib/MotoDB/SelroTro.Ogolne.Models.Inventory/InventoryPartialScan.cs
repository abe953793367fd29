/*
 * One scan of a snapshot position. SnapshotId is decimal, matching InventoryPartial.Id, and UserId
 * may be null.
 */
namespace SelroTro.Ogolne.Models.Inventory
{
    /// <summary>Skan pozycji migawki (rskan_id).</summary>
    public class InventoryPartialScan
    {
        public int Id { get; set; }
        public decimal SnapshotId { get; set; }
        public decimal Quantity { get; set; }
        public int? UserId { get; set; }
    }
}

/*
 * One snapshot line on a commission location: article id and label, book stock, and a nullable
 * counted quantity.
 */
namespace SelroTro.Ogolne.Models.Inventory
{
    /// <summary>Pozycja migawki na lokalizacji komisowej.</summary>
    public class CommissionInventoryItem
    {
        public int Id { get; set; }
        public int ArticleId { get; set; }
        public string Article { get; set; }
        public int LocationId { get; set; }
        public decimal Stock { get; set; }
        public decimal? Counted { get; set; }
    }
}

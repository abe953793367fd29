/*
 * Inventory state of a localisation, with its name and an optional user id.
 */
namespace SelroTro.Ogolne.Models.Inventory
{
    /// <summary>Stan inwentaryzacji lokalizacji (0 brak, 1 w toku).</summary>
    public class InventoryLocalisationStatus
    {
        public int LocalisationId { get; set; }
        public string Name { get; set; }
        public int Status { get; set; }
        public int? UserId { get; set; }
    }
}

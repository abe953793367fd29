namespace SelroTro.Ogolne.Models.Inventory
{
    /// <summary>Zamknięcie inwentaryzacji lokalizacji przez użytkownika.</summary>
    public class ClosePartialInventoryDTO
    {
        public int LocalisationId { get; set; }
        public int UserId { get; set; }
    }
}

using SelroTro.Ogolne.Models.Inventory;

namespace SelroTro.Ogolne.Abstractions.Inventory
{
    /// <summary>Tworzenie dokumentów remanentu z inwentaryzacji.</summary>
    public interface IGenerateInventoryDocuments
    {
        void ClosePartialInventory(ClosePartialInventoryDTO c);
    }
}

/*
 * Lets other operations ask whether an article is held by a running partial inventory, using the
 * positions in the snapshot handler.
 */
using System.Linq;
using SelroTro.MotoDB.Remanent.Services;

namespace SelroTro.MotoDB.Remanent.Helpers
{
    /// <summary>Sprawdzenia inwentaryzacji częściowej dla innych operacji.</summary>
    public class InventorySpecialOperations
    {
        private readonly PartialInventorySnapshotHandler _migawka;

        public InventorySpecialOperations(PartialInventorySnapshotHandler migawka)
        {
            _migawka = migawka;
        }

        /// <summary>Czy artykuł jest w inwentaryzacji lokalizacji magazynu.</summary>
        public bool IsArticleBlockedByPartialInventory(int articleId, int warehouseId)
        {
            // Loads every located snapshot position of the warehouse, since the empty prefix
            // matches all articles, and searches them in memory. The cost grows with the size of
            // the snapshot.
            return _migawka.GetAllPositionFromSnapShot(warehouseId, 0, "").Any(p => p.ArticleId == articleId);
        }
    }
}

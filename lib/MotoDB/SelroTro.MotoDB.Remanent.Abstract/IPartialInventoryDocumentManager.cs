/*
 * Contract for listing a branch's open partial-inventory documents, implemented by
 * PartialInventoryDocumentManager.
 */
using System.Collections.Generic;
using SelroTro.Ogolne.Models.Inventory;

namespace SelroTro.MotoDB.Remanent.Abstract
{
    /// <summary>Dokumenty remanentu inwentaryzacji częściowej.</summary>
    public interface IPartialInventoryDocumentManager
    {
        List<UnclosedPartialInventoryDocuments> GetUnclosedDocuments(int branchId);
    }
}

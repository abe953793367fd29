/*
 * Operations for partial inventory of one localisation: checking whether it can start, beginning
 * it, adding scanned or new articles, resetting or reverting, generating the partial remanent
 * document, and finishing or closing it.
 */
using SelroTro.Ogolne.Models.Inventory;

namespace SelroTro.Ogolne.Abstractions.Inventory
{
    /// <summary>Tworzenie dokumentów remanentu z inwentaryzacji.</summary>
    public interface IGenerateInventoryDocuments
    {
        void ClosePartialInventory(ClosePartialInventoryDTO c);
        string CheckIfPartialRemanentCanBeStarted(int localisationId, int userId);
        void BeginTemporaryInventory(int userId, int localisationId);
        byte AddPositionToLocalisationPartialInventory(int localisationId, int articleId, decimal qty, int userId);
        /// <summary>
        /// Every argument is passed by ref, so an implementation may write values back into the
        /// caller's variables.
        /// </summary>
        decimal GetAmountOfArticles(ref int artId, ref int localisationId, ref int userId);
        int AddNewArticleToLocalisationPartialInventory(int artId, int localisationId, int warehouseId, int userId);
        void ResetPartialRemanentScan(int userId, int localisationId);
        void RevertInventoryProcess(int localisationId);
        int GeneratePartialRemanentDocument(int localisationId, int userId);
        void FinishLocalInventory(int userId, int localisationId, int migawka);
    }
}

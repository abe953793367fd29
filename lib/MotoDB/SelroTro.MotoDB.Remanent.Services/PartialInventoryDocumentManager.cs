/*
 * Implements IPartialInventoryDocumentManager by querying warehouse documents of kinds +R and -R
 * directly.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelroTro.MotoDB.Remanent.Abstract;
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.Ogolne.Models.Inventory;

namespace SelroTro.MotoDB.Remanent.Services
{
    /// <summary>Dokumenty remanentu (+R/-R) filii.</summary>
    public class PartialInventoryDocumentManager : IPartialInventoryDocumentManager
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        /// <summary>Otwarte (status 'N') dokumenty +R i -R filii.</summary>
        public List<UnclosedPartialInventoryDocuments> GetUnclosedDocuments(int branchId)
        {
            // Sorted by document id. The number may be null, and Kind holds '+R' or '-R' exactly
            // as stored.
            return _polaczenie.ZwrocTabele("select dokmag_id, numer, rodzaj from dokument_magazynowy where filia_id = @p0 and rodzaj in ('+R', '-R') and status = 'N' order by 1",
                branchId).Rows.Cast<DataRow>().Select(w => new UnclosedPartialInventoryDocuments { DocumentId = (int)w[0], Number = w[1] as string, Kind = (string)w[2] }).ToList();
        }
    }
}

/*
 * Reads the scans recorded against partial-inventory snapshot positions, joining each scan to its
 * snapshot row so that filters can use the location.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.Ogolne.Models.Inventory;

namespace SelroTro.MotoDB.Remanent.Services
{
    /// <summary>Skany pozycji inwentaryzacji częściowej (remanent_skan).</summary>
    public class PartialInventoryScanHandler
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        /// <summary>
        /// The condition text is joined into the SQL; results are sorted by scan id, and UserId is
        /// null when no user is stored.
        /// </summary>
        private List<InventoryPartialScan> Skany(string warunek, params object[] p) => _polaczenie.ZwrocTabele("select rskan_id, s.rs_id, ilosc, uzyt_id from remanent_skan s " +
            "join remanent_snapshot r on r.rs_id = s.rs_id where " + warunek + " order by 1", p).Rows.Cast<DataRow>().Select(w => new InventoryPartialScan {
            Id = (int)w[0], SnapshotId = (int)w[1], Quantity = (decimal)w[2], UserId = w[3] as int? }).ToList();

        public List<InventoryPartialScan> GetPositions(List<InventoryPartial> id)
        {
            // Filters by the snapshot ids of the given positions, each cast to int; an empty list
            // gives an empty result.
            return Skany("s.rs_id = any(@p0)", id.Select(p => (int)p.Id).ToArray());
        }

        public List<InventoryPartialScan> GetAllScanItems(decimal id, decimal locationID)
        {
            // The snapshot id and its location must both match, so a pair that does not belong
            // together returns nothing.
            return Skany("s.rs_id = @p0 and r.lok_id = @p1", id, locationID);
        }
    }
}

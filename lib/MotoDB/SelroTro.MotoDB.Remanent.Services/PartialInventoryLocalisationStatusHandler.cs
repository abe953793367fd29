/*
 * Reports the inventory status of storage locations by joining lokalizacja with
 * remanent_lokalizacja. Both public methods only supply a where clause and its parameters to
 * Statusy.
 */
using System.Data;
using System.Linq;
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.Ogolne.Models.Inventory;

namespace SelroTro.MotoDB.Remanent.Services
{
    /// <summary>Stany inwentaryzacji lokalizacji (remanent_lokalizacja; brak wiersza: 0).</summary>
    public class PartialInventoryLocalisationStatusHandler
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        internal InventoryLocalisationStatus[] Statusy(string warunek, params object[] p) => _polaczenie.ZwrocTabele("select l.lok_id, nazwa, coalesce(status, 0), uzyt_id " +
            "from lokalizacja l left join remanent_lokalizacja s on s.lok_id = l.lok_id where " + warunek + " order by kolejnosc, 2", p).Rows.Cast<DataRow>()
            .Select(w => new InventoryLocalisationStatus { LocalisationId = (int)w[0], Name = (string)w[1], Status = (int)w[2], UserId = w[3] as int? }).ToArray();

        /// <summary>Lokalizacje magazynu bez komisowych.</summary>
        public InventoryLocalisationStatus[] GetWarehouseLocalisationsStatuses(int warehouseId)
        {
            return Statusy("nr_mag = @p0 and komis = 'N'", warehouseId);
        }

        /// <summary>Lokalizacje w trakcie inwentaryzacji.</summary>
        public InventoryLocalisationStatus[] GetLocalisationStatus()
        {
            // Because missing rows count as 0, only locations with a stored status above 0 are
            // returned, across all warehouses.
            return Statusy("status > 0");
        }
    }
}

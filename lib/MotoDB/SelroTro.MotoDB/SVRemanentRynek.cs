using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelroTro.MotoDB.Remanent.Services;
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.Ogolne.Models.Inventory;

namespace SelroTro.MotoDB
{
    /// <summary>Remanent (inwentaryzacja) wersji Rynek: migawki, liczenie, dokumenty +R/-R.</summary>
    public class SVRemanentRynek
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        #region Remanent komisu
        private const string Komis = " from remanent_snapshot r join lokalizacja l on l.lok_id = r.lok_id join remanent_migawka g on g.mig_id = r.mig_id " +
            "join artykul a on a.art_id = r.art_id where komis = 'T' and zamknieta = 'N' ";

        /// <summary>Czy w magazynie jest otwarta migawka lokalizacji komisowych.</summary>
        public bool? SprawdzCzyRemanentKomisu(int nrMagazynu)
        {
            return (bool)_polaczenie.ZwrocWartosc("select exists (select 1" + Komis + "and r.nr_mag = @p0)", nrMagazynu);
        }

        /// <summary>lok_id|mig_id|liczba niepoliczonych pozycji otwartych migawek lokalizacji komisowych.</summary>
        public string[] ZwrocListeNiezaokoczonychLokKomisowych()
        {
            return _polaczenie.ZwrocWiersze("select r.lok_id, r.mig_id, count(*) filter (where policzono is null)" + Komis + "group by 1, 2 order by 1, 2");
        }

        public InventoryLocalisationStatus[] GetWarehouseCommissionLocalisationsStatuses(int warehouseId)
        {
            return new PartialInventoryLocalisationStatusHandler().Statusy("nr_mag = @p0 and komis = 'T'", warehouseId);
        }

        public List<CommissionInventoryItem> GetCommissionInventoryItems(int nrMagazynu)
        {
            return _polaczenie.ZwrocTabele("select rs_id, r.art_id, prefiks || '.' || indeks, r.lok_id, stan, policzono" + Komis + "and r.nr_mag = @p0 order by 4, 3", nrMagazynu)
                .Rows.Cast<DataRow>().Select(w => new CommissionInventoryItem { Id = (int)w[0], ArticleId = (int)w[1], Article = (string)w[2], LocationId = (int)w[3],
                Stock = (decimal)w[4], Counted = w[5] as decimal? }).ToList();
        }
        #endregion
    }
}

/*
 * Works on the partial-inventory snapshot: it lists positions, locks a position for one user,
 * releases locks, values stock and counts per location, and removes scans. Locking also marks the
 * location as started in remanent_lokalizacja, which PartialInventoryLocalisationStatusHandler
 * reports. Counted quantities sit in policzono and go down when a scan is removed.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.Ogolne.Models.Inventory;

namespace SelroTro.MotoDB.Remanent.Services
{
    /// <summary>Pozycje migawki inwentaryzacji częściowej (remanent_snapshot z lok_id).</summary>
    public class PartialInventorySnapshotHandler
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();
        /// <summary>
        /// Shared column list that Pozycje reads by position: id, article id, prefiks.indeks,
        /// location, stock, counted, locker.
        /// </summary>
        private const string Kolumny = " r.rs_id, r.art_id, prefiks || '.' || indeks, r.lok_id, r.stan, r.policzono, r.blokada ";

        /// <summary>
        /// Counted and LockedBy are null when their columns are null.
        /// </summary>
        private List<InventoryPartial> Pozycje(string sql, params object[] p) => _polaczenie.ZwrocTabele(sql, p).Rows.Cast<DataRow>().Select(w => new InventoryPartial {
            Id = (int)w[0], ArticleId = (int)w[1], Article = (string)w[2], LocationId = (int)w[3], Stock = (decimal)w[4], Counted = w[5] as decimal?, LockedBy = w[6] as int? }).ToList();

        /// <summary>Pozycje lokalizacji magazynu o prefiks.indeks od podanego początku (filia wynika z magazynu).</summary>
        public List<InventoryPartial> GetAllPositionFromSnapShot(int warehouseID, int filia_id, string prefiks_indeks_rem)
        {
            // lok_id > 0 skips rows without a location. The match is a case-insensitive prefix, so
            // "AB.1" matches "ab.100", and a null prefix matches everything. Results are sorted by
            // location and then article.
            return Pozycje("select" + Kolumny + "from remanent_snapshot r join artykul a on a.art_id = r.art_id where r.nr_mag = @p0 and r.lok_id > 0 " +
                "and prefiks || '.' || indeks ilike @p1 || '%' order by 4, 3", warehouseID, prefiks_indeks_rem ?? "");
        }

        /// <summary>Blokuje pozycję dla użytkownika, lokalizacja przechodzi w stan 1; null, gdy blokuje ją ktoś inny.</summary>
        public InventoryPartial LockSnapShotForEditing(int wareHouseID, int articleID, decimal locationID, int userID)
        {
            // coalesce(blokada, @p3) = @p3 lets the update through when the position is unlocked
            // or already held by the same user, so locking again works. The status insert does
            // nothing when the location already has a row, so the first user recorded there stays.
            return Pozycje("with u as (update remanent_snapshot r set blokada = @p3 from artykul a where a.art_id = r.art_id and r.nr_mag = @p0 and r.art_id = @p1 " +
                "and r.lok_id = @p2 and coalesce(blokada, @p3) = @p3 returning" + Kolumny + "), s as (insert into remanent_lokalizacja (lok_id, status, uzyt_id) " +
                "select lok_id, 1, @p3 from u limit 1 on conflict do nothing) select * from u", wareHouseID, articleID, locationID, userID).FirstOrDefault();
        }

        /// <summary>Liczba odblokowanych pozycji.</summary>
        public int ReleaseTheLock(int art_id, decimal locationID)
        {
            // blokada > 0 skips unlocked rows. The lock is released whoever holds it, in every
            // warehouse with that article and location.
            return _polaczenie.WykonajPolecenie("update remanent_snapshot set blokada = null where art_id = @p0 and lok_id = @p1 and blokada > 0", art_id, locationID);
        }

        public List<SummaryPartialInvetory> SummaryPriceForArticle(int warehouseID)
        {
            // Uncounted positions add 0 to the counted value, and locations are sorted by name.
            return _polaczenie.ZwrocTabele("select r.lok_id, nazwa, sum(stan * cena), sum(coalesce(policzono, 0) * cena) from remanent_snapshot r join lokalizacja l on l.lok_id = r.lok_id " +
                "where r.nr_mag = @p0 group by 1, 2 order by 2", warehouseID).Rows.Cast<DataRow>().Select(w => new SummaryPartialInvetory {
                LocationId = (int)w[0], Location = (string)w[1], StockValue = (decimal)w[2], CountedValue = (decimal)w[3] }).ToList();
        }

        /// <summary>Usuwa skan i odejmuje go od policzonej ilości; false, gdy skanu nie ma.</summary>
        public bool RemoveScanArticle(int idScan)
        {
            // Deleting and subtracting happen in one statement, for example policzono 10 minus a
            // scan of 3 leaves 7; the result is true when a snapshot row was updated.
            return _polaczenie.WykonajPolecenie("with d as (delete from remanent_skan where rskan_id = @p0 returning rs_id, ilosc) " +
                "update remanent_snapshot r set policzono = policzono - ilosc from d where r.rs_id = d.rs_id", idScan) > 0;
        }
    }
}

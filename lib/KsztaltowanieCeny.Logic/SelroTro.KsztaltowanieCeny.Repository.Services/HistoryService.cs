/*
 * Reads and writes historia_ceny through Galaz, with one row per article per change ID. The
 * grouped view gives each change its earliest date, lowest user ID, row count and whether all its
 * rows are reverted; DateTo runs to the end of its day, so a DateTo of the 10th keeps rows before
 * the 11th. Cofnij marks only unreverted rows and records the user (null for 0). It then sets each
 * article's price to cena_stara of its lowest-ID marked row, so changes of 100→110 and then
 * 110→120 restore 100.
 */
using System;
using SelroTro.KsztaltowanieCeny.Repository.Models.History;
using SelroTro.KsztaltowanieCeny.Repository.Services.Branches;
using SelroTro.MotoDB.Exports.Accounting.Jpk;

namespace SelroTro.KsztaltowanieCeny.Repository.Services
{
    public class HistoryService : Galaz<HistoryBase>
    {
        public HistoryService() : base("historia_ceny", "id", "art_id", "zmiana art_id cena_stara cena_nowa uzyt_id", "ChangeID ArticleID OldPrice NewPrice UserID") { }
        public void CreateNew(HistoryBase[] h) => Array.ForEach(h, CreateNew);
        public void Edit(HistoryBase h) => EditPosition(h);
        public HistoryBase[] GetAllPositions(string[] changesID) => Wybierz("zmiana = any(@p0)", (object)changesID);
        public HistoryBase[] GetAllPositions(string change) => Wybierz("zmiana = @p0", change);
        /// <summary>Zmiany z okresu (DateTo włącznie) i użytkownika (0 - wszyscy).</summary>
        public HistorySimple[] GetAllPositionsSimpleView(HistoryFilters f) => MapowanieWierszy.Lista<HistorySimple>(_polaczenie.ZwrocTabele("select zmiana as changeid, min(data) as date, min(uzyt_id) as userid, count(*), " +
            "bool_and(cofnieta = 'T') as reverted from historia_ceny where data >= coalesce(@p0::timestamp, '-infinity') and data < coalesce(@p1::date + 1, 'infinity') and @p2 in (0, uzyt_id) " +
            "group by 1 order by 2 desc", f.DateFrom, f.DateTo, f.UserID)).ToArray();
        /// <summary>
        /// Reverts one change, limited to the given articles; an empty array reverts nothing.
        /// </summary>
        public void RevertChanges(int[] articles, int userID, string changeID) => Cofnij(new[] { changeID }, articles, userID);
        public void RevertChanges(string[] changeID, int userID) => Cofnij(changeID, null, userID);
        /// <summary>Przywraca ceny sprzed zmian (artykuły: null - wszystkie).</summary>
        internal void Cofnij(string[] zmiany, int[] artykuly, int uzytId) => _polaczenie.WykonajPolecenie("with h as (update historia_ceny set cofnieta = 'T', cofnal = nullif(@p2, 0) where zmiana = any(@p0) " +
            "and coalesce(art_id = any(@p1::int[]), true) and cofnieta = 'N' returning id, art_id, cena_stara) update artykul a set cena_zbytu = h.cena_stara " +
            "from (select distinct on (art_id) * from h order by art_id, id) h where a.art_id = h.art_id", zmiany, artykuly, uzytId);
    }
}

using System;
using System.Linq;
using SelroTro.KsztaltowanieCeny.Repository.Models.History;
using SelroTro.MotoDB.Exports.Accounting.Jpk;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.KsztaltowanieCeny.Repository.Services
{
    /// <summary>
    /// Historia zmian cen zbytu (historia_ceny): cena stara i nowa artykułu w zmianie o identyfikatorze zmiana.
    /// </summary>
    public class HistoryService
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();
        public void CreateNew(HistoryBase h) => _polaczenie.WykonajPolecenie("insert into historia_ceny (zmiana, art_id, cena_stara, cena_nowa, uzyt_id) values (@p0, @p1, @p2, @p3, @p4)", Wartosci(h));
        public void CreateNew(HistoryBase[] h) => Array.ForEach(h, CreateNew);
        public void Edit(HistoryBase h) => _polaczenie.WykonajPolecenie("update historia_ceny set zmiana = @p0, art_id = @p1, cena_stara = @p2, cena_nowa = @p3, uzyt_id = @p4 where id = @p5", Wartosci(h));
        public HistoryBase[] GetAllPositions(string[] changesID) => MapowanieWierszy.Lista<HistoryBase>(_polaczenie.ZwrocTabele("select id, zmiana as changeid, art_id as articleid, cena_stara as oldprice, " +
            "cena_nowa as newprice, uzyt_id as userid, data as date, cofnieta = 'T' as reverted from historia_ceny where zmiana = any(@p0) order by id", (object)changesID)).ToArray();
        public HistoryBase[] GetAllPositions(string change) => GetAllPositions(new[] { change });
        /// <summary>
        /// Zmiany (wiersz na zmianę) z okresu (DateTo włącznie) i użytkownika (0 - wszyscy), od najnowszej.
        /// </summary>
        public HistorySimple[] GetAllPositionsSimpleView(HistoryFilters f) => MapowanieWierszy.Lista<HistorySimple>(_polaczenie.ZwrocTabele("select zmiana as changeid, min(data) as date, min(uzyt_id) as userid, " +
            "count(*) as count, bool_and(cofnieta = 'T') as reverted from historia_ceny where (@p0::timestamp is null or data >= @p0) and (@p1::timestamp is null or data < @p1::timestamp + interval '1 day') " +
            "and @p2 in (0, uzyt_id) group by zmiana order by 2 desc", f.DateFrom, f.DateTo, f.UserID)).ToArray();
        public void RevertChanges(int[] articles, int userID, string changeID) => Cofnij(new[] { changeID }, articles, userID);
        public void RevertChanges(string[] changeID, int userID) => Cofnij(changeID, null, userID);
        /// <summary>
        /// Przywraca ceny sprzed niecofniętych zmian (artykuły: null - wszystkie), przy kilku zmianach artykułu tę z najstarszej.
        /// </summary>
        internal void Cofnij(string[] zmiany, int[] artykuly, int uzytId) => _polaczenie.WykonajPolecenie("with h as (update historia_ceny set cofnieta = 'T', cofnal = nullif(@p2, 0) " +
            "where zmiana = any(@p0) and (@p1::int[] is null or art_id = any(@p1::int[])) and cofnieta = 'N' returning id, art_id, cena_stara) update artykul a set cena_zbytu = h.cena_stara " +
            "from (select distinct on (art_id) art_id, cena_stara from h order by art_id, id) h where a.art_id = h.art_id", zmiany, artykuly, uzytId);
        private static object[] Wartosci(HistoryBase h) => new object[] { h.ChangeID, h.ArticleID, h.OldPrice, h.NewPrice, h.UserID, h.ID };
    }
}

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PBR.Contest.Repository;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace PBR.Contest.API
{
    /// <summary>
    /// Konkursy: znaczniki konkursowe pozycji sprzedaży (konkurs_znacznik), które czyta podsumowanie konkursu.
    /// </summary>
    public class ContestService
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        /// <summary>
        /// Oznacza pozycje dokumentu sprzedaży z artykułami prefiksów konkursów trwających w dniu dokumentu (raz na konkurs i pozycję).
        /// </summary>
        public void AddContestMakrsForSaleDocument(int documentId)
        {
            _polaczenie.WykonajPolecenie("insert into konkurs_znacznik (konkurs_id, poz_id, ilosc, wartosc) select k.konkurs_id, p.poz_id, p.ilosc, p.ilosc * p.cena " +
                "from dokument_pozycja p join dokument d using (dok_id) join artykul a using (art_id) join konkurs k on d.data between k.data_od and k.data_do " +
                "and a.prefiks = any(k.prefiksy) where p.dok_id = @p0 on conflict do nothing", documentId);
        }

        /// <summary>Sumy znaczników konkursu na pozycjach dokumentów z okresu w prefiksach (pusta lista: wszystkich), według kontrahentów.</summary>
        public List<ContrahentSummaryValue> GenerateContestRaport(int contestId, DateTime startDate, DateTime endDate, string[] prefixes) => _polaczenie.ZwrocTabele(
            "select d.kontr_id, k.skrot, sum(z.ilosc) ilosc, sum(z.wartosc) wartosc from konkurs_znacznik z join dokument_pozycja p on p.poz_id = z.poz_id join dokument d on d.dok_id = p.dok_id " +
            "join artykul a on a.art_id = p.art_id join kontrahent k on k.kontr_id = d.kontr_id where z.konkurs_id = @p0 and d.data between @p1::date and @p2::date " +
            "and (cardinality(@p3) = 0 or a.prefiks = any(@p3)) group by 1, 2 order by 1", contestId, startDate, endDate, prefixes ?? new string[0]).Rows.Cast<DataRow>()
            .Select(w => new ContrahentSummaryValue { ContractorId = (int)w[0], Name = (string)w[1], Quantity = (decimal)w[2], Value = (decimal)w[3] }).ToList();
    }
}

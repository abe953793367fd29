/*
 * Summarises purchases: one row per PZ document in the date range, with supplier, digits-only NIP,
 * net total and VAT total. Documents in dokument_anulowany with rodzaj_dok 2 are skipped.
 */
using System;
using System.Data;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB.Exports.Accounting.Jpk
{
    /// <summary>
    /// Zakupy do JPK_V7M: przyjęte dokumenty PZ.
    /// </summary>
    public class JpkOrderRepository
    {
        private readonly IConnectionHandler _polaczenie;

        public JpkOrderRepository(IDbConnection polaczenie)
        {
            // Each line's net is rounded to 2 places before summing, and VAT is computed on that
            // rounded net: 3 × 1.333 gives 4.00 net and, at 23%, 0.92 VAT. A line with no rate has
            // null VAT, which sum ignores.
            _polaczenie = new SimpleConnectionHandler(polaczenie);
        }

        /// <summary>Nieanulowane PZ z okresu z dostawcą i sumami netto i VAT.</summary>
        public DataTable Pobierz(DateTime od, DateTime @do) => _polaczenie.ZwrocTabele(
            "select m.numer, m.data, k.nazwa dostawca, regexp_replace(k.nip, '\\D', '', 'g') nipdostawcy, sum(round(p.ilosc * p.cena, 2)) netto, " +
            "sum(round(round(p.ilosc * p.cena, 2) * s.procent / 100, 2)) vat from dokument_magazynowy m join dokmag_pozycja p on p.dokmag_id = m.dokmag_id " +
            "left join stawka_vat s on s.nr_stawki = p.nr_stawki left join kontrahent k on k.kontr_id = m.kontr_id where m.rodzaj = 'PZ' and m.data between @p0 and @p1 " +
            "and not exists (select 1 from dokument_anulowany x where x.dok_id = m.dokmag_id and x.rodzaj_dok = 2) group by m.dokmag_id, k.kontr_id order by m.data, m.dokmag_id", od.Date, @do.Date);
    }
}

/*
 * Returns a raw DataTable of invoice and correction lines for a date range, for the caller to read
 * by column name. Only documents whose typ starts with F and that are not in preparation are
 * taken, minus those in dokument_anulowany with rodzaj_dok 3. Both dates are cut to their date
 * part, and both ends are included.
 */
using System;
using System.Data;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB.Exports.Accounting.Jpk
{
    /// <summary>
    /// Faktury sprzedaży i korekty do JPK.
    /// </summary>
    public class JpkInvoiceRepository
    {
        private readonly IConnectionHandler _polaczenie;

        public JpkInvoiceRepository(IDbConnection polaczenie)
        {
            // For each line the query strips the buyer NIP to digits, joins the address parts with
            // spaces while skipping nulls, prefers the position name, and falls back to the
            // default unit.
            _polaczenie = new SimpleConnectionHandler(polaczenie);
        }

        /// <summary>Pozycje wydanych, nieanulowanych faktur i korekt (typ F…) z okresu, z danymi nagłówka i nabywcy.</summary>
        public DataTable Pobierz(DateTime od, DateTime @do) => _polaczenie.ZwrocTabele(
            "select d.dok_id dokid, d.nr_dokumentu numer, d.data, d.typ, k.nazwa nabywca, concat_ws(' ', k.ulica, k.ulica_nr, k.kod, k.miejscowosc) adresnabywcy, " +
            "regexp_replace(k.nip, '\\D', '', 'g') nipnabywcy, w.symbol waluta, coalesce(p.nazwa, a.nazwa) nazwa, j.jm, p.ilosc, p.cena, s.procent stawka, a.gtu " +
            "from dokument d join dokument_pozycja p on p.dok_id = d.dok_id join artykul a on a.art_id = p.art_id left join jednostka_miary j on j.nr_jm = coalesce(a.nr_jm, (select nr_jm from jednostka_miary where domyslna = 'T' limit 1)) " +
            "left join stawka_vat s on s.nr_stawki = p.nr_stawki left join kontrahent k on k.kontr_id = d.kontr_id left join waluta w on w.nr_waluty = d.nr_waluty " +
            "where d.data between @p0 and @p1 and d.typ like 'F%' and d.w_przygotowaniu = 'N' " +
            "and not exists (select 1 from dokument_anulowany x where x.dok_id = d.dok_id and x.rodzaj_dok = 3) order by d.data, d.dok_id, p.poz_id", od.Date, @do.Date);
    }
}

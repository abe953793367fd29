/*
 * Builds one aggregated row per document for a single day, from either PZ documents or issued
 * invoices, by filling one SQL template with table and column names. Subclasses append select
 * columns through Kolumny. Rows map onto XpertisDto by column name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using SelroTro.MotoDB.Exports.Accounting.Jpk;
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.Ogolne.Integracje.Accounting.Xpertis;
using SelroTro.Ogolne.Integracje.Accounting.Xpertis.Repositories;

namespace SelroTro.MotoDB.Exports.Accounting.Xpertis.Repositories
{
    /// <summary>
    /// Eksport Xpertis wersji 1: wydane faktury i korekty (bez anulowanych) albo dokumenty PZ dnia z sumami netto i VAT;
    /// wyższe wersje dokładają kolumny (Kolumny).
    /// </summary>
    public class XpertisDtoRepository : IXpertisDtoRepository
    {
        private readonly IConnectionHandler _polaczenie;

        public XpertisDtoRepository(IDbConnection polaczenie)
        {
            _polaczenie = new SimpleConnectionHandler(polaczenie);
        }

        /// <summary>Kolumny dokładane przez wersję (d: dokument, k: kontrahent).</summary>
        protected virtual string Kolumny => "";

        public List<XpertisDto> Pobierz(DateTime data, XpertisExportType typ)
        {
            // The entries are, in order: id column, type column, number column, header table,
            // position table, type filter and the rodzaj_dok used in dokument_anulowany; they fill
            // {0} to {6}. Zakup picks PZ, and every other type picks invoices.
            string[] t = typ == XpertisExportType.Zakup
                ? new[] { "dokmag_id", "rodzaj", "numer", "dokument_magazynowy", "dokmag_pozycja", "d.rodzaj = 'PZ'", "2" }
                : new[] { "dok_id", "typ", "nr_dokumentu", "dokument", "dokument_pozycja", "d.typ like 'F%' and d.w_przygotowaniu = 'N'", "3" };
            // {7} sits right after the vat column, so a non-empty Kolumny must start with a comma.
            // using ({0}) needs the same id column name in the header and position tables. Net and
            // VAT are rounded per line, and only the date part of data is compared.
            return MapowanieWierszy.Lista<XpertisDto>(_polaczenie.ZwrocTabele(string.Format(
                "select d.{0} id, d.{1} typ, d.{2} numer, d.data, k.skrot kontrahent, sum(round(p.ilosc * p.cena, 2)) netto, " +
                "sum(round(round(p.ilosc * p.cena, 2) * s.procent / 100, 2)) vat{7} from {3} d join {4} p using ({0}) " +
                "left join stawka_vat s on s.nr_stawki = p.nr_stawki left join kontrahent k on k.kontr_id = d.kontr_id where d.data = @p0 and {5} " +
                "and not exists (select 1 from dokument_anulowany x where x.dok_id = d.{0} and x.rodzaj_dok = {6}) group by d.{0}, k.kontr_id order by 1",
                t[0], t[1], t[2], t[3], t[4], t[5], t[6], Kolumny), data.Date));
        }
    }
}

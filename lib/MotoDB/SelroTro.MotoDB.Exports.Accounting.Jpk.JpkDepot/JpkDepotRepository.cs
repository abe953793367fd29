/*
 * Shared query for JPK_MAG depot exports. Subclasses only name the document types through Rodzaje.
 * Pobierz returns the positions of those types for one depot and date range, mapped by column name
 * onto PozycjaMagJpk. Documents listed in dokument_anulowany with rodzaj_dok 1 or 2 are excluded.
 * The code is prefiks.indeks, a position name overrides the article name, and the unit falls back
 * to the one marked domyslna = 'T'. Rows are ordered by date, document and position.
 */
using System.Collections.Generic;
using System.Data;
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.Ogolne.Integracje.Accounting.Jpk;
using ProfiBiznesRynkowy.Integrations.Jpk.Definitions.Queries;

namespace SelroTro.MotoDB.Exports.Accounting.Jpk.JpkDepot
{
    /// <summary>
    /// Pozycje dokumentów magazynowych podanych rodzajów do JPK_MAG (wspólne dla PZ, WZ i RW).
    /// </summary>
    public abstract class JpkDepotRepository
    {
        private readonly IConnectionHandler _polaczenie;

        protected JpkDepotRepository(IDbConnection polaczenie)
        {
            // Wraps the connection passed in instead of opening a new one. Pobierz cuts both range
            // bounds to their date part, and between includes both ends.
            _polaczenie = new SimpleConnectionHandler(polaczenie);
        }

        /// <summary>Rodzaje dokumentów (dokument_magazynowy.rodzaj) repozytorium.</summary>
        protected abstract string[] Rodzaje { get; }

        /// <summary>Pozycje nieanulowanych dokumentów magazynu z okresu.</summary>
        public List<PozycjaMagJpk> Pobierz(ExportJpkMagQuery query) => MapowanieWierszy.Lista<PozycjaMagJpk>(_polaczenie.ZwrocTabele(
            "select m.numer, m.data, k.nazwa kontrahent, a.prefiks || '.' || a.indeks kod, coalesce(p.nazwa, a.nazwa) nazwa, p.ilosc, j.jm, p.cena " +
            "from dokument_magazynowy m join dokmag_pozycja p on p.dokmag_id = m.dokmag_id join artykul a on a.art_id = p.art_id " +
            "left join jednostka_miary j on j.nr_jm = coalesce(a.nr_jm, (select nr_jm from jednostka_miary where domyslna = 'T' limit 1)) left join kontrahent k on k.kontr_id = m.kontr_id " +
            "where m.rodzaj = any(@p0) and m.nr_mag = @p1 and m.data between @p2 and @p3 " +
            "and not exists (select 1 from dokument_anulowany x where x.dok_id = m.dokmag_id and x.rodzaj_dok in (1, 2)) order by m.data, m.dokmag_id, p.pozmag_id",
            Rodzaje, query.DepotId, query.DateFrom.Date, query.DateTo.Date));
    }
}

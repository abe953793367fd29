/*
 * Serves a customer portal with a contractor's issued sales documents and WZ warehouse releases:
 * paged header lists, single headers and their line items. Header queries start from Dok or Wz,
 * which end in "and ", so the caller appends a WHERE condition, then a GROUP BY, then Sortuj's
 * ORDER BY and the LIMIT/OFFSET. Naglowki maps the rows and takes the total count from the first
 * one. Every single-document call also filters by the contractor's kontr_id, so another
 * contractor's id yields null or an empty list. Positional @p0, @p1… parameters follow the order
 * of the arguments passed to the connection handler.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelroTro.MotoDB.Serwis;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Portal klienta: wystawione faktury (FA; "binding": paragony PG na kontrahenta), korekty (dokumenty z dok_id_korygowany) i WZ z pozycjami.
    /// </summary>
    public class SVSerwis
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        /// <summary>Nagłówki wystawionych dokumentów sprzedaży d (k: dokument korygowany), kolumny jak SerwisDokument i ile (liczba wszystkich).</summary>
        internal const string Dok = "select d.dok_id id, d.nr_dokumentu numer, d.data, d.termin_platnosci, k.nr_dokumentu powiazany, coalesce(round(sum(p.ilosc * p.cena), 2), 0) netto, " +
            "coalesce(sum(round(p.ilosc * p.cena * (100 + s.procent) / 100, 2)), 0) brutto, count(*) over () ile from dokument d left join dokument k on k.dok_id = d.dok_id_korygowany " +
            "left join dokument_pozycja p on p.dok_id = d.dok_id left join stawka_vat s on s.nr_stawki = p.nr_stawki where d.w_przygotowaniu = 'N' and ";

        /// <summary>
        /// Ensures one output row per document; it must come after the caller's WHERE condition and
        /// before any ORDER BY.
        /// </summary>
        internal const string Grupa = " group by d.dok_id, k.dok_id";

        /// <summary>Pozycje dokumentu sprzedaży @p0 (PozDok: kontrahenta @p1), kolumny jak SerwisPozycja.</summary>
        internal const string Poz = "select a.prefiks || '.' || a.indeks indeks, coalesce(p.nazwa, a.nazwa) nazwa, p.ilosc, p.cena, s.procent vat, round(p.ilosc * p.cena, 2) netto from ";

        internal const string PozDok = Poz + "dokument_pozycja p join artykul a using (art_id) join stawka_vat s on s.nr_stawki = p.nr_stawki where p.dok_id = @p0 and exists (select 1 from dokument where dok_id = @p0 and kontr_id = @p1)";

        /// <summary>
        /// Has the same columns as Dok, but for WZ releases: id is dokmag_id, and powiazany is the
        /// number of the sales document linked through doksp_id, or null if there is none.
        /// </summary>
        private const string Wz = "select m.dokmag_id id, m.numer, m.data, m.termin_platnosci, d.nr_dokumentu powiazany, coalesce(round(sum(p.ilosc * p.cena), 2), 0) netto, " +
            "coalesce(sum(round(p.ilosc * p.cena * (100 + s.procent) / 100, 2)), 0) brutto, count(*) over () ile from dokument_magazynowy m left join dokument d on d.dok_id = m.doksp_id " +
            "left join dokmag_pozycja p on p.dokmag_id = m.dokmag_id left join stawka_vat s on s.nr_stawki = p.nr_stawki where m.rodzaj = 'WZ' and ";

        private List<SerwisDokument> Naglowki(out int ilosc, string sql, params object[] p)
        {
            // The query runs once; the same rows serve both the count and the mapped list.
            var w = _polaczenie.ZwrocTabele(sql, p).Rows.Cast<DataRow>().ToList();
            // An empty page gives 0, including an offset past the last row; otherwise every row
            // carries the same ile, so the first is enough.
            ilosc = w.Count == 0 ? 0 : w[0]["ile"].ToInt();
            // The direct casts need id, data, netto and brutto to be non-null; for the sums this
            // is guaranteed by coalesce in the queries.
            return w.Select(r => new SerwisDokument { Id = (int)r["id"], Numer = r["numer"] as string, Data = (DateTime)r["data"], TerminPlatnosci = r["termin_platnosci"] as DateTime?,
                Powiazany = r["powiazany"] as string, Netto = (decimal)r["netto"], Brutto = (decimal)r["brutto"] }).ToList();
        }

        /// <summary>
        /// Returns the first header, or null when nothing matches; the count is discarded.
        /// </summary>
        private SerwisDokument Naglowek(string sql, params object[] p) => Naglowki(out _, sql, p).FirstOrDefault();

        /// <summary>
        /// vat must come back as an integer, and ilosc, cena and netto as decimals; nazwa may be
        /// null.
        /// </summary>
        private List<SerwisPozycja> Pozycje(string sql, params object[] p) => _polaczenie.ZwrocTabele(sql, p).Rows.Cast<DataRow>().Select(r => new SerwisPozycja
        {
            Indeks = (string)r["indeks"], Nazwa = r["nazwa"] as string, Ilosc = (decimal)r["ilosc"], Cena = (decimal)r["cena"], Vat = (int)r["vat"], Netto = (decimal)r["netto"]
        }).ToList();

        /// <summary>
        /// Only the listed columns are accepted, compared in lower case; anything else sorts by
        /// data. Any direction other than "desc" is ascending, and id always breaks ties so that
        /// paging is stable. For example, ("Brutto", "DESC") gives " order by brutto desc, id", and
        /// (null, null) gives " order by data, id".
        /// </summary>
        private static string Sortuj(string nazwa, string kierunek) => " order by " + (new[] { "numer", "termin_platnosci", "netto", "brutto" }.Contains(nazwa?.ToLower()) ? nazwa.ToLower() : "data") +
            (kierunek?.ToLower() == "desc" ? " desc" : "") + ", id";

        /// <summary>Dokumenty rodzaju ('FA', 'PG', 'K' korekty) kontrahenta z okresu; status "T"/"N": tylko (nie)zapłacone należności.</summary>
        private List<SerwisDokument> Dokumenty(string rodzaj, DateTime od, DateTime d0, int kontrId, string status, int offset, int limit, string sort, string kierunek, out int ilosc)
        {
            // A correcting document always counts as 'K', whatever its typ, so an 'FA' query never
            // returns corrections. An empty or null status skips the payment filter. Otherwise the
            // status is compared with 'T' when the receivables matched by document number are
            // fully paid, and with 'N' in all other cases, including documents with no receivable
            // rows, whose null sums make the comparison fail. Limit is @p5 and offset is @p6, in
            // the reverse of the method's argument order; a limit of 0 becomes NULL, which means
            // no limit. Both dates are inclusive and truncated to whole days.
            return Naglowki(out ilosc, Dok + "d.kontr_id = @p0 and d.data between @p1::date and @p2::date and case when d.dok_id_korygowany is null then d.typ else 'K' end = @p3 " +
                "and coalesce(@p4, '') in ('', (select case when sum(w.zaplacono) >= sum(w.kwota) then 'T' else 'N' end from wierzytelnosc w where w.nr_dokumentu = d.nr_dokumentu))" +
                Grupa + Sortuj(sort, kierunek) + " limit nullif(@p5, 0) offset @p6", kontrId, od, d0, rodzaj, status, limit, offset);
        }

        /// <summary>
        /// Returns the contractor's finished FA invoices that are not corrections.
        /// </summary>
        public List<SerwisDokument> ZwrocFaktury(DateTime od, DateTime d0, int kontrId, string status, int offset, int limit, string sort, string kierunek, out int ilosc) =>
            Dokumenty("FA", od, d0, kontrId, status, offset, limit, sort, kierunek, out ilosc);

        /// <summary>
        /// Lists the contractor's PG receipts, using the same filters as ZwrocFaktury.
        /// </summary>
        public List<SerwisDokument> ZwrocFakturyBinding(DateTime od, DateTime d0, int kontrId, string status, int offset, int limit, string sort, string kierunek, out int ilosc) =>
            Dokumenty("PG", od, d0, kontrId, status, offset, limit, sort, kierunek, out ilosc);

        /// <summary>
        /// Has no payment-status filter, because the empty status disables it.
        /// </summary>
        public List<SerwisDokument> ZwrocKorekty(DateTime od, DateTime d0, int kontrId, int offset, int limit, string sort, string kierunek, out int ilosc) =>
            Dokumenty("K", od, d0, kontrId, "", offset, limit, sort, kierunek, out ilosc);

        /// <summary>
        /// Checks only the type; it does not check the contractor or whether the document is still
        /// in preparation.
        /// </summary>
        public bool CzyFaktura(int id) => (bool)_polaczenie.ZwrocWartosc("select exists (select 1 from dokument where dok_id = @p0 and typ = 'FA')", id);

        /// <summary>
        /// Has no type filter, which is why the binding and correction variants reuse it. The
        /// kontrahent row must contain a kontr_id column.
        /// </summary>
        public SerwisDokument ZwrocNaglowekFaktury(int id, DataRow kontrahent) => Naglowek(Dok + "d.dok_id = @p0 and d.kontr_id = @p1" + Grupa, id, kontrahent["kontr_id"]);

        public SerwisDokument ZwrocNaglowekFakturyBinding(int id, DataRow kontrahent) => ZwrocNaglowekFaktury(id, kontrahent);

        public SerwisDokument ZwrocNaglowekKorekty(int id, DataRow kontrahent) => ZwrocNaglowekFaktury(id, kontrahent);

        /// <summary>
        /// Lines come in poz_id order; this is also used for receipts and corrections.
        /// </summary>
        public List<SerwisPozycja> ZwrocPozycjeFaktury(int id, DataRow kontrahent) => Pozycje(PozDok + " order by p.poz_id", id, kontrahent["kontr_id"]);

        public List<SerwisPozycja> ZwrocPozycjeFakturyBinding(int id, DataRow kontrahent) => ZwrocPozycjeFaktury(id, kontrahent);

        public List<SerwisPozycja> ZwrocPozycjeKorekty(int id, DataRow kontrahent) => ZwrocPozycjeFaktury(id, kontrahent);

        /// <summary>Id wystawionej faktury (FA, PG) albo korekty kontrahenta o numerze; 0, gdy jej nie ma.</summary>
        private int ZwrocId(string numer, int kontrId, bool korekta) => _polaczenie.ZwrocWartosc("select dok_id from dokument where nr_dokumentu = @p0 and kontr_id = @p1 " +
            "and w_przygotowaniu = 'N' and (dok_id_korygowany is not null) = @p2 and (@p2 or typ in ('FA', 'PG')) limit 1", numer, kontrId, korekta)?.ToInt() ?? 0;

        /// <summary>
        /// Returns 0 when no finished FA or PG document with this number exists for the contractor.
        /// </summary>
        public int ZwrocIdFaktury(string numer, int kontrId) => ZwrocId(numer, kontrId, false);

        /// <summary>
        /// Matches any type, as long as the document corrects another one.
        /// </summary>
        public int ZwrocIdKorekty(string numer, int kontrId) => ZwrocId(numer, kontrId, true);

        /// <summary>
        /// Uses the same filter as DajWzLista's WHERE clause, so it gives the total that the list
        /// discards.
        /// </summary>
        public int DajIloscWz(int kontrId, DateTime od, DateTime d0) => _polaczenie.ZwrocWartosc("select count(*) from dokument_magazynowy where rodzaj = 'WZ' and kontr_id = @p0 " +
            "and data between @p1::date and @p2::date", kontrId, od, d0).ToInt();

        public List<SerwisDokument> DajWzLista(int kontrId, DateTime od, DateTime d0, string sort, string kierunek, int limit, int offset) =>
            Naglowki(out _, Wz + "m.kontr_id = @p0 and m.data between @p1::date and @p2::date group by m.dokmag_id, d.dok_id" + Sortuj(sort, kierunek) + " limit nullif(@p3, 0) offset @p4",
                kontrId, od, d0, limit, offset);

        /// <summary>
        /// The totals cover all lines of the release, including lines that DajWzSzczegolyPozycje
        /// leaves out as already invoiced.
        /// </summary>
        public SerwisDokument DajWzSzczegolyNaglowek(int id, DataRow kontrahent) => Naglowek(Wz + "m.dokmag_id = @p0 and m.kontr_id = @p1 group by m.dokmag_id, d.dok_id", id, kontrahent["kontr_id"]);

        /// <summary>Pozycje WZ jeszcze niezafakturowane (bez pozycji sprzedaży wskazującej na nie).</summary>
        public List<SerwisPozycja> DajWzSzczegolyPozycje(int id, DataRow kontrahent) => Pozycje(Poz + "dokmag_pozycja p join dokument_magazynowy m using (dokmag_id) join artykul a using (art_id) join stawka_vat s on s.nr_stawki = p.nr_stawki " +
            "where p.dokmag_id = @p0 and m.kontr_id = @p1 and not exists (select 1 from dokument_pozycja where pozmag_id = p.pozmag_id) order by p.pozmag_id", id, kontrahent["kontr_id"]);
    }
}

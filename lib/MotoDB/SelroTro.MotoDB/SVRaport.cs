/*
 * Builds the reports behind WSRaport, each as a single SQL statement. Results come back as a
 * DataTable, as text rows (mostly "a|b|c"), or as typed items mapped from the rows. Shared SQL
 * fragments kept in constants (WZ value, returns of regenerated goods, turnover document lines,
 * discount levels) are spliced into several queries, so changing one changes every report that
 * uses it. Filters follow one convention: a parameter of 0, an empty string or an empty array
 * means no filter, written as "@pN in (0, column)" or as a cardinality test. The two generator
 * properties create a new object on every read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ProfiBiznesRynkowy.Dostawy.Queries.Queries;
using SelroTro.MotoCls;
using SelroTro.MotoCls.WierzytelnosciAgregacja;
using SelroTro.MotoDB.Reports;
using SelroTro.MotoDB.Reports.ProductGroupSales.Models.Enums;
using SelroTro.MotoDB.ResponseObjects;
using SelroTro.MotoDB.Temp;
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.Ogolne.Dto.Raporty.Params;
using SelroTro.Ogolne.Enums;
using SelroTro.Ogolne.Models.Reports;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Raporty (WSRaport) liczone z dokumentów, kontrahentów, artykułów i słowników.
    /// </summary>
    public class SVRaport
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        #region WZ, trasy, regeneracje, zamówienia, rabaty, blokady, MotoProfit, uprawnienia, GTU
        /// <summary>
        /// Sums quantity times price over the WZ in alias d, giving 0 for a WZ with no lines. The
        /// outer query must name its WZ d.
        /// </summary>
        private const string WartoscWz = "(select coalesce(sum(p.ilosc * p.cena), 0) from dokmag_pozycja p where p.dokmag_id = d.dokmag_id)";
        /// <summary>
        /// Adds up everything the client of d has ever returned of article p.art_id, with no date
        /// limit; the result is 0 when nothing was returned. Needs the aliases d and p.
        /// </summary>
        private const string Zwrocono = "coalesce((select sum(z.ilosc) from zwrot_pozycja z join zwrot r using (zwrot_id) where r.kontr_id = d.kontr_id and z.art_id = p.art_id), 0)";
        /// <summary>
        /// Selects sold regenerated articles, excluding PF documents and documents in preparation.
        /// It ends inside the where clause, so callers append "and …".
        /// </summary>
        private const string SprzedazRegeneracji = "from dokument_pozycja p join dokument d using (dok_id) join artykul a on a.art_id = p.art_id join kontrahent k on k.kontr_id = d.kontr_id " +
            "where a.regeneracja = 'T' and d.typ <> 'PF' and d.w_przygotowaniu = 'N' ";
        /// <summary>
        /// Joins a group entry in alias g to its names. The sub-levels are left joins, so an entry
        /// with no matching subgroup, rotation or price range still appears, with null names.
        /// </summary>
        private const string Poziomy = "join baza_rabatowa b on b.baza = g.nr_grupy left join podgrupa_rabatowa s on s.id = g.id_podgrupy left join rotacja r on r.rot_id = g.id_rotacji " +
            "left join przedzial_cenowy c on c.id = g.id_przedzialu ";

        /// <summary>WZ na trasach: liczba, wartość, wpłaty KP za ich dokumenty (czyDolaczDokumentyKasowe), po trasie (i wystawiającym).</summary>
        public DataTable RaportDokumentyWgTras(DateTime DataOd, DateTime DataDo, int[] nrFilii, int nrTrasy, int nrSposobPlatnosci, bool czyDolaczDokumentyKasowe, bool czPodzialNaUzytkownikow)
        {
            // The inner query yields one row per WZ with its value and, when @p5 is set, the
            // non-deleted cash lines tied to its sales document. The outer query groups by route,
            // and by issuer only when @p6 is set; otherwise uzyt_id is 0 for every row. A null or
            // empty branch array means all branches.
            return _polaczenie.ZwrocTabele("select t.tr_id, t.symbol, case when @p6 then d.uzyt_id else 0 end as uzyt_id, count(*) as liczba_wz, sum(d.w) as wartosc, sum(d.k) as kasa " +
                "from (select d.tr_id, d.uzyt_id, " + WartoscWz + " w, case when @p5 then (select coalesce(sum(k.wartosc), 0) from dokument_kasowy_pozycja k where k.doksp_id = d.doksp_id " +
                "and k.usunieta = 'N') else 0 end k from dokument_magazynowy d where d.rodzaj = 'WZ' and d.data between @p0 and @p1 and (coalesce(cardinality(@p2::int[]), 0) = 0 " +
                "or d.filia_id = any(@p2::int[])) and @p3 in (0, d.tr_id) and @p4 in (0, d.sposob_plat_id)) d join trasa t on t.tr_id = d.tr_id group by 1, 2, 3 order by 2, 3",
                DataOd, DataDo, nrFilii, nrTrasy, nrSposobPlatnosci, czyDolaczDokumentyKasowe, czPodzialNaUzytkownikow);
        }

        public DocumentsWzByRouteQueryResultItem[] ZwrocDokumentyWzWgTras(DocumentsWzByRoutesQuery query)
        {
            // A null or empty RouteIds means every route. A null number, client or route name maps
            // to null through the as-casts.
            return _polaczenie.ZwrocTabele("select d.dokmag_id, d.numer, d.data, k.skrot, t.symbol, " + WartoscWz + " from dokument_magazynowy d join trasa t on t.tr_id = d.tr_id " +
                "left join kontrahent k on k.kontr_id = d.kontr_id where d.rodzaj = 'WZ' and d.data between @p0 and @p1 and (coalesce(cardinality(@p2::int[]), 0) = 0 or d.tr_id = any(@p2::int[])) " +
                "order by t.symbol, d.data, d.dokmag_id", query.DateFrom, query.DateTo, query.RouteIds).Rows.Cast<DataRow>().Select(w => new DocumentsWzByRouteQueryResultItem
                {
                    DocumentId = (int)w[0], Number = w[1] as string, Date = (DateTime)w[2], ContractorName = w[3] as string, RouteName = w[4] as string, Value = (decimal)w[5]
                }).ToArray();
        }

        /// <summary>Pozycje WZ: opiekun, cel ('\0'/' ': każdy), niezafakturowane, kontrahent (wg_fiks: z jego FIKS-em), filia; 0: wszystkie.</summary>
        public DataTable ZwrocWzPozycjeRaport(DateTime dataOd, DateTime dataDo, int obs_id, char docelowo, bool tylko_nierozliczone, int kontrId, bool wg_fiks, int filia_id)
        {
            // The char filter is turned into a string with '\0' and spaces stripped, so both the
            // default char and a space match every docelowo. With wg_fiks, a line also matches
            // when its client shares the FIKS of kontrId. tylko_nierozliczone drops lines that are
            // already on a sales document.
            return _polaczenie.ZwrocTabele("select d.dokmag_id, d.numer, d.data, d.kontr_id, k.skrot, k.fiks, d.docelowo, a.prefiks, a.indeks, p.ilosc, p.cena " +
                "from dokmag_pozycja p join dokument_magazynowy d using (dokmag_id) join kontrahent k on k.kontr_id = d.kontr_id join artykul a on a.art_id = p.art_id " +
                "where d.rodzaj = 'WZ' and d.data between @p0 and @p1 and @p2 in (0, k.obsluga_id) and @p3 in ('', d.docelowo) and not (@p4 and exists (select 1 from dokument_pozycja s " +
                "where s.pozmag_id = p.pozmag_id)) and (@p5 in (0, k.kontr_id) or @p6 and k.fiks = (select fiks from kontrahent where kontr_id = @p5)) and @p7 in (0, d.filia_id) " +
                "order by d.data, d.dokmag_id, p.pozmag_id", dataOd, dataDo, obs_id, docelowo.ToString().Trim('\0', ' '), tylko_nierozliczone, kontrId, wg_fiks, filia_id);
        }

        /// <summary>Pozycje usunięte z WZD: "pozmag_id|dokmag_id|numer|prefiks.indeks|ilosc|cena|uzyt_id|data|powod".</summary>
        public string[] ZwrocSkasowaneOdpietePozycjeWzd(DateTime dataOd, DateTime dataDo)
        {
            // Only positions deleted from WZD documents are listed, chosen by the day of their
            // deletion time.
            return _polaczenie.ZwrocWiersze("select u.pozmag_id, u.dokmag_id, d.numer, a.prefiks || '.' || a.indeks, u.ilosc::text, u.cena::text, u.uzyt_id, u.czas::date::text, u.powod " +
                "from dokmag_pozycja_usunieta u join dokument_magazynowy d on d.dokmag_id = u.dokmag_id and d.rodzaj = 'WZD' join artykul a on a.art_id = u.art_id " +
                "where u.czas::date between @p0 and @p1 order by u.czas, u.pozmag_id", dataOd, dataDo);
        }

        /// <summary>Regeneracje sprzedane (magazyn, prefiksy "A,B", kontrahent) ponad zwrócone: "kontr_id|skrot|prefiks|indeks|nazwa|sprzedano|do_zwrotu".</summary>
        public string[] DajDaneDoRaportuNieoddanychRegeneracji(int iNumerMagazynu, string prefiksy, int kontrId)
        {
            // The remainder is the sold quantity minus everything returned, per client and
            // article, and only positive remainders are listed. An empty or null prefix list means
            // all prefixes; otherwise the list is split at commas.
            return _polaczenie.ZwrocWiersze("select kontr_id, skrot, prefiks, indeks, nazwa, sprzedano, reszta::text from (select d.kontr_id, k.skrot, a.prefiks, a.indeks, a.nazwa, sum(p.ilosc)::text as sprzedano, " +
                "sum(p.ilosc) - " + Zwrocono + " as reszta " +
                SprzedazRegeneracji + "and @p0 in (0, d.nr_mag) and (coalesce(@p1, '') = '' or a.prefiks = any(string_to_array(@p1, ','))) and @p2 in (0, d.kontr_id) " +
                "group by 1, 2, 3, 4, 5, p.art_id) x where reszta > 0 order by 2, 3, 4", iNumerMagazynu, prefiksy, kontrId);
        }

        /// <summary>Sprzedaże regeneracji bez zwrotu (zwroty od najstarszej): "dok_id|nr_dokumentu|data|kontr_id|skrot|prefiks.indeks|ilosc|dni".</summary>
        public string[] DajDaneDoRaportuZalegajacychRegeneracji(int kontrId)
        {
            // A running total per client and article, in date and line order, minus all returns
            // shows how much of the sales up to this line is still unreturned; least() caps it at
            // the line's own quantity. Example: sales of 2 then 3 and returns of 3 give min(2,
            // 2-3) = -1 for the first line, which is dropped, and min(3, 5-3) = 2 for the second.
            // Returns therefore settle the oldest sales first. The last column is the number of
            // days since the sale.
            return _polaczenie.ZwrocWiersze("select dok_id, nr_dokumentu, data::text, kontr_id, skrot, art, ilosc::text, current_date - data from (select d.dok_id, d.nr_dokumentu, d.data, d.kontr_id, " +
                "k.skrot, a.prefiks || '.' || a.indeks as art, p.poz_id, least(p.ilosc, sum(p.ilosc) over (partition by d.kontr_id, p.art_id order by d.data, p.poz_id) - " + Zwrocono + ") as ilosc " +
                SprzedazRegeneracji + "and p.ilosc > 0 and @p0 in (0, d.kontr_id)) x where ilosc > 0 order by data, poz_id", kontrId);
        }

        /// <summary>Rezerwacje ze sklepu (external_id): "dokmag_id|numer|data|external_id|kontr_id|skrot|wartosc|status".</summary>
        public string[] RaportZamowieniaInternetowe(DateTime data_od, DateTime data_do, int? kontrId)
        {
            // Lists only RZ documents that carry an external_id; a null kontrId means all clients.
            return _polaczenie.ZwrocWiersze("select d.dokmag_id, d.numer, d.data::text, d.external_id, d.kontr_id, k.skrot, " + WartoscWz + "::text, d.status from dokument_magazynowy d " +
                "left join kontrahent k on k.kontr_id = d.kontr_id where d.rodzaj = 'RZ' and d.external_id is not null and d.data between @p0 and @p1 and coalesce(@p2::int, 0) in (0, d.kontr_id) " +
                "order by d.data, d.dokmag_id", data_od, data_do, kontrId);
        }

        /// <summary>Pozycje zamówień (niezrealizowane: ilosc_potw &lt; ilosc): "zam_id|nr_zamowienia|data|kontr_id|skrot|uzyt_id|prefiks.indeks|ilosc|ilosc_potw|status".</summary>
        public string[] RaportZamowien(DateTime iDataOd, DateTime iDataDo, string iPrefiks, bool iZamowieniaNieZrealizowane, int iKontrId, int iUtworzylId)
        {
            // With the flag set, lines already confirmed in full are skipped. A null or empty
            // prefix means all prefixes.
            return _polaczenie.ZwrocWiersze("select z.zam_id, z.nr_zamowienia, z.data::date::text, z.kontr_id, k.skrot, z.uzyt_id, a.prefiks || '.' || a.indeks, p.ilosc::text, p.ilosc_potw::text, z.status " +
                "from zamowienie_pozycja p join zamowienie z using (zam_id) join artykul a on a.art_id = p.art_id left join kontrahent k on k.kontr_id = z.kontr_id where z.data::date between @p0 and @p1 " +
                "and coalesce(@p2, '') in ('', a.prefiks) and not (@p3 and p.ilosc_potw >= p.ilosc) and @p4 in (0, z.kontr_id) and @p5 in (0, z.uzyt_id) order by z.data, z.zam_id, p.poz_id",
                iDataOd, iDataDo, iPrefiks, iZamowieniaNieZrealizowane, iKontrId, iUtworzylId);
        }

        /// <summary>Rabaty kontrahentów w bazach rabatowych.</summary>
        public DataTable RaportRabaty()
        {
            return _polaczenie.ZwrocTabele("select g.kontr_id, k.skrot, k.fiks, g.baza, b.nazwa, g.rabat, g.priorytet, g.min_marza from kontrahent_rabat g join kontrahent k using (kontr_id) " +
                "left join baza_rabatowa b on b.baza = g.baza order by k.skrot, g.baza");
        }

        /// <summary>Rabaty kontrahentów w pozycjach słownika kształtowania cen.</summary>
        public DataTable RaportRabatyKsztaltowanie()
        {
            return _polaczenie.ZwrocTabele("select g.kontr_id, k.skrot, g.nr_grupy, b.nazwa, s.nazwa as podgrupa, r.nazwa as rotacja, c.nazwa as przedzial, g.wartosc, g.min_marza, g.dla_wszystkich " +
                "from kontrahent_grupa_rabatowa g join kontrahent k using (kontr_id) " + Poziomy + "order by k.skrot, 3, g.id_podgrupy, g.id_rotacji, g.id_przedzialu");
        }

        /// <summary>Słownik kształtowania cen w profilach.</summary>
        public DataTable RaportRabatyKsztaltowanieSlowniki()
        {
            // Rows stay grouped by group number and sub-level ids, with the profile number
            // deciding last.
            return _polaczenie.ZwrocTabele("select g.nr_grupy, b.nazwa, s.nazwa as podgrupa, r.nazwa as rotacja, c.nazwa as przedzial, g.nr_profilu, f.nazwa as profil, g.wartosc, g.min_marza " +
                "from slowniki_grupy_rabatowe g join profil_rabatowy f on f.nr_prof = g.nr_profilu " + Poziomy + "order by 1, g.id_podgrupy, g.id_rotacji, g.id_przedzialu, 6");
        }

        /// <summary>Kontrahenci z blokadą: kiedy i kto ją nadał, niespłacone wierzytelności.</summary>
        public DataTable RaportZablokowaniKontrahenci(int kontr_id, int filia_id)
        {
            // The lateral join takes the newest history entry for the blokada column, with hist_id
            // breaking ties. Blocked clients without history still appear, with a null date and
            // user. The debt sums kwota minus zaplacono over all of the client's claims.
            return _polaczenie.ZwrocTabele("select k.kontr_id, k.skrot, k.nazwa, k.fiks, k.filia_id, h.data as data_blokady, h.uzyt_id, (select coalesce(sum(w.kwota - w.zaplacono), 0) " +
                "from wierzytelnosc w where w.kontr_id = k.kontr_id) as zadluzenie from kontrahent k left join lateral (select data, uzyt_id from kontrahent_hist where kontr_id = k.kontr_id " +
                "and kolumna = 'blokada' order by data desc, hist_id desc limit 1) h on true where k.blokada = 'T' and @p0 in (0, k.kontr_id) and @p1 in (0, k.filia_id) order by k.skrot",
                kontr_id, filia_id);
        }

        public DataTable KontrDoRapZablokKontr()
        {
            return _polaczenie.ZwrocTabele("select kontr_id, skrot, nazwa from kontrahent where blokada = 'T' order by skrot");
        }

        /// <summary>Segmenty MotoProfit NIP-u kontrahenta (0: wszystkich) od obowiązującego w dniu dateFrom.</summary>
        public DataTable GetContractorMotoProfitHistory(int kontr_id, DateTime dateFrom)
        {
            // The NIP is reduced to digits before matching. Rows start from the latest segment
            // date on or before dateFrom, so the segment already in force is included; when none
            // exists, only entries from dateFrom on appear. Example: segments from day 1 and day
            // 20 with dateFrom on day 10 return both.
            return _polaczenie.ZwrocTabele("select k.kontr_id, k.skrot, k.nip, m.data_od, m.segment, m.mnoznik from motoprofit m join kontrahent k on regexp_replace(k.nip, '[^0-9]', '', 'g') = m.nip " +
                "where @p0 in (0, k.kontr_id) and m.data_od >= coalesce((select max(n.data_od) from motoprofit n where n.nip = m.nip and n.data_od <= @p1), @p1) order by k.skrot, m.data_od, m.id",
                kontr_id, dateFrom);
        }

        public DataTable GetAllContractorsMotoProfitHistory(DateTime dateFrom)
        {
            return GetContractorMotoProfitHistory(0, dateFrom);
        }

        public DataTable RaportUprawnieniaUzytkownikow(bool TylkoAktywni, int filiaId)
        {
            // With the flag off, every user passes; with it on, only active users.
            return _polaczenie.ZwrocTabele("select u.uzyt_id, u.login, u.imie, u.nazwisko, u.aktywny, p.filia_id, f.skrot as filia, p.kod, d.nazwa from uprawnienie_uzytkownika p join uzytkownik u using (uzyt_id) " +
                "join filia f on f.filia_id = p.filia_id left join uprawnienie d on d.kod = p.kod where (not @p0 or u.aktywny = 'T') and @p1 in (0, p.filia_id) order by u.login, p.filia_id, p.kod",
                TylkoAktywni, filiaId);
        }

        /// <summary>Kody GTU dokumentów: rodzajDok 'Z' zakupu (doc_type 'FZ'), inny sprzedaży.</summary>
        public DataTable RaportKodyGTUNaDokumentach(DateTime dataOd, DateTime dataDo, char rodzajDok)
        {
            // The same dok_id is looked up in dokument for sales and in dokument_magazynowy for
            // purchases, chosen by rodzajDok. Only FZ rows count for 'Z', and only other document
            // types otherwise. A document's codes are joined with commas in code order.
            return _polaczenie.ZwrocTabele("select g.dok_id, g.doc_type, coalesce(d.nr_dokumentu, m.numer) as numer, coalesce(d.data, m.data) as data, k.skrot, string_agg(g.kod, ',' order by g.kod) as kody " +
                "from gtu_dokument g left join dokument d on @p2 <> 'Z' and d.dok_id = g.dok_id left join dokument_magazynowy m on @p2 = 'Z' and m.dokmag_id = g.dok_id " +
                "join kontrahent k on k.kontr_id = coalesce(d.kontr_id, m.kontr_id) where (g.doc_type = 'FZ') = (@p2 = 'Z') and coalesce(d.data, m.data) between @p0 and @p1 group by 1, 2, 3, 4, 5 order by 4, 1",
                dataOd, dataDo, rodzajDok.ToString());
        }

        /// <summary>Artykuły z kodem GTU i MPP; filtry: kody gtuCodes (puste: każde), MPP, z kodem, stan &gt; 0.</summary>
        public DataTable GetGtuMppArticles(ArticleGtuMppFilter filters, List<GTUKod> gtuCodes, bool mpp, bool hasGtu, bool articlesWithMoreThanZeroQuantit)
        {
            // Stock is summed over one warehouse, or over all when WarehouseId is 0, and the
            // quantity filter then applies to that sum. A null gtuCodes means any code.
            return _polaczenie.ZwrocTabele("select * from (select a.art_id, a.prefiks, a.indeks, a.nazwa, a.gtu, a.mpp, coalesce((select sum(s.stan) from stan_magazynowy s where s.art_id = a.art_id " +
                "and @p1 in (0, s.nr_mag)), 0) as stan from artykul a where coalesce(@p0, '') in ('', a.prefiks) and (coalesce(cardinality(@p2::text[]), 0) = 0 or a.gtu = any(@p2::text[])) " +
                "and (not @p3 or a.mpp = 'T') and (not @p4 or a.gtu is not null)) x where not @p5 or stan > 0 order by prefiks, indeks",
                filters.Prefix, filters.WarehouseId, gtuCodes?.Select(g => g.Kod).ToArray(), mpp, hasGtu, articlesWithMoreThanZeroQuantit);
        }
        #endregion

        #region Rejestry dokumentów, sprzedaż i marża, zakupy
        /// <summary>
        /// Netto rounds the summed line value to 2 places. Marza uses the line's stored margin, or
        /// price minus the article's current purchase price when no margin is stored.
        /// </summary>
        internal const string Netto = "round(sum(p.ilosc * p.cena), 2)", Marza = "p.ilosc * coalesce(p.marza, p.cena - a.cena_zakupu)";
        /// <summary>Pozycje dokumentów obrotowych d (FA, PG, FK; wystawione, nieanulowane) z dat @p0..@p1.</summary>
        internal const string Pozycje = " from dokument d join dokument_pozycja p using (dok_id) join artykul a using (art_id) join stawka_vat v on v.nr_stawki = p.nr_stawki " +
            "left join kontrahent k on k.kontr_id = d.kontr_id where d.typ in ('FA', 'PG', 'FK') and d.w_przygotowaniu = 'N' and d.data between @p0::date and @p1::date " +
            "and not exists (select from dokument_anulowany where rodzaj_dok = 3 and dok_id = d.dok_id)";
        /// <summary>
        /// Groups by document and client, so the callers' select lists use document and client
        /// columns or aggregates only.
        /// </summary>
        private const string NaDokument = " group by d.dok_id, k.kontr_id order by d.data, d.dok_id";

        /// <summary>
        /// Every read of this property builds a new generator.
        /// </summary>
        public GeneratorRaportuWartosciDokumentow GeneratorRaportuWartosciDokumentow => new GeneratorRaportuWartosciDokumentow();

        public DailySalesWorthGenerator DailySalesWorthGenerator => new DailySalesWorthGenerator();

        /// <summary>dok_id|nr_dokumentu|data|skrot|netto pozycji prefiksu; 0, puste: wszystkie.</summary>
        public string[] RaportDokumentySprzedazy(DateTime dataOd, DateTime dataDo, int kontr_id, string prefiks, int[] nrFilii, int wystawiajacy)
        {
            // Netto counts only lines that match the prefix, and documents with no matching line
            // are left out. A null branch array becomes empty, meaning all branches.
            return _polaczenie.ZwrocWiersze("select d.dok_id, d.nr_dokumentu, d.data::text, k.skrot, " + Netto + "::text" + Pozycje + " and @p2 in (0, d.kontr_id) and coalesce(@p3, '') in ('', a.prefiks) " +
                "and (cardinality(@p4) = 0 or d.filia_id = any(@p4)) and @p5 in (0, d.uzyt_id)" + NaDokument, dataOd, dataDo, kontr_id, prefiks, nrFilii ?? new int[0], wystawiajacy);
        }

        /// <summary>Nagłówki z netto i brutto pozycji prefiksów; paragony PG tylko przy paragony; kontr_rodzaj O/D/S.</summary>
        public DataTable RaportNaglowkiDokumentowSprzedazy(DateTime dataOd, DateTime dataDo, int kontr_id, List<string> prefiksy, bool paragony, string kontr_rodzaj, string kontr_fiks, int nr_filii)
        {
            // Brutto adds VAT to each line before summing and rounding. PG receipts are dropped
            // unless paragony is set. A null or empty kontr_rodzaj or kontr_fiks means no filter.
            return _polaczenie.ZwrocTabele("select d.dok_id, d.nr_dokumentu, d.data, d.typ, k.skrot, k.fiks, " + Netto + " as netto, round(sum(p.ilosc * p.cena * (100 + v.procent) / 100), 2) as brutto" +
                Pozycje + " and @p2 in (0, d.kontr_id) and (cardinality(@p3) = 0 or a.prefiks = any(@p3)) and (@p4 or d.typ <> 'PG') and coalesce(@p5, '') in ('', k.rodzaj) " +
                "and coalesce(@p6, '') in ('', k.fiks) and @p7 in (0, d.filia_id)" + NaDokument, dataOd, dataDo, kontr_id, (prefiksy ?? new List<string>()).ToArray(), paragony, kontr_rodzaj, kontr_fiks, nr_filii);
        }

        /// <summary>MM z magazynu iMagZr do iMagDoc (0: każdy): dok_id|nr_dokumentu|data|nr_mag|nr_mag_docel|skrot|wartosc.</summary>
        public string[] DajDaneDoRaportuDokumentowMM(DateTime iDataOd, DateTime iDataDo, int iMagDoc, int iMagZr, int iKontr_id)
        {
            // Values are lines at their own prices, rounded to 2 places. Both warehouse filters
            // accept 0 for any warehouse.
            return _polaczenie.ZwrocWiersze("select d.dok_id, d.nr_dokumentu, d.data::text, d.nr_mag, d.nr_mag_docel, k.skrot, " + Netto + "::text from dokument d join dokument_pozycja p using (dok_id) " +
                "left join kontrahent k on k.kontr_id = d.kontr_id where d.typ = 'MM' and d.w_przygotowaniu = 'N' and d.data between @p0::date and @p1::date and @p2 in (0, d.nr_mag_docel) " +
                "and @p3 in (0, d.nr_mag) and @p4 in (0, d.kontr_id)" + NaDokument, iDataOd, iDataDo, iMagDoc, iMagZr, iKontr_id);
        }

        /// <summary>Dane dla księgowości Xpertis: netto, VAT i kwota już tam zaksięgowana (null: brak).</summary>
        public DataSet RaportDokumentyXpertis(DateTime dataOd, DateTime dataDo)
        {
            // The xpertis column is null when no xpertis_dokument row matches the number and type.
            // The single table is wrapped in a DataSet.
            return new DataSet { Tables = { _polaczenie.ZwrocTabele("select d.nr_dokumentu, d.typ, d.data, k.nip, k.nazwa, " + Netto + " as netto, round(sum(p.ilosc * p.cena * v.procent / 100), 2) as vat, " +
                "(select sum(kwota) from xpertis_dokument x where x.numer = d.nr_dokumentu and x.typ = d.typ) as xpertis" + Pozycje + NaDokument, dataOd, dataDo) } };
        }

        /// <summary>typ|dokumentow|netto|marza (usług tylko przy marzaNaUslugach) na rodzaje i RAZEM.</summary>
        public string[] RaportCalosciowy(DateTime dataOd, DateTime dataDo, int nrFilii, int nr_magazynu, bool marzaNaUslugach)
        {
            // The rollup adds a row with a null typ, shown as RAZEM, that sums all types. Margin
            // on service articles counts only when marzaNaUslugach is set, and a type with no
            // counted lines shows 0.
            return _polaczenie.ZwrocWiersze("select coalesce(d.typ, 'RAZEM'), count(distinct d.dok_id), " + Netto + "::text, round(coalesce(sum(" + Marza + ") filter (where @p4 or a.usluga = 'N'), 0), 2)::text" +
                Pozycje + " and @p2 in (0, d.filia_id) and @p3 in (0, d.nr_mag) group by rollup (d.typ) order by d.typ", dataOd, dataDo, nrFilii, nr_magazynu, marzaNaUslugach);
        }

        /// <summary>grupa (prefiks, grupa rabatowa, PM)|fiks (isSummaryByFiksNumber)|ilosc|netto|marza; includeDiscounts: z korektami FK.</summary>
        public string[] ProductGroupsSalesReport(DateTime fromDate, DateTime toDate, string prefixes, int[] branchesIds, ProductGroupsSalesReportDocumentsTypeConstraint documentsTypeConstraint,
            bool includeServices, bool includeDiscounts, bool includeRegenerationArticles, int serviceAgentId, bool isSummaryByFiksNumber, ProductGroupsSalesReportGrouping groupingType,
            ContractorType[] contractorTypes, ContractorKind contractorKind, bool filterByStaff)
        {
            // @p10 picks the grouping column: 0 gives the prefix, 1 the discount group and any
            // other value the manager. The FIKS column is null unless @p9 is set, so FIKS numbers
            // collapse into one. Prefixes may be separated by commas, semicolons or spaces. @p4 of
            // 0 takes all types, 2 only receipts and any other value excludes receipts. Contractor
            // types become a string of their char values, matched with position(), and an empty
            // string means all. A contractorKind of 1 requires motoprofit 'T', and any other
            // non-zero value requires 'N'.
            return _polaczenie.ZwrocWiersze("select case @p10 when 0 then a.prefiks when 1 then a.nr_grupy::text else a.manager_id::text end, case when @p9 then k.fiks end, sum(p.ilosc)::text, " +
                Netto + "::text, round(sum(" + Marza + "), 2)::text" + Pozycje + " and (coalesce(@p2, '') = '' or a.prefiks = any(regexp_split_to_array(@p2, '[,; ]+'))) " +
                "and (cardinality(@p3) = 0 or d.filia_id = any(@p3)) and (@p4 = 0 or (d.typ = 'PG') = (@p4 = 2)) and (@p5 or a.usluga = 'N') and (@p6 or d.typ <> 'FK') " +
                "and (@p7 or a.regeneracja = 'N') and @p8 in (0, k.obsluga_id) and (@p11 = '' or position(k.rodzaj in @p11) > 0) and (@p12 = 0 or k.motoprofit = case @p12 when 1 then 'T' else 'N' end) " +
                "and (not @p13 or k.obsluga_id in (select uzyt_id from uzytkownik where aktywny = 'T' and obsluga_kontrahentow = 'T')) group by 1, 2 order by 1, 2",
                fromDate, toDate, prefixes, branchesIds ?? new int[0], (int)documentsTypeConstraint, includeServices, includeDiscounts, includeRegenerationArticles, serviceAgentId,
                isSummaryByFiksNumber, (int)groupingType, new string((contractorTypes ?? new ContractorType[0]).Select(t => (char)t).ToArray()), (int)contractorKind, filterByStaff);
        }

        /// <summary>nr_dokumentu|data|skrot|netto|koszt|marza.</summary>
        public string[] RaportKosztSprzedazy(DateTime data_od, DateTime data_do, int kontr_id)
        {
            // Each line's cost is price minus stored margin, or the purchase price when no margin
            // is stored; the margin follows the Marza rule.
            return _polaczenie.ZwrocWiersze("select d.nr_dokumentu, d.data::text, k.skrot, " + Netto + "::text, round(sum(p.ilosc * coalesce(p.cena - p.marza, a.cena_zakupu)), 2)::text, round(sum(" + Marza + "), 2)::text" +
                Pozycje + " and @p2 in (0, d.kontr_id)" + NaDokument, data_od, data_do, kontr_id);
        }

        /// <summary>Sprzedaż artykułów z wyprzedaży (wyprzedaz 'T') na artykuł.</summary>
        public DataTable RaportWyprzedazy(int kontr_id, DateTime data_od, DateTime data_do)
        {
            // Gives one row per article, sorted by prefix and index.
            return _polaczenie.ZwrocTabele("select a.prefiks, a.indeks, a.nazwa, sum(p.ilosc) as ilosc, " + Netto + " as netto, round(sum(" + Marza + "), 2) as marza" + Pozycje +
                " and a.wyprzedaz = 'T' and @p2 in (0, d.kontr_id) group by a.art_id order by 1, 2", data_od, data_do, kontr_id);
        }

        public DataTable RaportUtraconaSprzedaz(DateTime dataOd, DateTime dataDo, string prefiks, int kontr_id)
        {
            // Rows are ordered by total lost quantity, largest first.
            return _polaczenie.ZwrocTabele("select a.prefiks, a.indeks, a.nazwa, sum(u.ilosc) as ilosc, count(*) as razy from utracona_sprzedaz u join artykul a using (art_id) " +
                "where u.data between @p0::date and @p1::date and coalesce(@p2, '') in ('', a.prefiks) and @p3 in (0, u.kontr_id) group by a.art_id order by ilosc desc, 1, 2", dataOd, dataDo, prefiks, kontr_id);
        }

        /// <summary>Ilości wydane z magazynu: WZ do MM (mm), do dokumentu sprzedaży (wz), bez niego (wzNieprzypisane), sprzedaż bez WZ (sp).</summary>
        public DataTable ZaladujArtSprzedazDzien(int nr_magazynu, DateTime data_od, DateTime data_do, bool mm, bool wz, bool sp, bool wzNieprzypisane)
        {
            // Each WZ line is kept or dropped by one flag: a line linked to an MM follows mm, a
            // line with no sales document follows wzNieprzypisane, and a line linked to any other
            // sales document follows wz. FA and PG lines with no pozmag_id count under sp. Both
            // sources are limited to the given warehouse.
            return _polaczenie.ZwrocTabele("select a.art_id, a.prefiks, a.indeks, a.nazwa, sum(x.ilosc) as ilosc from (select p.art_id, p.ilosc, case when s.typ = 'MM' then @p3 when s.dok_id is null then @p6 else @p4 end as b " +
                "from dokument_magazynowy m join dokmag_pozycja p using (dokmag_id) left join dokument s on s.dok_id = m.doksp_id where m.rodzaj = 'WZ' and m.nr_mag = @p2 and m.data between @p0::date and @p1::date " +
                "union all select p.art_id, p.ilosc, @p5 from dokument d join dokument_pozycja p using (dok_id) where d.typ in ('FA', 'PG') and d.w_przygotowaniu = 'N' and p.pozmag_id is null " +
                "and d.nr_mag = @p2 and d.data between @p0::date and @p1::date) x join artykul a using (art_id) where x.b group by a.art_id order by 2, 3", data_od, data_do, nr_magazynu, mm, wz, sp, wzNieprzypisane);
        }

        /// <summary>Zakupy PZ: skrot, prefiks.indeks (bez iTylkoPodsumowanie), data (iDataZakupu), FA dostawcy (pozkazFADost), ilosc, wartosc (w PLN przy sumawPln).</summary>
        public DataTable RaportZestawieniZakupow(int[] kontrIdLista, string prefiks, DateTime dataOd, DateTime dataDo, int manager_id, bool iDataZakupu, bool iTylkoPodsumowanie,
            bool iBezRegeneracji, bool sumawPln, bool pozkazFADost, bool tylkoUslugi)
        {
            // Columns switched off by their flags become null and group together; with
            // iTylkoPodsumowanie, for example, there is one row per supplier, split further only
            // by date or supplier invoice when those flags are on. With sumawPln, each value is
            // multiplied by its document's rate.
            return _polaczenie.ZwrocTabele("select k.skrot, case when not @p6 then a.prefiks || '.' || a.indeks end as artykul, " +
                "case when @p5 then m.data end as data, case when @p9 then m.nr_dok_powiazanego end as fa_dostawcy, sum(p.ilosc) as ilosc, round(sum(p.ilosc * p.cena * case when @p8 then m.kurs else 1 end), 2) as wartosc " +
                "from dokument_magazynowy m join dokmag_pozycja p using (dokmag_id) join artykul a using (art_id) join kontrahent k on k.kontr_id = m.kontr_id where m.rodzaj = 'PZ' and m.data between @p0::date and @p1::date " +
                "and (cardinality(@p2) = 0 or m.kontr_id = any(@p2)) and coalesce(@p3, '') in ('', a.prefiks) and @p4 in (0, a.manager_id) and (not @p7 or a.regeneracja = 'N') and (not @p10 or a.usluga = 'T') " +
                "group by 1, 2, 3, 4 order by 1, 2, 3", dataOd, dataDo, kontrIdLista ?? new int[0], prefiks, manager_id, iDataZakupu, iTylkoPodsumowanie, iBezRegeneracji, sumawPln, pozkazFADost, tylkoUslugi);
        }
        #endregion

        #region Obroty pracowników, wierzytelności, magazyn, remanent
        /// <summary>Obroty wystawiających (FA, PG, FK bez szkiców): uzyt_id|login|liczba_dok|netto|marza.</summary>
        public string[] RaportObrotyPracownikow(UserTurnoverReportRepositoryQueryParams q)
        {
            // A BranchId or UserId of 0 means all. Rows are grouped per issuer and sorted by
            // login.
            return _polaczenie.ZwrocWiersze("select u.uzyt_id, u.login, count(distinct d.dok_id), round(sum(p.ilosc * p.cena), 2)::text, round(sum(" + Marza + "), 2)::text " +
                "from dokument d join dokument_pozycja p on p.dok_id=d.dok_id join artykul a on a.art_id = p.art_id join uzytkownik u on u.uzyt_id=d.uzyt_id where d.typ in ('FA', 'PG', 'FK') " +
                "and d.w_przygotowaniu='N' and d.data between @p0::date and @p1::date and (@p2=0 or d.filia_id=@p2) and (@p3=0 or d.uzyt_id=@p3) " +
                "group by u.uzyt_id order by u.login", q.DateFrom, q.DateTo, q.BranchId, q.UserId);
        }

        /// <summary>Obroty na artykułach wg wystawiającego (tryb 1: opiekuna kontrahenta): FA/PG (+FK), WZ bez faktury, WZ na szkicach.</summary>
        public UserTurnoverReportLoadIndexesDto[] RaportObrotyPracownikowIndeksy(DateTime data_od, DateTime data_do, int tryb, bool wz_nieprzypisane, bool wz_przypisane,
            bool korekty, int filia_id, string prefiks, int uzyt_id)
        {
            // Mode 1 credits lines to the client's carer and any other mode credits them to the
            // issuer, with 0 when neither is set. WZ lines join in when they have no sales
            // document and wz_nieprzypisane is set, or when their sales document is still in
            // preparation and wz_przypisane is set. The user filter is applied after grouping.
            return _polaczenie.ZwrocTabele("select * from (select coalesce(case when @p2=1 then k.obsluga_id else z.uzyt_id end, 0) u, a.prefiks || '.' || a.indeks i, a.nazwa, " +
                "sum(z.ilosc) il, round(sum(z.ilosc * z.cena), 2) w from (select d.uzyt_id, d.kontr_id, d.data, d.filia_id, p.art_id, p.ilosc, p.cena from dokument d join dokument_pozycja p " +
                "on p.dok_id=d.dok_id where d.w_przygotowaniu='N' and (d.typ in ('FA', 'PG') or @p5 and d.typ='FK') union all select m.uzyt_id, m.kontr_id, m.data, m.filia_id, " +
                "p.art_id, p.ilosc, p.cena from dokument_magazynowy m join dokmag_pozycja p on p.dokmag_id=m.dokmag_id left join dokument d on d.dok_id=m.doksp_id " +
                "where m.rodzaj='WZ' and (@p3 and m.doksp_id is null or @p4 and d.w_przygotowaniu='T')) z join artykul a on a.art_id=z.art_id left join kontrahent k " +
                "on k.kontr_id=z.kontr_id where z.data between @p0::date and @p1::date and (@p6=0 or z.filia_id=@p6) and (coalesce(@p7, '')='' or a.prefiks=@p7) " +
                "group by 1, 2, 3) r where @p8=0 or u=@p8 order by u, i", data_od, data_do, tryb, wz_nieprzypisane, wz_przypisane, korekty, filia_id, prefiks, uzyt_id)
                .Rows.Cast<DataRow>().Select(r => new UserTurnoverReportLoadIndexesDto { UzytId = (int)r["u"], Indeks = (string)r["i"], Nazwa = r["nazwa"] as string,
                    Ilosc = (decimal)r["il"], Wartosc = (decimal)r["w"] }).ToArray();
        }

        /// <summary>Wydane WZ (status 2) wg wydającego w okresie zmiany statusu.</summary>
        public DataTable RaportWydanieTowaru(DateTime dataOd, DateTime dataDo, int uzytkownik_id, int filia_id)
        {
            // Counts issue records in status 2 by the day the status changed. The left join on
            // lines keeps a WZ without lines, counted as zero lines and quantity 0.
            return _polaczenie.ZwrocTabele("select w.uzyt_id, u.login, count(distinct w.wydanie_id) liczba_wz, count(p.pozmag_id) liczba_pozycji, coalesce(sum(p.ilosc), 0) ilosc " +
                "from wydanie w join dokument_magazynowy m on m.dokmag_id=w.dokmag_id left join dokmag_pozycja p on p.dokmag_id=m.dokmag_id left join uzytkownik u on u.uzyt_id=w.uzyt_id " +
                "where w.status=2 and w.czas_statusu::date between @p0::date and @p1::date and (@p2=0 or w.uzyt_id=@p2) and (@p3=0 or m.filia_id=@p3) " +
                "group by w.uzyt_id, u.login order by u.login", dataOd, dataDo, uzytkownik_id, filia_id);
        }

        /// <summary>Wierzytelności na dziś; warunek: okres wg daty spłaty.</summary>
        public DataTable ZwrocWierzytelnosciRaport(DateTime dataOd, DateTime dataDo, DateTime terminPlat, int kontr_id, OpcjeSplacenia opcjaSplacenia, int[] filia, string rodzaj,
            bool aktywni_wszyscy, int nr_obslugi, string fiks, bool warunek, int sposob_plat)
        {
            // Fills the defaults: today as the reference day, no head-office filter, no
            // aggregation, the claim's own branch and no days-overdue limit.
            return ZwrocWierzytelnosciRaport(dataOd, dataDo, terminPlat, kontr_id, opcjaSplacenia, filia, rodzaj, aktywni_wszyscy, nr_obslugi, fiks, warunek, sposob_plat,
                DateTime.Today, null, RodzajAgregacji.Brak, false, 0, 0);
        }

        /// <summary>Stan na dzień (spłaty do dnia); wgDatySplaty: okres wg ostatniej spłaty; dni po terminie od-do (0, 0: wszystkie).</summary>
        public DataTable ZwrocWierzytelnosciRaport(DateTime dataOd, DateTime dataDo, DateTime terminPlat, int kontr_id, OpcjeSplacenia opcjaSplacenia, int[] filia, string rodzaj,
            bool aktywni_wszyscy, int nr_obslugi, string fiks, bool wgDatySplaty, int sposob_plat, DateTime dzien, int? kontrCentralaId, RodzajAgregacji agregacja,
            bool wszystkiefilieKontrahenta, int dniOd, int dniDo)
        {
            // Payments count only up to @p12, the reference day. The period is matched against the
            // last payment date when wgDatySplaty is set, and against the claim date otherwise.
            // @p4 of 1 keeps fully paid claims and any other non-zero value keeps unpaid ones.
            // When the aggregation value is 0, each claim is a row with its number; otherwise a
            // client's claims are summed. The overdue-days range applies when either bound is
            // non-zero, such as 30 to 60.
            return _polaczenie.ZwrocTabele("select k.kontr_id, k.skrot, k.fiks, case when @p14=0 then max(w.nr_dokumentu) end nr_dokumentu, min(w.termin_platnosci) termin_platnosci, " +
                "sum(w.kwota) kwota, sum(s.z) zaplacono, sum(w.kwota - s.z) pozostalo, max(@p12::date - w.termin_platnosci) dni_po_terminie from wierzytelnosc w " +
                "join kontrahent k on k.kontr_id=w.kontr_id cross join lateral (select coalesce(sum(kwota), 0) z, max(data) d from splata where wierz_id=w.wierz_id and data<=@p12::date) s " +
                "where case when @p10 then s.d else w.data end between @p0::date and @p1::date and w.data<=@p12::date and w.termin_platnosci<=@p2::date " +
                "and (@p3=0 or w.kontr_id=@p3) and (@p4=0 or (@p4=1)=(s.z>=w.kwota)) and (coalesce(cardinality(@p5::int[]), 0)=0 " +
                "or case when @p15 then k.filia_id else w.filia_id end=any(@p5)) and (coalesce(@p6, '')='' or k.rodzaj=@p6) and (@p7 or k.aktywny='T') " +
                "and (@p8=0 or k.obsluga_id=@p8) and (coalesce(@p9, '')='' or k.fiks=@p9) and (@p11=0 or w.sposob_plat_id=@p11) " +
                "and (@p13::int is null or k.kontr_centrala=@p13) and (@p16=0 and @p17=0 or @p12::date - w.termin_platnosci between @p16 and @p17) " +
                "group by k.kontr_id, case when @p14=0 then w.wierz_id end order by k.skrot, 5", dataOd, dataDo, terminPlat, kontr_id, (int)opcjaSplacenia, filia, rodzaj,
                aktywni_wszyscy, nr_obslugi, fiks, wgDatySplaty, sposob_plat, dzien, kontrCentralaId, (int)agregacja, wszystkiefilieKontrahenta, dniOd, dniDo);
        }

        /// <summary>Zestawienie nierozliczonych wierzytelności na kontrahenta (z przeterminowanymi i nadpłatą).</summary>
        public DataTable ZwrocWierzytelnosciZestawienieRaport(int kontr_id, int[] filia, bool aktywni_wszyscy, int nr_obslugi)
        {
            // Lists only claims not yet paid in full. The overdue part is what fell due before
            // today, and nadplata is taken from the client.
            return _polaczenie.ZwrocTabele("select k.kontr_id, k.skrot, k.fiks, sum(w.kwota - w.zaplacono) pozostalo, sum(case when w.termin_platnosci<current_date " +
                "then w.kwota - w.zaplacono else 0 end) przeterminowane, k.nadplata from wierzytelnosc w join kontrahent k on k.kontr_id=w.kontr_id where w.zaplacono<w.kwota " +
                "and (@p0=0 or k.kontr_id=@p0) and (coalesce(cardinality(@p1::int[]), 0)=0 or w.filia_id=any(@p1)) and (@p2 or k.aktywny='T') " +
                "and (@p3=0 or k.obsluga_id=@p3) group by k.kontr_id order by k.skrot", kontr_id, filia, aktywni_wszyscy, nr_obslugi);
        }

        /// <summary>Spłaty wierzytelności w okresie (sposób płatności spłaty, inaczej wierzytelności).</summary>
        public DataTable ZwrocDokumentyPlatnosci(DateTime dataOd, DateTime dataDo, int kontr_id, int[] filia, int sposobPlatnosci)
        {
            // Uses the payment's own payment method, falling back to the claim's method.
            return _polaczenie.ZwrocTabele("select s.splata_id, s.data, s.kwota, s.kwota_pln, w.nr_dokumentu, k.kontr_id, k.skrot, sp.nazwa sposob_platnosci from splata s " +
                "join wierzytelnosc w on w.wierz_id=s.wierz_id join kontrahent k on k.kontr_id=w.kontr_id left join sposob_platnosci sp on sp.sposob_plat_id=" +
                "coalesce(s.sposob_plat_id, w.sposob_plat_id) where s.data between @p0::date and @p1::date and (@p2=0 or k.kontr_id=@p2) and (coalesce(cardinality(@p3::int[]), 0)=0 " +
                "or w.filia_id=any(@p3)) and (@p4=0 or sp.sposob_plat_id=@p4) order by s.data, s.splata_id", dataOd, dataDo, kontr_id, filia, sposobPlatnosci);
        }

        /// <summary>Stany artykułów bez wydania WZ z ich magazynu w okresie.</summary>
        public DataTable RaportNierotujaceArtykuly(DateTime dataOd, DateTime dataDo, string prefiks, bool tylko_niezerowe, int[] filia, int nrMag)
        {
            // An article counts as non-rotating in a warehouse when no WZ from that warehouse in
            // the period contains it. Value uses the average purchase price, falling back to the
            // article's purchase price.
            return _polaczenie.ZwrocTabele("select a.art_id, a.prefiks, a.indeks, a.nazwa, s.nr_mag, s.stan, round(s.stan * coalesce(s.cena_zak_srednia, a.cena_zakupu), 2) wartosc " +
                "from stan_magazynowy s join artykul a on a.art_id=s.art_id join magazyn g on g.nr_mag=s.nr_mag where (@p5=0 or s.nr_mag=@p5) " +
                "and (coalesce(cardinality(@p4::int[]), 0)=0 or g.filia_id=any(@p4)) and (coalesce(@p2, '')='' or a.prefiks=@p2) and (not @p3 or s.stan<>0) " +
                "and not exists (select from dokmag_pozycja p join dokument_magazynowy m on m.dokmag_id=p.dokmag_id where p.art_id=s.art_id and m.nr_mag=s.nr_mag " +
                "and m.rodzaj='WZ' and m.data between @p0::date and @p1::date) order by a.prefiks, a.indeks, s.nr_mag", dataOd, dataDo, prefiks, tylko_niezerowe, filia, nrMag);
        }

        /// <summary>Podsumowanie magazynu na prefiks: liczba artykułów, stan, wartość po średniej cenie zakupu.</summary>
        public DataTable RaportMagazynPodsumowanie(string prefiks, int nrMag, bool niezerowe)
        {
            return _polaczenie.ZwrocTabele("select a.prefiks, count(distinct a.art_id) liczba_artykulow, sum(s.stan) stan, round(sum(s.stan * coalesce(s.cena_zak_srednia, a.cena_zakupu)), 2) wartosc " +
                "from stan_magazynowy s join artykul a on a.art_id=s.art_id where (@p1=0 or s.nr_mag=@p1) and (coalesce(@p0, '')='' or a.prefiks=@p0) " +
                "and (not @p2 or s.stan<>0) group by a.prefiks order by a.prefiks", prefiks, nrMag, niezerowe);
        }

        /// <summary>Artykuły na strefach i regałach (nazwa lokalizacji "strefa-regał-półka").</summary>
        public DataTable RaportStrefyRegalyMagazyn(string prefiks, bool tylkoAktywne, bool tylkoNiezerowe, string[] listaStref)
        {
            // Location names are split at '-': the first part is the zone and the second part is
            // the rack. A null or empty zone list means all zones.
            return _polaczenie.ZwrocTabele("select l.nr_mag, split_part(l.nazwa, '-', 1) strefa, split_part(l.nazwa, '-', 2) regal, count(distinct al.art_id) liczba_artykulow, " +
                "sum(al.stan) stan from artykul_lokalizacja al join lokalizacja l on l.lok_id=al.lok_id join artykul a on a.art_id=al.art_id " +
                "where (coalesce(@p0, '')='' or a.prefiks=@p0) and (not @p1 or a.aktywny='T') and (not @p2 or al.stan<>0) and (coalesce(cardinality(@p3::text[]), 0)=0 " +
                "or split_part(l.nazwa, '-', 1)=any(@p3)) group by 1, 2, 3 order by 1, 2, 3", prefiks, tylkoAktywne, tylkoNiezerowe, listaStref);
        }

        /// <summary>Artykuły na lokalizacjach magazynu o nazwie od lokalizacja_nazwa; flaga dokłada artykuły ze stanem bez lokalizacji.</summary>
        public DataTable RaportTowarNaLokalizacje(int idMag, string lokalizacja_nazwa, bool pokazujTylkoNiezerowe, bool nonLocationReleasedArticlesFlag)
        {
            // Locations are joined only within the given warehouse, so an article without one
            // there gets null location fields. Such articles pass only when the last flag is set.
            // A null name prefix matches every location. The non-zero test uses location stock
            // when it exists and warehouse stock otherwise.
            return _polaczenie.ZwrocTabele("select l.nazwa lokalizacja, a.art_id, a.prefiks, a.indeks, a.nazwa, al.stan stan_lokalizacji, s.stan from stan_magazynowy s " +
                "join artykul a on a.art_id=s.art_id left join (artykul_lokalizacja al join lokalizacja l on l.lok_id=al.lok_id and l.nr_mag=@p0) on al.art_id=s.art_id " +
                "where s.nr_mag=@p0 and (l.nazwa like coalesce(@p1, '') || '%' or @p3 and l.lok_id is null) and (not @p2 or coalesce(al.stan, s.stan)<>0) " +
                "order by 1, a.prefiks, a.indeks", idMag, lokalizacja_nazwa, pokazujTylkoNiezerowe, nonLocationReleasedArticlesFlag);
        }

        /// <summary>Stany: prefiks.indeks|nazwa|nr_mag|stan|stan_rezerwacji|cena_zak_srednia|wartosc.</summary>
        public string[] GenerateStockReport(DepotStockReportQuery query)
        {
            // The order is by article text first and then by warehouse; 0 and an empty prefix mean
            // no filter.
            return _polaczenie.ZwrocWiersze("select a.prefiks || '.' || a.indeks, a.nazwa, s.nr_mag, s.stan::text, s.stan_rezerwacji::text, s.cena_zak_srednia::text, round(s.stan * " +
                "coalesce(s.cena_zak_srednia, a.cena_zakupu), 2)::text from stan_magazynowy s join artykul a on a.art_id=s.art_id where (@p0=0 or s.nr_mag=@p0) and (coalesce(@p1, '')='' or a.prefiks=@p1) " +
                "and (not @p2 or s.stan<>0) order by 1, 3", query.DepotId, query.Prefix, query.OnlyNonZero);
        }

        /// <summary>Wszystkie zamienniki artykułów (typ 1: priorytetowy).</summary>
        public DataTable ZwrocZastepniki()
        {
            return _polaczenie.ZwrocTabele("select z.art_id, a.prefiks || '.' || a.indeks indeks, a.nazwa, z.zam_id, b.prefiks || '.' || b.indeks indeks_zam, b.nazwa nazwa_zam, z.typ " +
                "from zamiennik z join artykul a on a.art_id=z.art_id join artykul b on b.art_id=z.zam_id order by 2, 5");
        }

        /// <summary>Pozycje dokumentów remanentu (+R nadwyżki, -R braki ze znakiem minus; filtr - dokmag_id, 0 wszystkie): art_id|prefiks.indeks|nazwa|nr_mag|ilosc|wartosc|stan.</summary>
        public string[] RaportRemanent(int filtr, string prefiks)
        {
            // -R lines count negative: +R 5 and -R 2 of the same article in one warehouse give 3.
            // stan is the current warehouse stock, 0 when there is no stock row.
            return _polaczenie.ZwrocWiersze("select a.art_id, a.prefiks || '.' || a.indeks, a.nazwa, d.nr_mag, sum(r.ilosc * z)::text, round(sum(r.ilosc * z * r.cena), 2)::text, coalesce(max(s.stan), 0)::text " +
                "from dokmag_pozycja r join (select *, case rodzaj when '-R' then -1 else 1 end z from dokument_magazynowy where rodzaj in ('+R', '-R')) d on d.dokmag_id=r.dokmag_id join artykul a on a.art_id=r.art_id " +
                "left join stan_magazynowy s on s.art_id=r.art_id and s.nr_mag=d.nr_mag where (@p0=0 or r.dokmag_id=@p0) and (coalesce(@p1, '')='' or a.prefiks=@p1) group by a.art_id, d.nr_mag order by 2, 4", filtr, prefiks);
        }

        /// <summary>Błędne kody kreskowe zeskanowane na remanencie (remanent_bledny_kod): kod|prefiks.indeks|nazwa|powod.</summary>
        public string[] ZwrocRemanentBledneKodyKreskowe()
        {
            // The left join keeps scanned codes that match no article, showing null for index and
            // name.
            return _polaczenie.ZwrocWiersze("select b.kod, a.prefiks || '.' || a.indeks, a.nazwa, b.powod from remanent_bledny_kod b left join artykul a on a.art_id=b.art_id order by b.czas, b.id");
        }
        #endregion
    }
}

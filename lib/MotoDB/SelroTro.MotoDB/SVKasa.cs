/*
 * Reads and changes cash data through one connection handler using PostgreSQL SQL: main cash
 * reports, internal registers and their reports, KP/KW cash documents with positions, print queue
 * entries and export tables. Most writes are single statements with data-modifying CTEs, so a
 * state check (report open 'O', document or position not deleted) and the change happen together;
 * when no row passes the check the method returns false or an empty table. Every change to a
 * position with doksp_id produces rows z(doksp_id, kwota) for the shared Splac fragment, which
 * adds them to the sale document's wierzytelnosc.zaplacono; removals produce negative amounts, so
 * payments are taken back. Internal reports hang under a main report through rap_gl_id, and
 * documents point at both rap_id and rapwew_id.
 */
using System;
using System.Data;
using System.Linq;
using SelroTro.MotoDB.Kasa.Models;
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.MotoDB.Uzytkownik;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Kasa: raporty kasowe (główne i wewnętrzne), kasy wewnętrzne, dokumenty kasowe KP/KW i ich pozycje.
    /// </summary>
    public class SVKasa
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        #region Raporty kasowe, kasy wewnętrzne, dokumenty kasowe

        /// <summary>
        /// Ze zmian z(doksp_id, kwota) poprawia zapłacono wierzytelności dokumentów sprzedaży, które spłacają pozycje.
        /// </summary>
        private const string Splac = ", s as (update wierzytelnosc w set zaplacono = w.zaplacono + z.kwota from (select doksp_id, sum(kwota) kwota from z group by 1) z " +
            "join dokument x on x.dok_id = z.doksp_id where w.kontr_id = x.kontr_id and w.nr_dokumentu = x.nr_dokumentu) ";

        /// <summary>
        /// Raporty o stanie stan (O/Z, inny - wszystkie) kasy nr_kasy (0 - wszystkie).
        /// </summary>
        public DataTable ZwrocRaportyKasowe(char stan, int nr_kasy)
        {
            // The char is turned into a string with '\0' trimmed, so default(char) becomes an
            // empty string; like any value other than 'O' or 'Z', it matches every state. nr_kasy
            // 0 matches every register. Newest reports come first.
            return _polaczenie.ZwrocTabele("select * from raport_kasowy where (@p0 not in ('O', 'Z') or stan = @p0) and (@p1 = 0 or nr_kasy = @p1) order by rap_id desc",
                stan.ToString().Trim('\0'), nr_kasy);
        }

        /// <summary>
        /// Otwarty raport kasy w filii; bez niego, gdy otworz_nowy, nowy raport użytkownika.
        /// </summary>
        public DataTable ZwrocOtwartyLubNowyRaport(int nr_kasy, int filia_id, int uzyt_id, bool otworz_nowy)
        {
            // The insert in n runs only when @p3 is true and o found nothing. With an open report,
            // its rows come back and nothing is created. With no open report and otworz_nowy
            // false, the table is empty. If several reports are open, all of them are returned.
            return _polaczenie.ZwrocTabele("with o as (select * from raport_kasowy where nr_kasy = @p0 and filia_id = @p1 and stan = 'O'), " +
                "n as (insert into raport_kasowy (nr_kasy, filia_id, uzyt_id) select @p0, @p1, @p2 where @p3 and not exists (select 1 from o) returning *) " +
                "select * from o union all select * from n", nr_kasy, filia_id, uzyt_id, otworz_nowy);
        }

        public DataTable ZwrocOtwartyRaportKasowyUzytkownika(int uzyt_id)
        {
            // Oldest open report first; an empty table when the user has none open.
            return _polaczenie.ZwrocTabele("select * from raport_kasowy where uzyt_id = @p0 and stan = 'O' order by rap_id", uzyt_id);
        }

        public bool ZamknijRaportKasowy(int Rap_id, int uzyt_id)
        {
            // The stan = 'O' condition makes closing one-shot: a second call, or an unknown id,
            // changes 0 rows and returns false. The closing time comes from the database clock.
            return _polaczenie.WykonajPolecenie("update raport_kasowy set stan = 'Z', data_zam = now(), uzyt_zam_id = @p1 where rap_id = @p0 and stan = 'O'", Rap_id, uzyt_id) > 0;
        }

        public DataTable ZwrocRaportKasowyWew(int kasa_id, int raporgGl_id, bool tylko_otwarte)
        {
            // With tylko_otwarte false, reports in every state are returned.
            return _polaczenie.ZwrocTabele("select * from raport_kasowy_wew where kasawew_id = @p0 and rap_gl_id = @p1 and (not @p2 or stan = 'O') order by rapwew_id",
                kasa_id, raporgGl_id, tylko_otwarte);
        }

        /// <summary>
        /// Zamyka raport rapWew_id (i inne otwarte kasy) i otwiera nowy raport wewnętrzny kasy w raporcie rapGl_id.
        /// </summary>
        public DataTable OtworzNowyRaportKasowy(int rapWew_id, int uzyt_id, int kasawew_id, int rapGl_id)
        {
            // PostgreSQL runs the update in z even though nothing reads it. It closes the given
            // report and every other open report of the same register. The insert takes kasawew_id
            // from kasa_wew, so an unknown register gives an empty table, but the close has still
            // run.
            return _polaczenie.ZwrocTabele("with z as (update raport_kasowy_wew set stan = 'Z', data_zam = now() where stan = 'O' and (rapwew_id = @p0 or kasawew_id = @p2)) " +
                "insert into raport_kasowy_wew (kasawew_id, rap_gl_id, uzyt_id) select kasawew_id, @p3, @p1 from kasa_wew where kasawew_id = @p2 returning *",
                rapWew_id, uzyt_id, kasawew_id, rapGl_id);
        }

        /// <summary>
        /// Otwarty raport kasy wewnętrznej, a bez niego nowy w otwartym raporcie jej kasy głównej.
        /// </summary>
        public DataTable ZwrocOtwartyRaportKasowyWew(int kasa_id)
        {
            // rap_gl_id comes from the open main report whose nr_kasy equals the register's
            // kasa_gl_id in the same filia. If none is open, the new report gets a null rap_gl_id.
            // If more than one is open, the scalar subquery raises an error. No uzyt_id is set
            // here.
            return _polaczenie.ZwrocTabele("with o as (select * from raport_kasowy_wew where kasawew_id = @p0 and stan = 'O'), " +
                "n as (insert into raport_kasowy_wew (kasawew_id, rap_gl_id) select kasawew_id, (select rap_id from raport_kasowy r where r.nr_kasy = k.kasa_gl_id " +
                "and r.filia_id = k.filia_id and r.stan = 'O') from kasa_wew k where kasawew_id = @p0 and not exists (select 1 from o) returning *) " +
                "select * from o union all select * from n", kasa_id);
        }

        public DataTable ZwrocKaseDlaPC(String pc_id)
        {
            // Register assigned to the given computer id; an empty table when there is none.
            return _polaczenie.ZwrocTabele("select * from kasa_wew where pc_id = @p0", pc_id);
        }

        public DataTable ZwrocDostepneKasyWew()
        {
            return _polaczenie.ZwrocTabele("select * from kasa_wew order by nazwa");
        }

        public DataTable ZwrocDostepneKasyWewFilii(int filia_id)
        {
            return _polaczenie.ZwrocTabele("select * from kasa_wew where filia_id = @p0 order by nazwa", filia_id);
        }

        /// <summary>
        /// Nowa kasa wewnętrzna o nazwie wolnej w filii (kasa w K+ jest poza systemem).
        /// </summary>
        public bool DodajKaseWewnetrzna(string nazwa, string pc_id, int filia_id, int kasa_gl_id)
        {
            // On a unique-constraint conflict nothing is inserted, and the method returns false
            // instead of throwing.
            return _polaczenie.WykonajPolecenie("insert into kasa_wew (nazwa, pc_id, filia_id, kasa_gl_id) values (@p0, @p1, @p2, @p3) on conflict do nothing",
                nazwa, pc_id, filia_id, kasa_gl_id) > 0;
        }

        public bool EdytujKaseWewnetrzna(int kasa_id, string nazwa, string PC_ID)
        {
            // The not-exists check refuses a name used by another register of the same filia.
            // Keeping the register's own name passes because its own id is excluded. An unknown id
            // or a name clash returns false.
            return _polaczenie.WykonajPolecenie("update kasa_wew k set nazwa = @p1, pc_id = @p2 where kasawew_id = @p0 and not exists " +
                "(select 1 from kasa_wew o where o.filia_id = k.filia_id and o.nazwa = @p1 and o.kasawew_id <> @p0)", kasa_id, nazwa, PC_ID) > 0;
        }

        /// <summary>
        /// Usuwa kasę wewnętrzną bez raportów.
        /// </summary>
        public bool UsunKaseWewnetrzna(int kasa_id)
        {
            // A register referenced by any internal report, open or closed, is kept, and the
            // method returns false.
            return _polaczenie.WykonajPolecenie("delete from kasa_wew where kasawew_id = @p0 and not exists (select 1 from raport_kasowy_wew where kasawew_id = @p0)", kasa_id) > 0;
        }

        /// <summary>
        /// Nowy dokument kasowy w otwartym raporcie rap_id; numer z numeracji 'K' + rodzaj filii.
        /// </summary>
        public bool ZapiszDokumentKasowy(int rap_id, DateTime dataWystawienia, int kontr_id, int uzyt_id, char rodzaj, int filia_id, bool przygotowanie, int dokid_old,
            int rapwew_id, char status, string uwagi, ref int dok_id, ref string dok_nr)
        {
            // Selecting from raport_kasowy makes the insert happen only when rap_id exists and is
            // open. A zero kontr_id, dokid_old or rapwew_id is stored as NULL. The number comes
            // from nastepny_numer for series 'K' plus rodzaj in the filia, e.g. rodzaj 'P' uses
            // series 'KP'.
            DataTable t = _polaczenie.ZwrocTabele("insert into dokument_kasowy (rap_id, data, kontr_id, uzyt_id, rodzaj, filia_id, przygotowanie, dokid_old, rapwew_id, status, uwagi, dok_nr) " +
                "select @p0, @p1, nullif(@p2, 0), @p3, @p4, @p5, case when @p6 then 'T' else 'N' end, nullif(@p7, 0), nullif(@p8, 0), @p9, @p10, nastepny_numer('K' || @p4, @p5) " +
                "from raport_kasowy where rap_id = @p0 and stan = 'O' returning dok_id, dok_nr",
                rap_id, dataWystawienia, kontr_id, uzyt_id, rodzaj.ToString(), filia_id, przygotowanie, dokid_old, rapwew_id, status.ToString(), uwagi);
            // No returned row means the report is missing or closed; dok_id and dok_nr keep the
            // caller's values.
            if (t.Rows.Count == 0)
                return false;
            dok_id = (int)t.Rows[0][0];
            dok_nr = (string)t.Rows[0][1];
            return true;
        }

        public void AktualizujKontrahenta(int Dok_id, int Kontr_id, int uzyt_id)
        {
            // There is no check on usuniety, and the affected row count is ignored.
            _polaczenie.WykonajPolecenie("update dokument_kasowy set kontr_id = @p1, zmienil = @p2 where dok_id = @p0", Dok_id, Kontr_id, uzyt_id);
        }

        public bool AktualizujUwagiDokKasowy(int dok_id, string uwagi, int uzyt_id)
        {
            // False when no document has this dok_id.
            return _polaczenie.WykonajPolecenie("update dokument_kasowy set uwagi = @p1, zmienil = @p2 where dok_id = @p0", dok_id, uwagi, uzyt_id) > 0;
        }

        /// <summary>
        /// Oznacza dokument jako usunięty (uwagi - powód) i oddaje spłaty jego pozycji.
        /// </summary>
        public bool UsunDokumentKasowy(int dok_id, int uzyt_id, string uwagi)
        {
            // Only a document still marked 'N' is flipped. Its non-deleted positions then go to
            // Splac with negative amounts, e.g. a 100.00 position paying document 7 lowers that
            // debt's zaplacono by 100.00. The count from d tells whether the delete happened, so a
            // repeated call changes nothing and returns false. The positions' own usunieta flags
            // stay 'N'.
            return Convert.ToInt32(_polaczenie.ZwrocWartosc("with d as (update dokument_kasowy set usuniety = 'T', zmienil = @p1, uwagi = @p2 where dok_id = @p0 and usuniety = 'N' returning dok_id), " +
                "z as (select doksp_id, -wartosc kwota from dokument_kasowy_pozycja p join d using (dok_id) where usunieta = 'N')" + Splac + "select count(*) from d",
                dok_id, uzyt_id, uwagi)) > 0;
        }

        /// <summary>
        /// Kasuje dokument z pozycjami, oddając ich spłaty.
        /// </summary>
        public void UsunDokumentIWszystkiePozycje(int dokId)
        {
            // Positions are deleted first in p. Payments are taken back only for positions still
            // marked 'N', because marking a position deleted has already reversed its payment.
            // Then the document row itself is removed.
            _polaczenie.WykonajPolecenie("with p as (delete from dokument_kasowy_pozycja where dok_id = @p0 returning *), z as (select doksp_id, -wartosc kwota from p where usunieta = 'N')" +
                Splac + "delete from dokument_kasowy where dok_id = @p0", dokId);
        }

        /// <summary>
        /// Ostatni nieusunięty dokument raportu rap_id o rodzaju i statusie; 0 w kontr_id, uzyt_id, rap_wew_id - dowolny.
        /// </summary>
        public DataTable ZwrocOstatniDokumentKasowy(int rap_id, int kontr_id, int uzyt_id, char rodzaj_dok, int rap_wew_id, char status)
        {
            // The @p in (0, column) pattern makes 0 match anything. A document with a NULL
            // kontr_id or rapwew_id matches only when that filter is 0. At most one row is
            // returned: the highest dok_id.
            return _polaczenie.ZwrocTabele("select * from dokument_kasowy where rap_id = @p0 and @p1 in (0, kontr_id) and @p2 in (0, uzyt_id) and rodzaj = @p3 " +
                "and @p4 in (0, rapwew_id) and status = @p5 and usuniety = 'N' order by dok_id desc limit 1",
                rap_id, kontr_id, uzyt_id, rodzaj_dok.ToString(), rap_wew_id, status.ToString());
        }

        /// <summary>
        /// Nowa pozycja nieusuniętego dokumentu z kolejnym numerem; dokspid (dokument sprzedaży) - spłaca jego wierzytelność.
        /// </summary>
        public bool ZapiszPozycjeDokumenuKasowego(int dok_id, int dokspid, string Opis, decimal Wartosc, int uzyt_id, out int poz_id, out int poz_nr)
        {
            // The position is inserted only for an existing document not marked deleted. poz_nr is
            // the maximum over all its positions plus 1, deleted ones included: with 1, 2 and a
            // deleted 3, the next is 4, and an empty document starts at 1. dokspid 0 becomes NULL,
            // which joins no dokument in Splac, so no payment changes. Otherwise the positive
            // wartosc is added to zaplacono.
            DataTable t = _polaczenie.ZwrocTabele("with z as (insert into dokument_kasowy_pozycja (dok_id, poz_nr, opis, wartosc, doksp_id, uzyt_id) " +
                "select dok_id, (select coalesce(max(poz_nr), 0) + 1 from dokument_kasowy_pozycja where dok_id = @p0), @p2, @p3, nullif(@p1, 0), @p4 " +
                "from dokument_kasowy where dok_id = @p0 and usuniety = 'N' returning poz_id, poz_nr, doksp_id, wartosc kwota)" + Splac + "select poz_id, poz_nr from z",
                dok_id, dokspid, Opis, Wartosc, uzyt_id);
            // The out values are set before the check, so the failure path also assigns them.
            poz_id = poz_nr = -1;
            // No row: the document is missing or marked deleted.
            if (t.Rows.Count == 0)
                return false;
            poz_id = (int)t.Rows[0][0];
            poz_nr = (int)t.Rows[0][1];
            return true;
        }

        public DataTable ZwrocPozycjeDokumentu(int dok_id)
        {
            // Deleted positions are included; callers tell them apart by usunieta.
            return _polaczenie.ZwrocTabele("select * from dokument_kasowy_pozycja where dok_id = @p0 order by poz_nr", dok_id);
        }

        /// <summary>
        /// Zmienia pozycję (nieusuniętą), przenosząc spłatę ze starej na nową wartość i dokument.
        /// </summary>
        public bool EdytujPozycjeDokumentuKasowego(int did, int pid, string opis, decimal wartosc, int uzyt_id, int doksp_id)
        {
            // o keeps the old doksp_id and wartosc, because the CTEs see the table as it was
            // before the update. z pairs the negated old amount with the new one. Example: 100 on
            // document 7 changed to 80 on document 7 gives -20 there; changed to 80 on document 9
            // gives -100 on 7 and +80 on 9. Deleted positions, or a did that does not match, give
            // false.
            return Convert.ToInt32(_polaczenie.ZwrocWartosc("with o as (select doksp_id, wartosc from dokument_kasowy_pozycja where poz_id = @p1 and dok_id = @p0 and usunieta = 'N'), " +
                "u as (update dokument_kasowy_pozycja set opis = @p2, wartosc = @p3, uzyt_id = @p4, doksp_id = nullif(@p5, 0) where poz_id = @p1 and dok_id = @p0 and usunieta = 'N' " +
                "returning doksp_id, wartosc), z as (select doksp_id, -wartosc kwota from o union all select * from u)" + Splac + "select count(*) from u",
                did, pid, opis, wartosc, uzyt_id, doksp_id)) > 0;
        }

        /// <summary>
        /// Usuwa (usun) albo przywraca pozycję, oddając albo ponownie zaliczając jej spłatę.
        /// </summary>
        public bool UsunPozycjeDokumentuKasowego(int pid, int did, int uzyt_id, bool usun)
        {
            // The row must currently hold the opposite flag. usun true moves 'N' to 'T' with
            // -wartosc; false moves 'T' to 'N' with +wartosc. Repeating the same call therefore
            // matches nothing and cannot reverse a payment twice.
            return Convert.ToInt32(_polaczenie.ZwrocWartosc("with z as (update dokument_kasowy_pozycja set usunieta = case when @p3 then 'T' else 'N' end, uzyt_id = @p2 " +
                "where poz_id = @p0 and dok_id = @p1 and usunieta = case when @p3 then 'N' else 'T' end returning doksp_id, case when @p3 then -wartosc else wartosc end kwota)" +
                Splac + "select count(*) from z", pid, did, uzyt_id, usun)) > 0;
        }

        #endregion

        #region Przegląd, przesunięcia, wydruki i raportowanie

        /// <summary>
        /// Dokumenty kasowe z raportu, kasy wewnętrznej i raportu wewnętrznego (0 - bez filtra: @p0, @p1, @p2).
        /// </summary>
        private const string Dokumenty = " from dokument_kasowy d left join raport_kasowy_wew w on w.rapwew_id = d.rapwew_id" +
            " left join kasa_wew kw on kw.kasawew_id = w.kasawew_id left join uzytkownik u on u.uzyt_id = d.uzyt_id" +
            " where (@p0 = 0 or d.rap_id = @p0) and (@p1 = 0 or w.kasawew_id = @p1) and (@p2 = 0 or d.rapwew_id = @p2)";

        /// <summary>
        /// Przeglądarka dokumentów kasowych z wartością (suma pozycji nieusuniętych); puste listy wystawiających i kas nie filtrują.
        /// </summary>
        public DataTable ZwrocDokumentyKasowe(int rap_id, int kasawew_id, int rapwew_id, int[] wystawil_ids, int[] kasa_ids)
        {
            // Dokumenty contains " where" once, so Replace puts the kontrahent join just before
            // it. Null arrays become empty ones, so cardinality 0 switches that filter off. A
            // non-empty kasa list drops documents without an internal report, whose kasawew_id is
            // NULL. Deleted documents are listed, but wartosc sums only non-deleted positions and
            // is 0 when there are none.
            DataTable t = _polaczenie.ZwrocTabele("select d.dok_id, d.dok_nr, d.rodzaj, d.status, d.data, d.rap_id, d.rapwew_id, w.kasawew_id, kw.nazwa kasa," +
                " d.kontr_id, k.nazwa kontrahent, d.uzyt_id, u.login wystawil, d.uwagi, d.usuniety, (select coalesce(sum(p.wartosc), 0)" +
                " from dokument_kasowy_pozycja p where p.dok_id = d.dok_id and p.usunieta = 'N') wartosc" +
                Dokumenty.Replace(" where", " left join kontrahent k on k.kontr_id = d.kontr_id where") +
                " and (cardinality(@p3) = 0 or d.uzyt_id = any(@p3)) and (cardinality(@p4) = 0 or w.kasawew_id = any(@p4)) order by d.dok_id",
                rap_id, kasawew_id, rapwew_id, wystawil_ids ?? new int[0], kasa_ids ?? new int[0]);
            // Tables from this class carry fixed names for callers.
            t.TableName = "DokumentyKasowe";
            return t;
        }

        /// <summary>
        /// Użytkownicy, którzy wystawili dokumenty kasowe z przeglądanego zakresu.
        /// </summary>
        public UserDBO[] GetUsersForGivenCashDocument(int reportId, int internalCashRegisterId, int internalReportId)
        {
            // Uses the same three zero-means-any filters as the browser. When imie or nazwisko is
            // NULL, the concatenation is NULL and login is used. Rows are sorted by user id.
            return _polaczenie.ZwrocTabele("select distinct u.uzyt_id, coalesce(u.imie || ' ' || u.nazwisko, u.login)" + Dokumenty + " and u.uzyt_id is not null order by 1",
                reportId, internalCashRegisterId, internalReportId).Rows.Cast<DataRow>()
                .Select(r => new UserDBO { Id = (int)r[0], Name = (string)r[1] }).ToArray();
        }

        /// <summary>
        /// Kasy wewnętrzne dokumentów kasowych z przeglądanego zakresu.
        /// </summary>
        public CashRegisterDBO[] GetCashRegistersForGivenCashDocument(int reportId, int internalCashRegisterId, int internalReportId)
        {
            // Documents without an internal report give NULL here and are left out.
            return _polaczenie.ZwrocTabele("select distinct kw.kasawew_id, kw.nazwa" + Dokumenty + " and kw.kasawew_id is not null order by 1",
                reportId, internalCashRegisterId, internalReportId).Rows.Cast<DataRow>()
                .Select(r => new CashRegisterDBO { Id = (int)r[0], Name = (string)r[1] }).ToArray();
        }

        /// <summary>
        /// Przesunięcie środków między raportami wewnętrznymi w jednej transakcji: KW z pozycją w raporcie źródłowym
        /// i KP z pozycją w docelowym (KP.dokid_old = id KW). Zwraca {błąd, id KW}; błąd, gdy któryś raport nie jest otwarty.
        /// </summary>
        public string[] StworzDokumentPrzesunieciaKasowego(int rap_id, int uzyt_id, int filia_id, int rapwew_id_zr, int rapwew_id_doc, string opis, decimal wartosc, string pc)
        {
            // Any exception, including one from the transaction call, comes back as {message, ""}.
            try
            {
                return _polaczenie.WykonajWTransakcji(t =>
                {
                    // Counts open rows among the two ids. Equal ids can give at most 1, so using
                    // the same report as source and target is refused, as is a closed or missing
                    // report. Example: 5 and 5 gives 1, which returns the error.
                    if (Convert.ToInt32(t.ZwrocWartosc("select count(*) from raport_kasowy_wew where rapwew_id in (@p0, @p1) and stan = 'O'", rapwew_id_zr, rapwew_id_doc)) != 2)
                        return new[] { "Raporty wewnętrzne muszą być różne i otwarte", "" };
                    // kw is 0 during the first pass, so the KW document gets dokid_old NULL;
                    // afterwards kw holds the KW id.
                    int kw = 0;
                    // The source KW must come first so that its id exists when the target KP is
                    // written.
                    foreach (var (rodzaj, rapwew) in new[] { ("W", rapwew_id_zr), ("P", rapwew_id_doc) })
                    {
                        // One statement inserts a document with status 'Z', numbered in series 'K'
                        // plus rodzaj, and its position 1 with the same opis and positive wartosc,
                        // then returns dok_id. No doksp_id is set, so no debt is paid.
                        int id = (int)t.ZwrocWartosc("with d as (insert into dokument_kasowy (dok_nr, rap_id, rapwew_id, rodzaj, status, uzyt_id, filia_id, uwagi, dokid_old)" +
                            " values (nastepny_numer('K' || @p3, @p2), @p0, @p4, @p3, 'Z', @p1, @p2, @p5, nullif(@p7, 0)) returning dok_id)" +
                            " insert into dokument_kasowy_pozycja (dok_id, poz_nr, opis, wartosc, uzyt_id) select dok_id, 1, @p5, @p6, @p1 from d returning dok_id",
                            rap_id, uzyt_id, filia_id, rodzaj, rapwew, opis, wartosc, kw);
                        // Only the first id, the KW, is kept.
                        kw = kw == 0 ? id : kw;
                    }
                    // An empty first element means success.
                    return new[] { "", kw.ToString() };
                });
            }
            catch (Exception ex)
            {
                return new[] { ex.Message, "" };
            }
        }

        /// <summary>
        /// Zapisuje protokół przekazania środków między raportami (przy zmianie kontrahenta).
        /// </summary>
        public void ZapiszProtokolRaportowy(int rap_zrodlo_id, int rap_docelowo_id, int uzyt_id, decimal wartosc, int filia_id, string pc)
        {
            _polaczenie.WykonajPolecenie("insert into protokol_raportowy (rap_zrodlo_id, rap_docelowo_id, uzyt_id, wartosc, filia_id, pc) values (@p0, @p1, @p2, @p3, @p4, @p5)",
                rap_zrodlo_id, rap_docelowo_id, uzyt_id, wartosc, filia_id, pc);
        }

        /// <summary>
        /// Zlecenie wydruku raportu kasowego (rodzaj 'RK') w kolejce wydruku; false, gdy raportu nie ma.
        /// </summary>
        public bool DrukujRaportKasowy(int rap_id, int uzyt_id, int filia_id, string stacja)
        {
            // Selecting from raport_kasowy queues the job only for an existing report; one
            // inserted row means true.
            return _polaczenie.WykonajPolecenie("insert into kolejka_wydruku (dok_id, rodzaj, uzyt_id, filia_id, stacja) select rap_id, 'RK', @p1, @p2, @p3" +
                " from raport_kasowy where rap_id = @p0", rap_id, uzyt_id, filia_id, stacja) == 1;
        }

        /// <summary>
        /// Zlecenie wydruku (albo PDF) dokumentu kasowego jako 'KP'/'KW'; false, gdy nie ma nieusuniętego dokumentu tego rodzaju.
        /// </summary>
        public bool WydrukujDokumentKasowy(int dok_id, char rodzaj, int uzyt_id, string stacja, int filia_id, bool pdf)
        {
            // The queued type is 'K' plus rodzaj, e.g. 'P' gives 'KP'. The given rodzaj must equal
            // the document's own, and the pdf flag is stored as 'T' or 'N'.
            return _polaczenie.WykonajPolecenie("insert into kolejka_wydruku (dok_id, rodzaj, uzyt_id, stacja, filia_id, pdf) select dok_id, 'K' || rodzaj, @p2, @p3, @p4, @p5" +
                " from dokument_kasowy where dok_id = @p0 and rodzaj = @p1 and usuniety = 'N'", dok_id, rodzaj.ToString(), uzyt_id, stacja, filia_id, pdf ? "T" : "N") == 1;
        }

        /// <summary>
        /// Raporty kasowe otwarte w zakresie dat (raport i kasa: 0 - wszystkie) z sumami KP (przychod) i KW (rozchod).
        /// </summary>
        public DataTable ZwrocRaportyKasoweEksport(int rap_id, int kasa_id, DateTime dataOd, DateTime dataDo)
        {
            // Deleted documents and positions are filtered in the join conditions, not in where,
            // so a report with nothing left still appears with 0 sums. Both dates are cut to whole
            // days, and the range on data_otw is inclusive at both ends.
            DataTable t = _polaczenie.ZwrocTabele("select r.rap_id, r.nr_kasy, r.filia_id, r.uzyt_id, r.stan, r.data_otw, r.data_zam," +
                " coalesce(sum(p.wartosc) filter (where d.rodzaj = 'P'), 0) przychod, coalesce(sum(p.wartosc) filter (where d.rodzaj = 'W'), 0) rozchod" +
                " from raport_kasowy r left join dokument_kasowy d on d.rap_id = r.rap_id and d.usuniety = 'N'" +
                " left join dokument_kasowy_pozycja p on p.dok_id = d.dok_id and p.usunieta = 'N'" +
                " where (@p0 = 0 or r.rap_id = @p0) and (@p1 = 0 or r.nr_kasy = @p1) and r.data_otw::date between @p2 and @p3 group by r.rap_id order by r.rap_id",
                rap_id, kasa_id, dataOd.Date, dataDo.Date);
            t.TableName = "RaportyKasowe";
            return t;
        }

        /// <summary>
        /// Skasowane spłaty: usunięte pozycje (albo pozycje usuniętych dokumentów) kasowe płacące dokumenty sprzedaży, z dni data_od..data_do filii (0 - wszystkie).
        /// </summary>
        public DataTable RaportSkasowaneSplaty(DateTime data_od, DateTime data_do, int filia_id)
        {
            // Picks positions that pay a sale document and are deleted themselves or belong to a
            // deleted document. The user shown is the last one who changed the document, or its
            // issuer when zmienil is NULL. filia_id 0 means every filia.
            DataTable t = _polaczenie.ZwrocTabele("select p.poz_id, d.dok_id, d.dok_nr, d.rodzaj, d.data, d.filia_id, d.kontr_id, k.nazwa kontrahent, p.opis, p.wartosc," +
                " p.doksp_id, s.nr_dokumentu, coalesce(d.zmienil, d.uzyt_id) uzyt_id from dokument_kasowy_pozycja p join dokument_kasowy d on d.dok_id = p.dok_id" +
                " left join kontrahent k on k.kontr_id = d.kontr_id left join dokument s on s.dok_id = p.doksp_id" +
                " where p.doksp_id is not null and 'T' in (p.usunieta, d.usuniety) and d.data::date between @p0 and @p1 and (@p2 = 0 or d.filia_id = @p2) order by p.poz_id",
                data_od.Date, data_do.Date, filia_id);
            t.TableName = "SkasowaneSplaty";
            return t;
        }
        #endregion
    }
}

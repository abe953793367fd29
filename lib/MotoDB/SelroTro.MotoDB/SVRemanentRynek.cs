/*
 * Runs stock-taking: a header in remanent_migawka with one remanent_snapshot row per article
 * freezes stock, reservations and price, and counts then arrive as typed values, scans or file
 * imports. Closing turns differences into +R/-R warehouse documents, and closing those moves
 * stan_magazynowy. Statements are assembled from shared SQL fragments, so each call's argument
 * order must match the @pN numbers the fragments use; for example, FiltrArt always reads the
 * filter from @p0 and OtwarteRS the warehouse from @p1. Only snapshots with zamknieta = 'N' are
 * read or counted. Commission locations get their own snapshots, opened by OtworzLokalizacje,
 * scanned by SkanujLokalizacje and finished by ZakonczLiczenieLokalizacjiKomisowej.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using SelroTro.MotoDB.Remanent.Services;
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.Ogolne.Models.Inventory;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Remanent (wersja Rynek): migawka stanów, liczenie, podsumowania i dokumenty +R/-R.
    /// </summary>
    public class SVRemanentRynek
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        #region Podsumowania, eksporty i dokumenty +R/-R

        /// <summary>
        /// Wiersze s otwartej migawki z artykułem a i stanem g.
        /// </summary>
        private const string Migawka = " from remanent_snapshot s join remanent_migawka m using (mig_id) join artykul a using (art_id) " +
            "left join stan_magazynowy g on g.art_id = s.art_id and g.nr_mag = s.nr_mag where m.zamknieta = 'N' and ";

        /// <summary>
        /// Magazyn @p0; @p1: wiersze na lokalizacjach komisowych.
        /// </summary>
        private const string Komis = "m.nr_mag = @p0 and exists (select from lokalizacja l where l.lok_id = s.lok_id and l.komis = 'T') = @p1";

        /// <summary>
        /// Dokumenty dk par k (rodzaj, nr_mag): przy @p1 = 1 dzisiejszy otwarty filii @p2, inaczej nowy (waluta @p0, użytkownik @p3).
        /// </summary>
        private const string Dokumenty = "e as (select distinct on (rodzaj, nr_mag) dokmag_id, rodzaj, nr_mag from dokument_magazynowy where @p1 = 1 and filia_id = @p2 " +
            "and status = 'N' and data = current_date and (rodzaj, nr_mag) in (select rodzaj, nr_mag from k) order by rodzaj, nr_mag, dokmag_id desc), " +
            "n as (insert into dokument_magazynowy (rodzaj, numer, filia_id, nr_mag, nr_waluty, uzyt_id) select rodzaj, nastepny_numer(rodzaj, @p2), @p2, nr_mag, @p0, @p3 " +
            "from k where (rodzaj, nr_mag) not in (select rodzaj, nr_mag from e) returning dokmag_id, rodzaj, nr_mag), dk as (select * from e union all select * from n) ";

        /// <summary>
        /// Otwarta migawka magazynu (bez komisu): pozycji|policzonych|wartość stanu|policzona|nadwyżek|niedoborów.
        /// </summary>
        public string PodsumowanieRemRyn(int nr_magazynu) => Podsumowanie(nr_magazynu, false);

        /// <summary>
        /// Jak PodsumowanieRemRyn, dla wierszy na lokalizacjach komisowych.
        /// </summary>
        public string PodsumowanieRemKomis(int nr_magazynu) => Podsumowanie(nr_magazynu, true);

        /// <summary>
        /// Both public summaries land here. komis is compared with the exists test of the Komis
        /// fragment, so false takes rows whose location is not a commission one, rows without any
        /// location included.
        /// </summary>
        private string Podsumowanie(int nr_magazynu, bool komis)
        {
            // count(s.policzono) counts only counted rows, and sum skips nulls, so uncounted rows
            // add nothing to the money sums. greatest(..., 0) splits each row into surplus or
            // shortage at the snapshot price: stan 5, policzono 3, cena 2 gives a shortage of 4.00
            // and a surplus of 0.00. An aggregate without grouping always returns one row, so [0]
            // exists even for an empty snapshot, with count 0 and null sums.
            return _polaczenie.ZwrocWiersze("select count(*), count(s.policzono), round(sum(s.stan * s.cena), 2), round(sum(s.policzono * s.cena), 2), " +
                "round(sum(greatest(s.policzono - s.stan, 0) * s.cena), 2), round(sum(greatest(s.stan - s.policzono, 0) * s.cena), 2)" + Migawka + Komis, nr_magazynu, komis)[0];
        }

        /// <summary>
        /// Otwarta migawka magazynu (bez komisu): rs_id|art_id|prefiks|indeks|nazwa|lokalizacja|lok_id|stan|policzono|różnica|cena.
        /// </summary>
        public string[] ZaladujArtykulyDoEksportuRemanentRyn(int nr_magazynu, bool tylko_roznice) => Eksport(nr_magazynu, tylko_roznice, false);

        /// <summary>
        /// Jak ZaladujArtykulyDoEksportuRemanentRyn, dla lokalizacji komisowych.
        /// </summary>
        public string[] ZaladujArtykulyDoEksportuRemanentKomis(int nr_magazynu, bool tylko_roznice) => Eksport(nr_magazynu, tylko_roznice, true);

        private string[] Eksport(int nr_magazynu, bool tylko_roznice, bool komis)
        {
            // With @p2 true only rows where policzono differs from stan remain; for uncounted rows
            // the comparison is null, so they drop out too. The difference column is policzono
            // minus stan, so shortages are negative.
            return _polaczenie.ZwrocWiersze("select s.rs_id, s.art_id, a.prefiks, a.indeks, a.nazwa, s.lokalizacja, s.lok_id, s.stan, s.policzono, s.policzono - s.stan, s.cena" +
                Migawka + Komis + " and (not @p2 or s.policzono <> s.stan) order by a.prefiks, a.indeks", nr_magazynu, komis, tylko_roznice);
        }

        /// <summary>
        /// Otwarta migawka magazynu: art_id|prefiks|indeks|nazwa|stan|stan obecny|stan_rez|policzono|cena.
        /// </summary>
        public string[] RaportStanowMagRemanentRyn(int nr_magazynu)
        {
            // No Komis fragment here, so commission and other rows both appear. s.stan is the
            // stock frozen when the row was added and coalesce(g.stan, 0) is the live stock, so
            // the two differ by whatever moved since; an article with no stock row shows 0.
            return _polaczenie.ZwrocWiersze("select s.art_id, a.prefiks, a.indeks, a.nazwa, s.stan, coalesce(g.stan, 0), s.stan_rez, s.policzono, s.cena" + Migawka +
                "m.nr_mag = @p0 order by a.prefiks, a.indeks", nr_magazynu);
        }

        /// <summary>
        /// Otwarte migawki filii (o filtrze, "" każde) od dnia dodania; tryb 1 policzone, 2 różnice, inny wszystkie.
        /// </summary>
        public DataTable ZaladujSnapshotEksportRyn(int filia_id, string filtr, DateTime data_dodania, bool tylko_niezerowe, int tryb)
        {
            // @p2 is cast to date, so the time of day is ignored. With tylko_niezerowe a row with
            // stan 0 and no count is dropped as well, because the null comparison is not true.
            // Mode 1 keeps counted rows, mode 2 counted rows that differ, any other mode all rows.
            // wartosc_roznicy is rounded to cents: policzono 3, stan 5, cena 2.50 gives -5.00.
            return _polaczenie.ZwrocTabele("select s.rs_id, s.nr_mag, s.art_id, a.prefiks, a.indeks, a.nazwa, s.lokalizacja, s.stan, s.stan_rez, s.policzono, " +
                "s.policzono - s.stan as roznica, s.cena, round((s.policzono - s.stan) * s.cena, 2) as wartosc_roznicy" + Migawka + "m.filia_id = @p0 and coalesce(@p1, '') in ('', m.filtr) " +
                "and s.data_dodania >= @p2::date and (not @p3 or s.stan <> 0 or s.policzono <> 0) and (@p4 <> 1 or s.policzono is not null) " +
                "and (@p4 <> 2 or s.policzono <> s.stan) order by a.prefiks, a.indeks", filia_id, filtr, data_dodania, tylko_niezerowe, tryb);
        }

        /// <summary>
        /// Różnice policzonych wierszy otwartych migawek filii na +R/-R magazynów; zamyka migawki (false: brak otwartej).
        /// </summary>
        public bool UtworzDokumentyRemanentRyn(int nr_waluty, int sposob_podsumowania, int filia_id, int uzyt_id)
        {
            // s takes counted rows that differ from stock in every open snapshot of the branch and
            // picks '+R' for a surplus and '-R' otherwise. z closes those snapshots, k lists each
            // needed (kind, warehouse) pair, Dokumenty finds or creates the documents, and p adds
            // one position per row with the absolute difference at the snapshot price. All parts
            // read the state from before the statement, so closing in z hides no rows from s.
            // Example: stan 5, policzono 7 gives a '+R' position of 2. The count comes from z, so
            // closing snapshots without differences still returns true.
            return (long)_polaczenie.ZwrocWartosc("with s as (select s.nr_mag, s.art_id, s.policzono - s.stan as r, case when s.policzono > s.stan then '+R' else '-R' end as rodzaj, " +
                "s.cena, a.nazwa" + Migawka + "m.filia_id = @p2 and s.policzono <> s.stan), z as (update remanent_migawka set zamknieta = 'T' where filia_id = @p2 and zamknieta = 'N' returning 1), " +
                "k as (select distinct rodzaj, nr_mag from s), " + Dokumenty + ", p as (insert into dokmag_pozycja (dokmag_id, art_id, ilosc, cena, nazwa, zmienil) " +
                "select dk.dokmag_id, s.art_id, abs(s.r), s.cena, s.nazwa, @p3 from s join dk using (rodzaj, nr_mag)) select count(*) from z",
                nr_waluty, sposob_podsumowania, filia_id, uzyt_id) > 0;
        }

        /// <summary>
        /// Nowy pusty dokument rodzaju '+R' albo '-R' magazynu; -1 dla innego rodzaju.
        /// </summary>
        public int UtworzPustyDokRemRyn(string rodzaj, int nr_waluty, int nr_magazynu, int filia_id, int uzyt_id)
        {
            // k has a row only for '+R' or '-R', so for any other kind dk is empty, no id comes
            // back, and ?? turns that into -1. The literal 0 binds @p1, so Dokumenty never reuses
            // today's document here and always inserts a new one.
            return (int?)_polaczenie.ZwrocWartosc("with k as (select @p4::text as rodzaj, @p5 as nr_mag where @p4 in ('+R', '-R')), " + Dokumenty + "select dokmag_id from dk",
                nr_waluty, 0, filia_id, uzyt_id, rodzaj, nr_magazynu) ?? -1;
        }

        /// <summary>
        /// Pozycja otwartego +R/-R dokmag_id.
        /// </summary>
        public bool NowaPozycjaMinusRRyn(int art_id, int nr_magazynu, decimal ilosc, decimal cena, int dokmag_id, int waluta_dom, char sztywna_cena, int uzyt_id, string nazwa,
            int filia_id, int sposob_podsumowania)
        {
            // Selecting from dokument_magazynowy means the insert happens only when dokmag_id
            // names an open +R or -R; otherwise the result is false. sztywna_cena becomes "T" only
            // for 'T' and "N" for any other char. A null or empty name is stored as null through
            // nullif.
            return _polaczenie.WykonajPolecenie("insert into dokmag_pozycja (dokmag_id, art_id, ilosc, cena, sztywna_cena, nazwa, zmienil) select dokmag_id, @p0, @p1, @p2, @p3, " +
                "nullif(@p4, ''), @p5 from dokument_magazynowy where dokmag_id = @p6 and rodzaj in ('+R', '-R') and status = 'N'",
                art_id, ilosc, cena, sztywna_cena == 'T' ? "T" : "N", nazwa ?? "", uzyt_id, dokmag_id) > 0;
        }

        /// <summary>
        /// Dokumenty rodzaju filii: dokmag_id|numer|data|nr_mag|status|nr_waluty|pozycji|wartość.
        /// </summary>
        public string[] ZaladujPlusyMinusyRyn(string rodzaj, int filia_id)
        {
            // The left join keeps documents without positions, which show count 0 and, through
            // coalesce, value 0.00; newest first, date as YYYY-MM-DD.
            return _polaczenie.ZwrocWiersze("select d.dokmag_id, d.numer, to_char(d.data, 'YYYY-MM-DD'), d.nr_mag, d.status, d.nr_waluty, count(p.pozmag_id), " +
                "round(coalesce(sum(p.ilosc * p.cena), 0), 2) from dokument_magazynowy d left join dokmag_pozycja p using (dokmag_id) where d.rodzaj = @p0 and d.filia_id = @p1 " +
                "group by d.dokmag_id order by d.dokmag_id desc", rodzaj, filia_id);
        }

        /// <summary>
        /// Zamyka otwarty +R/-R ('Z'), ruszając stan (-R zdejmuje, +R dodaje); zwraca id, -1 gdy nie otwarty.
        /// </summary>
        public int ZamknijMinusRemRyn(int dok_id, int uzyt_id, int sposob_podsumowania, int filia_id, bool remanentKomisu)
        {
            // d closes the document only if it is an open +R or -R and returns its warehouse and
            // kind. s adds each article's summed quantity to stock, positive for '+R' and negative
            // for '-R', and inserts the row when it is missing. Example: a '-R' with article 7 at
            // 2 and 3 lowers its stock by 5. When d is empty, coalesce yields -1 and stock is
            // untouched.
            return (int)_polaczenie.ZwrocWartosc("with d as (update dokument_magazynowy set status = 'Z', zmienil = @p1 where dokmag_id = @p0 and rodzaj in ('+R', '-R') " +
                "and status = 'N' returning dokmag_id, nr_mag, rodzaj), s as (insert into stan_magazynowy as s (art_id, nr_mag, stan) select p.art_id, d.nr_mag, " +
                "sum(case d.rodzaj when '+R' then p.ilosc else -p.ilosc end) from d join dokmag_pozycja p using (dokmag_id) group by 1, 2 " +
                "on conflict (art_id, nr_mag) do update set stan = s.stan + excluded.stan) select coalesce((select dokmag_id from d), -1)", dok_id, uzyt_id);
        }

        /// <summary>
        /// Pozycje otwartych +R filii z artykułami PZ doksp_id przenosi na nową PZK (stan w górę, wydruk na stacji); false: nic.
        /// </summary>
        public bool UtworzPzKRemRyn(int doksp_id, string numer, int filia_id, int sposob_podsumowania, string stacja, int uzyt_id)
        {
            // z holds the PZ's positions unless its status is 'A'. r finds open '+R' positions of
            // the branch whose article and warehouse match a PZ position and keeps that PZ
            // position as zrodlo. k creates one closed PZK per distinct warehouse and contractor
            // of the PZ, and only when r is not empty, carrying numer as the related number and
            // the PZ as source. u moves the positions onto the PZK and records their source, s
            // raises stock by the moved quantities, and w queues a print. The argument order makes
            // @p3 stacja and @p4 uzyt_id.
            return (long)_polaczenie.ZwrocWartosc("with z as (select p.art_id, p.pozmag_id, d.nr_mag, d.kontr_id from dokmag_pozycja p join dokument_magazynowy d " +
                "using (dokmag_id) where d.dokmag_id = @p0 and d.rodzaj = 'PZ' and d.status <> 'A'), r as (select p.pozmag_id, z.pozmag_id as zrodlo " +
                "from dokmag_pozycja p join dokument_magazynowy d using (dokmag_id) join z on z.art_id = p.art_id and z.nr_mag = d.nr_mag where d.rodzaj = '+R' and d.status = 'N' " +
                "and d.filia_id = @p2), k as (insert into dokument_magazynowy (rodzaj, numer, filia_id, nr_mag, kontr_id, status, uzyt_id, nr_dok_powiazanego, dokmag_id_zrodlowy) " +
                "select 'PZK', nastepny_numer('PZK', @p2), @p2, nr_mag, kontr_id, 'Z', @p4, @p1, @p0 from (select distinct nr_mag, kontr_id from z) x where exists (select from r) " +
                "returning dokmag_id, nr_mag), u as (update dokmag_pozycja p set dokmag_id = k.dokmag_id, pozmag_id_zrodlo = r.zrodlo, zmienil = @p4 from k, r " +
                "where p.pozmag_id = r.pozmag_id returning p.art_id, p.ilosc, k.nr_mag), s as (insert into stan_magazynowy as s (art_id, nr_mag, stan) select art_id, nr_mag, sum(ilosc) " +
                "from u group by 1, 2 on conflict (art_id, nr_mag) do update set stan = s.stan + excluded.stan), w as (insert into kolejka_wydruku (dok_id, rodzaj, stacja, filia_id, " +
                "uzyt_id) select dokmag_id, 'PZK', @p3, @p2, @p4 from k) select count(*) from u", doksp_id, numer, filia_id, stacja, uzyt_id) > 0;
        }

        /// <summary>
        /// Pozycjom otwartych +R/-R z art_bez_reg (art_id) dopisuje pozycję ich regeneracji (poz_id_reg); false: nic.
        /// </summary>
        public bool UzupelnijREGNaRemanencieRyn(int uzyt_id, string[] art_bez_reg)
        {
            // r inserts one position for each open +R/-R position whose article is listed
            // (compared as text) and has no poz_id_reg. It uses the article mapped in
            // regeneracja_mapowanie, with the same quantity, that article's cena_zakupu and name,
            // and poz_id_reg pointing back to the source. u then writes the new id into the
            // source's poz_id_reg, which links the pair both ways and keeps the source out of
            // later runs. Example: position 100 of article 5, mapped to 9, gets position 250 of
            // article 9, and 100 and 250 point to each other.
            return (long)_polaczenie.ZwrocWartosc("with r as (insert into dokmag_pozycja (dokmag_id, art_id, ilosc, cena, nazwa, zmienil, poz_id_reg) select p.dokmag_id, a.art_id, " +
                "p.ilosc, a.cena_zakupu, a.nazwa, @p0, p.pozmag_id from dokmag_pozycja p join dokument_magazynowy d using (dokmag_id) join regeneracja_mapowanie m on m.art_id = p.art_id " +
                "join artykul a on a.art_id = m.reg_id where d.rodzaj in ('+R', '-R') and d.status = 'N' and p.poz_id_reg is null and p.art_id::text = any(@p1) " +
                "returning pozmag_id, poz_id_reg), u as (update dokmag_pozycja p set poz_id_reg = r.pozmag_id from r where p.pozmag_id = r.poz_id_reg) select count(*) from r",
                uzyt_id, art_bez_reg) > 0;
        }

        /// <summary>
        /// Pozycje otwartych RZ magazynu przenosi na -R (zdejmując rezerwację); zwraca id -R, -1 gdy brak.
        /// </summary>
        public int PrzeniesRZNaMinR(int filia_id, int nr_magazynu, int uzyt_id, int sposob_podsumowania)
        {
            // z holds the positions of open RZ documents of the warehouse, and k asks for a '-R'
            // only when z has rows. The arguments bind @p0, the currency for a new document, to
            // the literal 1, then @p1 sposob_podsumowania, @p2 branch, @p3 user and @p4 warehouse,
            // as Dokumenty expects. u moves the positions onto that document, and s lowers
            // stan_rezerwacji by each article's moved total; stock itself changes only when the -R
            // is closed. With no RZ positions the result is -1.
            return (int)_polaczenie.ZwrocWartosc("with z as (select p.pozmag_id, p.art_id, p.ilosc from dokmag_pozycja p join dokument_magazynowy d using (dokmag_id) " +
                "where d.rodzaj = 'RZ' and d.status = 'N' and d.nr_mag = @p4), k as (select '-R'::text as rodzaj, @p4 as nr_mag where exists (select from z)), " + Dokumenty +
                ", u as (update dokmag_pozycja p set dokmag_id = dk.dokmag_id, zmienil = @p3 from dk, z where p.pozmag_id = z.pozmag_id), s as (update stan_magazynowy s " +
                "set stan_rezerwacji = s.stan_rezerwacji - x.il from (select art_id, sum(ilosc) as il from z group by 1) x where s.art_id = x.art_id and s.nr_mag = @p4) " +
                "select coalesce((select dokmag_id from dk), -1)", 1, sposob_podsumowania, filia_id, uzyt_id, nr_magazynu);
        }

        /// <summary>
        /// Wiersze "prefiks.indeks;ilosc[;cena]" na +R magazynu; zwraca niewykorzystane.
        /// </summary>
        public string[] ImportPlusaZPlikuRyn(string[] plik, int uzyt_id, int nr_waluty, int nr_magazynu, int filia_id, int sposob_podsumowania) =>
            Import("+R", plik, uzyt_id, nr_waluty, nr_magazynu, filia_id, sposob_podsumowania);

        /// <summary>
        /// Jak ImportPlusaZPlikuRyn, na -R.
        /// </summary>
        public string[] ImportMinusaZPlikuRyn(string[] plik, int uzyt_id, int nr_waluty, int nr_magazynu, int filia_id, int sposob_podsumowania) =>
            Import("-R", plik, uzyt_id, nr_waluty, nr_magazynu, filia_id, sposob_podsumowania);

        private string[] Import(string rodzaj, string[] plik, int uzyt_id, int nr_waluty, int nr_magazynu, int filia_id, int sposob_podsumowania)
        {
            // l splits each line on ';', turns a decimal comma into a dot and matches the first
            // field against prefiks.indeks. o keeps lines with a known article, an unsigned
            // quantity and an empty or unsigned price. Only then does k ask for a document, and
            // each kept line becomes a position whose price falls back to cena_zakupu when empty.
            // Example: "AB.123;2,5" gives quantity 2.5 at cena_zakupu, while "AB.123;-1" or an
            // unknown index is returned unchanged.
            return _polaczenie.ZwrocWiersze("with l as (select x, replace(split_part(x, ';', 2), ',', '.') as q, replace(split_part(x, ';', 3), ',', '.') as c, a.art_id, a.nazwa, " +
                "a.cena_zakupu from unnest(@p6::text[]) x left join artykul a on a.prefiks || '.' || a.indeks = split_part(x, ';', 1)), o as (select * from l where art_id is not null " +
                "and q ~ '^[0-9]+(\\.[0-9]+)?$' and c ~ '^([0-9]+(\\.[0-9]+)?)?$'), k as (select @p5::text as rodzaj, @p4 as nr_mag where exists (select from o)), " + Dokumenty +
                ", p as (insert into dokmag_pozycja (dokmag_id, art_id, ilosc, cena, nazwa, zmienil) select dk.dokmag_id, o.art_id, o.q::numeric, " +
                "coalesce(nullif(o.c, '')::numeric, o.cena_zakupu), o.nazwa, @p3 from o, dk) select x from l where x not in (select x from o)",
                nr_waluty, sposob_podsumowania, filia_id, uzyt_id, nr_magazynu, rodzaj, plik);
        }

        #endregion

        #region Migawka i liczenie
        /// <summary>Filtr artykułów (@p0): pusty - wszystkie, prefiks albo wzorzec prefiks.indeks (* - dowolne znaki).</summary>
        private const string FiltrArt = "(coalesce(@p0, '') in ('', a.prefiks) or a.prefiks || '.' || a.indeks like replace(@p0, '*', '%'))";

        /// <summary>Wiersze otwartych migawek magazynu @p1 (s, z artykułem a); FiltrMig: filtr (@p2) i dzień (@p3) migawki.</summary>
        private const string FiltrMig = " and coalesce(@p2, '') in ('', m.filtr) and (@p3 < '2000-01-01' or m.data::date = @p3::date)", OtwarteRS = " from remanent_snapshot s join remanent_migawka m using (mig_id) join artykul a using (art_id) where m.zamknieta = 'N' and s.nr_mag = @p1 ",
            Otwarta = " s.mig_id in (select mig_id from remanent_migawka where zamknieta = 'N') and s.nr_mag = @p1 ";

        /// <summary>rs_id|prefiks.indeks|nazwa|stan|policzono|lokalizacja|login blokującego|uwagi|zerowanie|stan_rez.</summary>
        private const string KolumnyRS = "select s.rs_id, a.prefiks || '.' || a.indeks indeks, a.nazwa, s.stan, s.policzono, s.lokalizacja, (select login from uzytkownik where uzyt_id = s.blokada) login, s.uwagi, s.zerowanie, s.stan_rez";

        /// <summary>Artykuły filtru już w otwartej migawce (prefiks.indeks|rs_id|stan|policzono); lista_rezerwacji: ich pozycje otwartych RZ (numer|prefiks.indeks|ilosc).</summary>
        public string[] SprawdzDanePrzedMigawkaRyn(string filtr, bool roznice_jeszcze_raz, int art_id_src, int nr_magazynu, out string[] lista_rezerwacji)
        {
            // Lists the reservation lines a new snapshot would freeze as stan_rez; @p2 art_id_src
            // 0 takes every article of the filter, any other value only that article.
            lista_rezerwacji = _polaczenie.ZwrocWiersze("select d.numer, a.prefiks || '.' || a.indeks, p.ilosc from dokmag_pozycja p join dokument_magazynowy d using (dokmag_id) join artykul a using (art_id) where d.rodzaj = 'RZ' and d.status = 'N' and d.nr_mag = @p1 " +
                "and @p2 in (0, a.art_id) and " + FiltrArt + " order by 1", filtr, nr_magazynu, art_id_src);
            // Returns the rows that PrzygotujDaneDoMigawkiRyn skips without roznice_jeszcze_raz,
            // so the caller can warn first; the rows may come from several open snapshots of the
            // warehouse.
            return _polaczenie.ZwrocWiersze("select a.prefiks || '.' || a.indeks, s.rs_id, s.stan, s.policzono" + OtwarteRS + "and @p2 in (0, a.art_id) and " + FiltrArt + " order by 1", filtr, nr_magazynu, art_id_src);
        }

        /// <summary>Nowa migawka artykułów filtru (art_id_src: jednego) spoza otwartych migawek, przy roznice_jeszcze_raz tylko różniących się (stare wiersze usuwa); zwraca prefiks.indeks|stan.</summary>
        public string[] PrzygotujDaneDoMigawkiRyn(int nr_magazynu, string filtr, bool roznice_jeszcze_raz, int uzyt_id, int filia_id, int art_id_src, bool zerowanie, bool komis, bool tylko_niezerowe, bool czesciowy, out string[] lista_uwag)
        {
            // Always an empty array.
            lista_uwag = new string[0];
            // m inserts the header first, even when no article qualifies. d runs only with @p2
            // true and deletes the warehouse's open rows of filtered articles whose count differs,
            // an uncounted row counting as 0. i adds a row per filtered article with stock,
            // reservations, cena_zak_srednia or else cena_zakupu, location and zerowanie;
            // tylko_niezerowe skips zero stock. With @p2 it takes only the articles d deleted,
            // otherwise only articles in no open snapshot of the warehouse. Example: a row with
            // stan 5 and count 3 is deleted and added again with current stock, uncounted.
            return _polaczenie.ZwrocWiersze("with m as (insert into remanent_migawka (nr_mag, filia_id, filtr, uzyt_id) values (@p1, @p4, @p0, @p3) returning mig_id), " +
                "d as (delete from remanent_snapshot s using artykul a where a.art_id = s.art_id and" + Otwarta + "and @p2 " +
                "and coalesce(s.policzono, 0) <> s.stan and @p5 in (0, a.art_id) and " + FiltrArt + " returning s.art_id), " +
                "i as (insert into remanent_snapshot (mig_id, art_id, nr_mag, stan, stan_rez, cena, lokalizacja, zerowanie) select m.mig_id, a.art_id, @p1, coalesce(sm.stan, 0), " +
                "coalesce(sm.stan_rezerwacji, 0), coalesce(sm.cena_zak_srednia, a.cena_zakupu), sm.lokalizacja, @p6 from m, artykul a left join stan_magazynowy sm on sm.art_id = a.art_id and sm.nr_mag = @p1 " +
                "where @p5 in (0, a.art_id) and " + FiltrArt + " and (not @p7 or coalesce(sm.stan, 0) <> 0) and case when @p2 then a.art_id in (select art_id from d) else not exists " +
                "(select 1 from remanent_snapshot s where s.art_id = a.art_id and" + Otwarta + ") end returning art_id, stan) " +
                "select a.prefiks || '.' || a.indeks, i.stan from i join artykul a on a.art_id = i.art_id order by 1",
                filtr, nr_magazynu, roznice_jeszcze_raz, uzyt_id, filia_id, art_id_src, zerowanie ? "T" : "N", tylko_niezerowe);
        }

        /// <summary>Czy oddział ma otwartą migawkę z artykułami.</summary>
        public bool SprawdzCzyJestMigawka(int filia_id)
        {
            // The join with snapshot rows means a header without rows, such as one left by an
            // empty PrzygotujDaneDoMigawkiRyn, does not count.
            return (bool)_polaczenie.ZwrocWartosc("select exists (select 1 from remanent_snapshot s join remanent_migawka m using (mig_id) where m.zamknieta = 'N' and m.filia_id = @p0)", filia_id);
        }

        /// <summary>Usuwa wiersze otwartej migawki magazynu dodane w dniu data dla artykułów filtru (tylko_niepoliczone - niepoliczone).</summary>
        public bool UsunSnapshotRyn(int nr_magazynu, DateTime data, string filtr, bool tylko_niepoliczone)
        {
            // The filter binds @p0 for FiltrArt and the warehouse @p1 for Otwarta; the day @p2 is
            // compared as a date, and @p3 limits the delete to uncounted rows.
            return _polaczenie.WykonajPolecenie("delete from remanent_snapshot s using artykul a where a.art_id = s.art_id and" + Otwarta +
                "and s.data_dodania::date = @p2::date and (not @p3 or s.policzono is null) and " + FiltrArt, filtr, nr_magazynu, data, tylko_niepoliczone) > 0;
        }

        /// <summary>Strona migawki wg sort (indeks, nazwa, lokalizacja) od wartosc_sortu/rs_id (dol_gora: przed nią, ostatnia: koniec); tryb 1 policzone, 2 niepoliczone, 3 różnice.</summary>
        public string[] ZaladujSnapshotRyn(string sort, string wartosc_sortu, int rs_id, int rozmiar, int filia_id, int nr_magazynu, bool ostatnia, int tryb, string filtrMig, DateTime filtrData, bool tylko_niezerowe, bool dol_gora, string filtr, ref decimal[] lista_stanrez)
        {
            // kol picks the sort key and falls back to prefiks.indeks for any unknown sort;
            // coalesce to '' keeps nulls comparable. kier is descending for the last page or when
            // paging upward, so the limit takes the rows nearest the end or the anchor.
            string kol = "coalesce(" + (sort == "nazwa" ? "a.nazwa" : sort == "lokalizacja" ? "s.lokalizacja" : "a.prefiks || '.' || a.indeks") + ", '')", kier = ostatnia || dol_gora ? " desc" : "";
            // Keyset paging compares the pair (key, rs_id) with (wartosc_sortu, rs_id): >= gives
            // the page from the anchor on and < the page before it, while ostatnia (@p6) ignores
            // the anchor. The outer query puts the chosen rows back in ascending order. Example:
            // sort indeks, anchor ('AB.100', 42), size 20, paging down gives the first 20 rows at
            // or after that pair. Mode 3 treats uncounted rows as 0. FiltrMig reads @p2 and @p3,
            // and a date before 2000 turns the day filter off.
            DataTable t = _polaczenie.ZwrocTabele("select rs_id, indeks, nazwa, stan, policzono, lokalizacja, login, uwagi, zerowanie, stan_rez from (" + KolumnyRS +
                ", " + kol + " k" + OtwarteRS + "and " + FiltrArt + FiltrMig + " and (not @p4 or s.stan <> 0) " +
                "and case @p5 when 1 then s.policzono is not null when 2 then s.policzono is null when 3 then coalesce(s.policzono, 0) <> s.stan else true end " +
                "and (@p6 or case when @p7 then (" + kol + ", s.rs_id) < (coalesce(@p8, ''), @p9) else (" + kol + ", s.rs_id) >= (coalesce(@p8, ''), @p9) end) " +
                "order by k" + kier + ", rs_id" + kier + " limit @p10) x order by k, rs_id", filtr, nr_magazynu, filtrMig, filtrData, tylko_niezerowe, tryb, ostatnia, dol_gora, wartosc_sortu, rs_id, rozmiar);
            // Filled in row order, so each reservation lines up with the string at the same index;
            // the cast needs stan_rez to be non-null.
            lista_stanrez = t.Rows.Cast<DataRow>().Select(r => (decimal)r["stan_rez"]).ToArray();
            // Each row becomes its values joined with '|' in the order of the outer select.
            return t.Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)).ToArray();
        }

        /// <summary>Wiersze otwartej migawki, których policzona ilość różni się od stanu.</summary>
        public string[] ZaladujSnapshotTylkoRozniceRyn(string filtr, int nr_magazynu, string filtrMig, DateTime filtrData)
        {
            // Uncounted rows count as 0, so an uncounted article with non-zero stock is listed;
            // sorted by prefiks.indeks.
            return _polaczenie.ZwrocWiersze(KolumnyRS + OtwarteRS + "and " + FiltrArt + FiltrMig + " and coalesce(s.policzono, 0) <> s.stan order by 2", filtr, nr_magazynu, filtrMig, filtrData);
        }

        /// <summary>rs_id artykułu w otwartej migawce magazynu (mig_id 0 - dowolnej); 0 gdy go nie ma.</summary>
        public int OdczytajRS_IDRyn(int art_id, int nr_magazynu, int mig_id)
        {
            // max picks the newest row when the article sits in several open snapshots, and
            // coalesce gives 0 when it is in none; Convert.ToInt32 accepts whichever integer type
            // comes back.
            return Convert.ToInt32(_polaczenie.ZwrocWartosc("select coalesce(max(s.rs_id), 0)" + OtwarteRS + "and s.art_id = @p0 and @p2 in (0, s.mig_id)", art_id, nr_magazynu, mig_id));
        }

        /// <summary>Blokuje artykuł w otwartej migawce: "" zablokowany dla uzyt_id, login innego blokującego, "-" brak w migawce.</summary>
        public string ZablokujArtykulWMigawceRyn(int nr_magazynu, int art_id, int uzyt_id)
        {
            // u claims the article's open rows that are free or already held by this user. The
            // final select reads the state from before u, so '-' means no row, a login means some
            // row was held by another user at call time, and '' means every row was free or
            // already this user's and is now held. Example: a row held by user 8, called by user
            // 5, stays with 8 and returns 8's login.
            return (string)_polaczenie.ZwrocWartosc("with u as (update remanent_snapshot s set blokada = @p2 where" + Otwarta + "and s.art_id = @p0 and coalesce(s.blokada, @p2) = @p2) select case when count(*) = 0 then '-' else coalesce(max((select login from uzytkownik where uzyt_id = s.blokada)) filter (where s.blokada <> @p2), '') end" +
                OtwarteRS + "and s.art_id = @p0", art_id, nr_magazynu, uzyt_id);
        }

        public void OdblokujArtykulSnapshotRyn(int rs_id)
        {
            // Clears the lock by rs_id whoever holds it and whatever state the snapshot is in.
            _polaczenie.WykonajPolecenie("update remanent_snapshot set blokada = null where rs_id = @p0", rs_id);
        }

        /// <summary>Aktualny wiersz migawki; "" gdy go nie ma.</summary>
        public string OdswiezArtykulZMigawkiRyn(int rs_id)
        {
            // Reads the row whether or not its snapshot is still open.
            return _polaczenie.ZwrocWiersze(KolumnyRS + " from remanent_snapshot s join artykul a on a.art_id = s.art_id where s.rs_id = @p0", rs_id).FirstOrDefault() ?? "";
        }

        /// <summary>Nowa lokalizacja artykułu w wierszu migawki i w stanie magazynu; 1 zapisano.</summary>
        public int UpdateLokalizacji(int art_id, int nr_magazynu, int uzyt_id, string lokalizacja, int rs_id)
        {
            // The CTE updates the snapshot row by rs_id, and the upsert writes the same location
            // to the article's stock record, creating a record with only location and user when
            // none exists.
            return _polaczenie.WykonajPolecenie("with s as (update remanent_snapshot set lokalizacja = @p3 where rs_id = @p4) insert into stan_magazynowy (art_id, nr_mag, lokalizacja, uzyt_id) " +
                "values (@p0, @p1, @p3, @p2) on conflict (art_id, nr_mag) do update set lokalizacja = excluded.lokalizacja, uzyt_id = excluded.uzyt_id", art_id, nr_magazynu, uzyt_id, lokalizacja, rs_id);
        }

        /// <summary>Skan artykułu w otwartej migawce podnosi policzono; kod obcy lub nieznany idzie do remanent_bledny_kod. Zwraca "" albo komunikat.</summary>
        public string ZeskanujArtykulRyn(int art_id, int nr_magazynu, string kod, int ilosc, int uzyt_id, int filia_id, int? lok_id)
        {
            // s picks the newest open row of the article, and k lists the articles that carry the
            // barcode. r gives 'Obcy kod' when a non-empty code belongs only to other articles,
            // 'Nieznany kod' when it belongs to none, 'Brak artykułu w migawce' when there is no
            // row, and '' otherwise; an empty or null code skips the code check. Only on '' is the
            // scan stored and policzono raised, with a null count starting from 0, so null plus 3
            // gives 3. b logs only the two code messages, since only they end in 'kod'.
            return (string)_polaczenie.ZwrocWartosc("with s as (select max(s.rs_id) rs_id" + OtwarteRS + "and s.art_id = @p0), k as (select art_id from kod_kreskowy where kod = @p2), " +
                "r as (select case when coalesce(@p2, '') <> '' and not exists (select 1 from k where art_id = @p0) then case when exists (select 1 from k) then 'Obcy kod' else 'Nieznany kod' end " +
                "when (select rs_id from s) is null then 'Brak artykułu w migawce' else '' end t), " +
                "i as (insert into remanent_skan (rs_id, art_id, kod, ilosc, uzyt_id, lok_id) select s.rs_id, @p0, @p2, @p3, @p4, @p5 from s, r where t = '' returning rs_id), " +
                "u as (update remanent_snapshot set policzono = coalesce(policzono, 0) + @p3 where rs_id in (select rs_id from i)), " +
                "b as (insert into remanent_bledny_kod (art_id, kod, uzyt_id, powod, nr_mag) select @p0, @p2, @p4, t, @p1 from r where t like '%kod') select t from r",
                art_id, nr_magazynu, kod, ilosc, uzyt_id, lok_id);
        }

        /// <summary>Wpisuje policzoną ilość, uwagi i zerowanie artykułu w otwartej migawce.</summary>
        public bool AktualizujArtykulRemanentRyn(int art_id, int nr_magazynu, decimal stan, string uwagi, int uzyt_id, bool zerowanie)
        {
            // Overwrites policzono with the given total, replacing any scan sums; uwagi is
            // overwritten too, even with null. Every open row of the article in the warehouse is
            // updated.
            return _polaczenie.WykonajPolecenie("update remanent_snapshot s set policzono = @p2, uwagi = @p3, zerowanie = @p4 where" + Otwarta + "and s.art_id = @p0", art_id, nr_magazynu, stan, uwagi, zerowanie ? "T" : "N") > 0;
        }

        public DataTable ZaladujListeZeskanowanychRyn(int rs_id)
        {
            // Scans come in entry order by rskan_id; the left join keeps scans whose user has no
            // uzytkownik row.
            return _polaczenie.ZwrocTabele("select k.rskan_id, k.kod, k.ilosc, u.login, k.czas from remanent_skan k left join uzytkownik u on u.uzyt_id = k.uzyt_id where k.rs_id = @p0 order by k.rskan_id", rs_id);
        }

        /// <summary>Usuwa skan; policzona ilość jego wiersza migawki staje się stan_docelowy.</summary>
        public bool UsunPozycjeSkanRyn(int rskan_id, int art_id, int nr_magazynu, decimal stan_docelowy, int uzyt_id)
        {
            // The scan is deleted only when both its id and its article match. policzono is then
            // set to stan_docelowy rather than reduced, so the caller supplies the new total: with
            // scans of 2 and 3, deleting the 3 means passing 2.
            return _polaczenie.WykonajPolecenie("with d as (delete from remanent_skan where rskan_id = @p0 and art_id = @p1 returning rs_id) update remanent_snapshot set policzono = @p2 " +
                "where rs_id in (select rs_id from d)", rskan_id, art_id, stan_docelowy) > 0;
        }

        /// <summary>Ilość artykułu na otwartych rezerwacjach RZ magazynu.</summary>
        public decimal ZwrocStanRZDoRemRyn(int art_id, int nr_magazynu)
        {
            // coalesce gives 0 when no open RZ holds the article.
            return (decimal)_polaczenie.ZwrocWartosc("select coalesce(sum(p.ilosc), 0) from dokmag_pozycja p join dokument_magazynowy d using (dokmag_id) where d.rodzaj = 'RZ' " +
                "and d.status = 'N' and d.nr_mag = @p1 and p.art_id = @p0", art_id, nr_magazynu);
        }

        /// <summary>Wiersze "prefiks.indeks|ilosc" (też ';', tabulator) ustawiają policzono w otwartej migawce; zwraca nieużyte.</summary>
        public string[] ImportujStanyRyn(string[] lista, int uzyt_id, int nr_magazynu)
        {
            // Where keeps the lines that fail, so the result is the unused lines. The update runs
            // as a side effect of the predicate, and ToArray makes it run once per line.
            return lista.Where(l =>
            {
                // A line splits on any of '|', ';' or tab, so "AB.123;2,5" and "AB.123|2.5" both
                // give the index and 2.5.
                string[] p = l.Split('|', ';', '\t');
                decimal ilosc;
                // The update runs only when there are at least two fields and the quantity parses
                // with the invariant culture after the comma becomes a dot. Zero updated rows,
                // from an unknown index or no open row, also keeps the line.
                return p.Length < 2 || !decimal.TryParse(p[1].Trim().Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out ilosc) ||
                    _polaczenie.WykonajPolecenie("update remanent_snapshot s set policzono = @p2 from artykul a where a.art_id = s.art_id and" + Otwarta + "and a.prefiks || '.' || a.indeks = @p0", p[0].Trim(), nr_magazynu, ilosc) == 0;
            }).ToArray();
        }
        #endregion

        #region Remanent komisu
        /// <summary>
        /// The inner joins keep only rows with a location, and komis and zamknieta limit them to
        /// commission locations in open snapshots.
        /// </summary>
        private const string MigawkaKomisu = " from remanent_snapshot r join lokalizacja l on l.lok_id = r.lok_id join remanent_migawka g on g.mig_id = r.mig_id " +
            "join artykul a on a.art_id = r.art_id where komis = 'T' and zamknieta = 'N' ";

        /// <summary>Czy w magazynie jest otwarta migawka lokalizacji komisowych.</summary>
        public bool? SprawdzCzyRemanentKomisu(int nrMagazynu)
        {
            // The exists value is never null, so the bool? result always has a value.
            return (bool)_polaczenie.ZwrocWartosc("select exists (select 1" + MigawkaKomisu + "and r.nr_mag = @p0)", nrMagazynu);
        }

        /// <summary>lok_id|mig_id|liczba niepoliczonych pozycji otwartych migawek lokalizacji komisowych.</summary>
        public string[] ZwrocListeNiezaokoczonychLokKomisowych()
        {
            // Covers all warehouses; a location whose rows are all counted still appears, with 0.
            return _polaczenie.ZwrocWiersze("select r.lok_id, r.mig_id, count(*) filter (where policzono is null)" + MigawkaKomisu + "group by 1, 2 order by 1, 2");
        }

        public InventoryLocalisationStatus[] GetWarehouseCommissionLocalisationsStatuses(int warehouseId)
        {
            // Passes a condition fragment and the warehouse number to
            // PartialInventoryLocalisationStatusHandler.Statusy.
            return new PartialInventoryLocalisationStatusHandler().Statusy("nr_mag = @p0 and komis = 'T'", warehouseId);
        }

        public List<CommissionInventoryItem> GetCommissionInventoryItems(int nrMagazynu)
        {
            // Columns map by position, sorted by location and then prefiks.indeks. Counted uses as
            // decimal?, so an uncounted DBNull becomes null, while the other casts need non-null
            // values.
            return _polaczenie.ZwrocTabele("select rs_id, r.art_id, prefiks || '.' || indeks, r.lok_id, stan, policzono" + MigawkaKomisu + "and r.nr_mag = @p0 order by 4, 3", nrMagazynu)
                .Rows.Cast<DataRow>().Select(w => new CommissionInventoryItem { Id = (int)w[0], ArticleId = (int)w[1], Article = (string)w[2], LocationId = (int)w[3],
                Stock = (decimal)w[4], Counted = w[5] as decimal? }).ToList();
        }
        #endregion

        #region WSTerminal: filie i magazyny
        /// <summary>Filie: "filia_id|skrot".</summary>
        public string[] ZwrocFilie()
        {
            return _polaczenie.ZwrocWiersze("select filia_id, skrot from filia order by filia_id");
        }

        /// <summary>Aktywne magazyny filii: "nr_mag|nazwa".</summary>
        public string[] ZwrocMagazynyFilii(int filiaId)
        {
            // Only warehouses flagged aktywny = 'T'.
            return _polaczenie.ZwrocWiersze("select nr_mag, nazwa from magazyn where filia_id = @p0 and aktywny = 'T' order by nr_mag", filiaId);
        }
        #endregion

        #region WSTerminal: skanowanie remanentu
        /// <summary>
        /// The values follow codes 0 to 3 from OtworzLokalizacje's SQL: 0 new snapshot, 1 open rows
        /// already exist, 2 another user counts the location, 3 location missing or not a
        /// commission one. The order must stay as it is.
        /// </summary>
        public enum EWynikTworzeniaMigawkiKomisu { Utworzona, Otwarta, Zablokowana, NieKomisowa }
        /// <summary>
        /// Matches codes 0 to 3 of SkanujLokalizacje: 0 saved, 1 saved above frozen stock, 2 no row
        /// in the snapshot, 3 another user counts the location.
        /// </summary>
        public enum WynikSkanowaniaKomisu { Zapisano, Nadwyzka, BrakWMigawce, Zablokowana }

        /// <summary>Skan artykułu w otwartej migawce magazynu (wiersze bez lok_id) podnosi policzono; 1 zapisano, 0 brak w migawce.</summary>
        public int ZapiszSkanWMigawce(int artId, int ilosc, int nrMagazynu, int uzytmagId, int? lokalizacjaId)
        {
            // Only warehouse-level rows (lok_id null) take part. An empty aggregate gives a null
            // rs_id, which rs_id > 0 filters out. The reported count comes from the outer update,
            // so it is 1 or 0; @p4::int lets a null location bind.
            return _polaczenie.WykonajPolecenie("with s as (select max(s.rs_id) rs_id" + OtwarteRS + "and s.art_id = @p0 and s.lok_id is null), i as (insert into remanent_skan (rs_id, art_id, ilosc, uzyt_id, lok_id) " +
                "select rs_id, @p0, @p2, @p3, @p4::int from s where rs_id > 0 returning rs_id) update remanent_snapshot set policzono = coalesce(policzono, 0) + @p2 where rs_id in (select rs_id from i)",
                artId, nrMagazynu, ilosc, uzytmagId, lokalizacjaId);
        }

        /// <summary>Suma skanów artykułu w otwartych migawkach: lokalizacji lok, a przy lok 0 magazynu (bez lok_id); uzyt 0 - wszystkich.</summary>
        internal decimal Zeskanowano(int art, int nrMag, int lok, int uzyt)
        {
            // The condition reads as lok_id = lok, or lok 0 with a warehouse-level row of nrMag,
            // so a non-zero lok ignores the warehouse; uzyt 0 takes every user.
            return (decimal)_polaczenie.ZwrocWartosc("select coalesce(sum(k.ilosc), 0) from remanent_skan k join remanent_snapshot s using (rs_id) join remanent_migawka m using (mig_id) where m.zamknieta = 'N' " +
                "and k.art_id = @p0 and @p3 in (0, k.uzyt_id) and (s.lok_id = @p2 or @p2 = 0 and s.lok_id is null and s.nr_mag = @p1)", art, nrMag, lok, uzyt);
        }

        /// <summary>
        /// Warehouse-level total for one user, or for all users when uzytId is 0.
        /// </summary>
        public decimal ZwrocIloscJuzZeskanowanaRemanent(int artId, int nrMagazynu, int uzytId) => Zeskanowano(artId, nrMagazynu, 0, uzytId);

        /// <summary>
        /// Total for one location over all users; the warehouse is not considered.
        /// </summary>
        public decimal ZwrocIloscJuzZeskanowanaRemanentKomis(int lokalizacjaId, int artId) => Zeskanowano(artId, 0, lokalizacjaId, 0);

        public bool SprawdzCzyArtykulJuzWMigawce(int artId, int filiaId, int nrMagazynu)
        {
            // Only warehouse-level rows count, so an article counted only on a location returns
            // false.
            return (bool)_polaczenie.ZwrocWartosc("select exists (select" + OtwarteRS + "and s.art_id = @p0 and s.lok_id is null)", artId, nrMagazynu);
        }

        /// <summary>Artykuły lokalizacji (art 0 - wszystkie; art &gt; 0 kładzie go na niej) do najnowszej otwartej migawki magazynu, a przy czesciowa - migawki lokalizacji (ze stanem lokalizacji); liczba dodanych.</summary>
        internal int DodajZLokalizacji(int nrMag, int lok, int art, int uzyt, bool czesciowa)
        {
            // When art > 0, p links the article to the location unless it is already linked and
            // returns the link's stock, and h logs each new link as 'D' with stock 0. m finds the
            // newest open snapshot: the location's own with czesciowa, otherwise the
            // warehouse-level one. The location's articles enter it from the old links plus p,
            // since the same statement cannot see the new link otherwise. They take location stock
            // with czesciowa and warehouse stock without it, and lok_id is set only with
            // czesciowa; articles already in the snapshot are skipped. With no open snapshot, max
            // gives null and m.mig_id > 0 inserts nothing.
            return _polaczenie.WykonajPolecenie("with p as (insert into artykul_lokalizacja (art_id, lok_id) select @p2, @p1 where @p2 > 0 on conflict do nothing returning art_id, lok_id, stan), " +
                "h as (insert into lokalizacja_hist (art_id, lok_id, stan, uzyt_id, operacja) select art_id, lok_id, 0, @p3, 'D' from p), m as (select max(mig_id) mig_id from remanent_migawka " +
                "where zamknieta = 'N' and case when @p4 then lok_id = @p1 else nr_mag = @p0 and lok_id is null end) insert into remanent_snapshot (mig_id, art_id, nr_mag, stan, stan_rez, cena, lokalizacja, lok_id) " +
                "select m.mig_id, a.art_id, l.nr_mag, case when @p4 then p.stan else coalesce(s.stan, 0) end, coalesce(s.stan_rezerwacji, 0), coalesce(s.cena_zak_srednia, a.cena_zakupu), l.nazwa, " +
                "case when @p4 then l.lok_id end from m, (select art_id, lok_id, stan from artykul_lokalizacja union all select * from p) p join lokalizacja l using (lok_id) join artykul a using (art_id) " +
                "left join stan_magazynowy s on s.art_id = a.art_id and s.nr_mag = l.nr_mag where p.lok_id = @p1 and @p2 in (0, a.art_id) and m.mig_id > 0 " +
                "and not exists (select from remanent_snapshot x where x.mig_id = m.mig_id and x.art_id = a.art_id)", nrMag, lok, art, uzyt, czesciowa);
        }

        /// <summary>
        /// czesciowa is false, so the location's articles go into the warehouse-level snapshot with
        /// warehouse stock.
        /// </summary>
        public int DodajArtykulyDoMigawkiCzytnik(int filiaId, int nrMagazynu, int uzytId, int lokalizacjaId) => DodajZLokalizacji(nrMagazynu, lokalizacjaId, 0, uzytId, false);

        /// <summary>
        /// Same, but first links the article to the location when it is not there yet.
        /// </summary>
        public int DodajArtDoLokalizacjiIdoMigawkiCzytnik(int artId, int magId, int filiaId, int nrMagazynu, int uzytId, int lokalizacjaId) => DodajZLokalizacji(nrMagazynu, lokalizacjaId, artId, uzytId, false);

        public void WstawBlednyArtykul(int artId, string kodkreskowy, int uzytId, int powodBledu, int nrMagazynu)
        {
            // The reason code is stored as text, in the column where ZeskanujArtykulRyn writes its
            // messages.
            _polaczenie.WykonajPolecenie("insert into remanent_bledny_kod (art_id, kod, uzyt_id, powod, nr_mag) values (@p0, @p1, @p2, @p3, @p4)", artId, kodkreskowy, uzytId, powodBledu.ToString(), nrMagazynu);
        }

        /// <summary>Czy magazyn ma otwartą migawkę (nie lokalizacji).</summary>
        public bool SprawdzCzyJestOtwartaMigawka(int nrMagazynu)
        {
            // lok_id is null leaves out the per-location snapshots made by OtworzLokalizacje.
            return (bool)_polaczenie.ZwrocWartosc("select exists (select from remanent_migawka where nr_mag = @p0 and zamknieta = 'N' and lok_id is null)", nrMagazynu);
        }

        /// <summary>Otwiera liczenie lokalizacji przez uzyt (remanent_lokalizacja) i, gdy nie ma jej otwartych wierszy, migawkę jej artykułów: kod EWynikTworzeniaMigawkiKomisu|login blokującego.</summary>
        internal string[] OtworzLokalizacje(int lok, int uzyt, bool komis)
        {
            // o reads the location and its current counter. w gives 3 when the location is missing
            // or, with komis, not a commission one; 2 when another user counts it; 1 when it
            // already has open rows; 0 otherwise. "(select) d left join o on true" yields exactly
            // one row even for an unknown id, so [0] always exists. x registers the counter for
            // codes 0 and 1, and on conflict leaves an existing entry as it is. m opens a location
            // snapshot only for code 0, taking warehouse and branch from the location. The login
            // is filled only for code 2.
            string[] w = _polaczenie.ZwrocWiersze("with o as (select l.lok_id, l.komis, s.uzyt_id from lokalizacja l left join remanent_lokalizacja s using (lok_id) where l.lok_id = @p0), " +
                "w as (select case when o.lok_id is null or @p2 and o.komis <> 'T' then 3 when o.uzyt_id <> @p1 then 2 when exists (select from remanent_snapshot r join remanent_migawka g using (mig_id) " +
                "where g.zamknieta = 'N' and r.lok_id = @p0) then 1 else 0 end w, o.uzyt_id from (select) d left join o on true), x as (insert into remanent_lokalizacja (lok_id, status, uzyt_id) " +
                "select @p0, 1, @p1 from w where w < 2 on conflict do nothing), m as (insert into remanent_migawka (nr_mag, filia_id, uzyt_id, lok_id) select l.nr_mag, g.filia_id, @p1, @p0 " +
                "from w, lokalizacja l join magazyn g using (nr_mag) where w = 0 and l.lok_id = @p0) select w, coalesce((select login from uzytkownik u where u.uzyt_id = w.uzyt_id and w = 2), '') from w",
                lok, uzyt, komis)[0].Split('|');
            // Code 0 means the header was just created and is still empty. DodajZLokalizacji with
            // czesciowa true fills it from the location's links and stock, and it is given 0 as
            // the warehouse because that branch does not read it.
            if (w[0] == "0")
                DodajZLokalizacji(0, lok, 0, uzyt, true);
            // [0] is the code, and [1] is the other counter's login or "".
            return w;
        }

        public EWynikTworzeniaMigawkiKomisu ZapiszMigawkeStanuLokalizacjiKomisowej(int lokalizacjaId, int nrMagazynu, int uzytId, out string blokada)
        {
            // komis is true, so a non-commission location returns NieKomisowa.
            string[] w = OtworzLokalizacje(lokalizacjaId, uzytId, true);
            blokada = w[1];
            // The numeric code maps onto the enum by declaration order.
            return (EWynikTworzeniaMigawkiKomisu)int.Parse(w[0]);
        }

        /// <summary>Skan artykułu w otwartej migawce lokalizacji: w (WynikSkanowaniaKomisu; 0 i 1 zapisane)|stan|login innego liczącego.</summary>
        internal DataRow SkanujLokalizacje(int lok, int art, decimal ilosc, int uzyt)
        {
            // s takes the newest open row of the article at the location and flags whether adding
            // ilosc exceeds its frozen stock, and b finds another user counting the location. A
            // lock wins over a missing row, which wins over the surplus check. i and u store the
            // scan for codes 0 and 1, so a surplus is still counted. Example: stan 4, policzono 3,
            // ilosc 2 gives 5 > 4, code 1, policzono 5. Without a remanent_lokalizacja entry
            // nobody blocks.
            return _polaczenie.ZwrocTabele("with s as (select r.rs_id, r.stan, coalesce(r.policzono, 0) + @p2 > r.stan n from remanent_snapshot r join remanent_migawka g using (mig_id) " +
                "where g.zamknieta = 'N' and r.lok_id = @p0 and r.art_id = @p1 order by 1 desc limit 1), b as (select uzyt_id from remanent_lokalizacja where lok_id = @p0 and uzyt_id <> @p3), " +
                "w as (select case when exists (select from b) then 3 when not exists (select from s) then 2 when (select n from s) then 1 else 0 end w), i as (insert into remanent_skan " +
                "(rs_id, art_id, ilosc, uzyt_id, lok_id) select rs_id, @p1, @p2, @p3, @p0 from s, w where w < 2 returning rs_id), u as (update remanent_snapshot set policzono = coalesce(policzono, 0) + @p2 " +
                "where rs_id in (select rs_id from i)) select w, coalesce((select stan from s), 0), coalesce((select login from uzytkownik join b using (uzyt_id)), '') from w", lok, art, ilosc, uzyt).Rows[0];
        }

        public WynikSkanowaniaKomisu ZapiszSkanRemKomisu(int artId, int magId, decimal ilosc, int nrMagazynu, int uzytId, int lokalizacjaId, out decimal iloscPrawidlowa, out string tekstBlokady)
        {
            DataRow w = SkanujLokalizacje(lokalizacjaId, artId, ilosc, uzytId);
            // The row's frozen stock, or 0 when the article has no row.
            iloscPrawidlowa = (decimal)w[1];
            tekstBlokady = (string)w[2];
            // The code column comes back as an int and maps onto the enum by order.
            return (WynikSkanowaniaKomisu)(int)w[0];
        }

        /// <summary>Liczenie od nowa: usuwa skany otwartych wierszy lokalizacji (magId &gt; 0: tylko tego rekordu magazynowego), policzono null; ile wierszy.</summary>
        private long OdNowa(int lok, int magId)
        {
            // r clears policzono on the location's open rows. With magId > 0 it takes only rows
            // whose stan_magazynowy record for article and warehouse has that mag_id. d deletes
            // those rows' scans, and the result is the number of rows reset, 0 when the location
            // has no open rows.
            return (long)_polaczenie.ZwrocWartosc("with r as (update remanent_snapshot r set policzono = null from remanent_migawka g where g.mig_id = r.mig_id and g.zamknieta = 'N' and r.lok_id = @p0 " +
                "and @p1 in (0, (select mag_id from stan_magazynowy m where m.art_id = r.art_id and m.nr_mag = r.nr_mag)) returning rs_id), " +
                "d as (delete from remanent_skan where rs_id in (select rs_id from r)) select count(*) from r", lok, magId);
        }

        /// <summary>
        /// True when at least one row was reset.
        /// </summary>
        public bool LiczOdNowaKomisArt(int magId, int nr_magazynu, int uzyt_id, int lokalizacjaId) => OdNowa(lokalizacjaId, magId) > 0;

        /// <summary>
        /// Resets the whole location and discards the count.
        /// </summary>
        public void UsunSkanLokalizacji(int lokalizacjaId) => OdNowa(lokalizacjaId, 0);

        public bool SprawdzCzyLokalizacjaBylaSkanowana(int lokalizacjaId)
        {
            // True as soon as one open row at the location has a count, typed or scanned.
            return (bool)_polaczenie.ZwrocWartosc("select exists (select from remanent_snapshot r join remanent_migawka g using (mig_id) where g.zamknieta = 'N' and r.lok_id = @p0 and r.policzono is not null)", lokalizacjaId);
        }

        /// <summary>Kończy liczenie lokalizacji (nie innego liczącego): niepoliczone na 0, uwagi, zdejmuje jej stan w toku.</summary>
        public bool ZakonczLiczenieLokalizacjiKomisowej(int filiaId, int lokalizcjaId, string uwagi, int uzytId, int nrMagazynu)
        {
            // u does nothing when another user holds the location. Otherwise uncounted rows become
            // 0 and turn into shortages when UtworzDokumentyRemanentRyn runs, and uwagi is kept
            // when the new text is null or empty. d frees the location only after u has changed
            // something. Example: a row with stan 2 left uncounted gets policzono 0 and later a
            // '-R' of 2.
            return (long)_polaczenie.ZwrocWartosc("with u as (update remanent_snapshot r set policzono = coalesce(policzono, 0), uwagi = coalesce(nullif(@p1, ''), r.uwagi) from remanent_migawka g " +
                "where g.mig_id = r.mig_id and g.zamknieta = 'N' and r.lok_id = @p0 and not exists (select from remanent_lokalizacja where lok_id = @p0 and uzyt_id <> @p2) returning 1), " +
                "d as (delete from remanent_lokalizacja where lok_id = @p0 and exists (select from u)) select count(*) from u", lokalizcjaId, uwagi, uzytId) > 0;
        }

        /// <summary>Czy magazyn ma lokalizacje komisowe.</summary>
        public bool SprawdzCzyMagazynKomisowy(int nrMagazynu)
        {
            return (bool)_polaczenie.ZwrocWartosc("select exists (select from lokalizacja where nr_mag = @p0 and komis = 'T')", nrMagazynu);
        }

        /// <summary>Czy artykuł leży na lokalizacji komisowej magazynu.</summary>
        public bool SprawdzCzyArtykulKomisowy(int artId, int nrMagazynu)
        {
            // Reads artykul_lokalizacja links, not snapshot rows or stock.
            return (bool)_polaczenie.ZwrocWartosc("select exists (select from artykul_lokalizacja a join lokalizacja l using (lok_id) where a.art_id = @p0 and l.nr_mag = @p1 and l.komis = 'T')", artId, nrMagazynu);
        }
        #endregion
    }
}

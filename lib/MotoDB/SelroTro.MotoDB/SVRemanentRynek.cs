using System;
using System.Data;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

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

        private string Podsumowanie(int nr_magazynu, bool komis)
        {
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
            return _polaczenie.ZwrocWiersze("select s.rs_id, s.art_id, a.prefiks, a.indeks, a.nazwa, s.lokalizacja, s.lok_id, s.stan, s.policzono, s.policzono - s.stan, s.cena" +
                Migawka + Komis + " and (not @p2 or s.policzono <> s.stan) order by a.prefiks, a.indeks", nr_magazynu, komis, tylko_roznice);
        }

        /// <summary>
        /// Otwarta migawka magazynu: art_id|prefiks|indeks|nazwa|stan|stan obecny|stan_rez|policzono|cena.
        /// </summary>
        public string[] RaportStanowMagRemanentRyn(int nr_magazynu)
        {
            return _polaczenie.ZwrocWiersze("select s.art_id, a.prefiks, a.indeks, a.nazwa, s.stan, coalesce(g.stan, 0), s.stan_rez, s.policzono, s.cena" + Migawka +
                "m.nr_mag = @p0 order by a.prefiks, a.indeks", nr_magazynu);
        }

        /// <summary>
        /// Otwarte migawki filii (o filtrze, "" każde) od dnia dodania; tryb 1 policzone, 2 różnice, inny wszystkie.
        /// </summary>
        public DataTable ZaladujSnapshotEksportRyn(int filia_id, string filtr, DateTime data_dodania, bool tylko_niezerowe, int tryb)
        {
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
            return (int?)_polaczenie.ZwrocWartosc("with k as (select @p4::text as rodzaj, @p5 as nr_mag where @p4 in ('+R', '-R')), " + Dokumenty + "select dokmag_id from dk",
                nr_waluty, 0, filia_id, uzyt_id, rodzaj, nr_magazynu) ?? -1;
        }

        /// <summary>
        /// Pozycja otwartego +R/-R dokmag_id.
        /// </summary>
        public bool NowaPozycjaMinusRRyn(int art_id, int nr_magazynu, decimal ilosc, decimal cena, int dokmag_id, int waluta_dom, char sztywna_cena, int uzyt_id, string nazwa,
            int filia_id, int sposob_podsumowania)
        {
            return _polaczenie.WykonajPolecenie("insert into dokmag_pozycja (dokmag_id, art_id, ilosc, cena, sztywna_cena, nazwa, zmienil) select dokmag_id, @p0, @p1, @p2, @p3, " +
                "nullif(@p4, ''), @p5 from dokument_magazynowy where dokmag_id = @p6 and rodzaj in ('+R', '-R') and status = 'N'",
                art_id, ilosc, cena, sztywna_cena == 'T' ? "T" : "N", nazwa ?? "", uzyt_id, dokmag_id) > 0;
        }

        /// <summary>
        /// Dokumenty rodzaju filii: dokmag_id|numer|data|nr_mag|status|nr_waluty|pozycji|wartość.
        /// </summary>
        public string[] ZaladujPlusyMinusyRyn(string rodzaj, int filia_id)
        {
            return _polaczenie.ZwrocWiersze("select d.dokmag_id, d.numer, to_char(d.data, 'YYYY-MM-DD'), d.nr_mag, d.status, d.nr_waluty, count(p.pozmag_id), " +
                "round(coalesce(sum(p.ilosc * p.cena), 0), 2) from dokument_magazynowy d left join dokmag_pozycja p using (dokmag_id) where d.rodzaj = @p0 and d.filia_id = @p1 " +
                "group by d.dokmag_id order by d.dokmag_id desc", rodzaj, filia_id);
        }

        /// <summary>
        /// Zamyka otwarty +R/-R ('Z'), ruszając stan (-R zdejmuje, +R dodaje); zwraca id, -1 gdy nie otwarty.
        /// </summary>
        public int ZamknijMinusRemRyn(int dok_id, int uzyt_id, int sposob_podsumowania, int filia_id, bool remanentKomisu)
        {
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
            return _polaczenie.ZwrocWiersze("with l as (select x, replace(split_part(x, ';', 2), ',', '.') as q, replace(split_part(x, ';', 3), ',', '.') as c, a.art_id, a.nazwa, " +
                "a.cena_zakupu from unnest(@p6::text[]) x left join artykul a on a.prefiks || '.' || a.indeks = split_part(x, ';', 1)), o as (select * from l where art_id is not null " +
                "and q ~ '^[0-9]+(\\.[0-9]+)?$' and c ~ '^([0-9]+(\\.[0-9]+)?)?$'), k as (select @p5::text as rodzaj, @p4 as nr_mag where exists (select from o)), " + Dokumenty +
                ", p as (insert into dokmag_pozycja (dokmag_id, art_id, ilosc, cena, nazwa, zmienil) select dk.dokmag_id, o.art_id, o.q::numeric, " +
                "coalesce(nullif(o.c, '')::numeric, o.cena_zakupu), o.nazwa, @p3 from o, dk) select x from l where x not in (select x from o)",
                nr_waluty, sposob_podsumowania, filia_id, uzyt_id, nr_magazynu, rodzaj, plik);
        }

        #endregion
    }
}

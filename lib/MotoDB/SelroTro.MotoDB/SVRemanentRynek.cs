using System;
using System.Data;
using System.Globalization;
using System.Linq;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Remanent (wydanie Rynek): migawki stanów, liczenie, podsumowania i dokumenty +R/-R.
    /// </summary>
    public class SVRemanentRynek
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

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
            lista_rezerwacji = _polaczenie.ZwrocWiersze("select d.numer, a.prefiks || '.' || a.indeks, p.ilosc from dokmag_pozycja p join dokument_magazynowy d using (dokmag_id) join artykul a using (art_id) where d.rodzaj = 'RZ' and d.status = 'N' and d.nr_mag = @p1 " +
                "and @p2 in (0, a.art_id) and " + FiltrArt + " order by 1", filtr, nr_magazynu, art_id_src);
            return _polaczenie.ZwrocWiersze("select a.prefiks || '.' || a.indeks, s.rs_id, s.stan, s.policzono" + OtwarteRS + "and @p2 in (0, a.art_id) and " + FiltrArt + " order by 1", filtr, nr_magazynu, art_id_src);
        }

        /// <summary>Nowa migawka artykułów filtru (art_id_src: jednego) spoza otwartych migawek, przy roznice_jeszcze_raz tylko różniących się (stare wiersze usuwa); zwraca prefiks.indeks|stan.</summary>
        public string[] PrzygotujDaneDoMigawkiRyn(int nr_magazynu, string filtr, bool roznice_jeszcze_raz, int uzyt_id, int filia_id, int art_id_src, bool zerowanie, bool komis, bool tylko_niezerowe, bool czesciowy, out string[] lista_uwag)
        {
            lista_uwag = new string[0];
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
            return (bool)_polaczenie.ZwrocWartosc("select exists (select 1 from remanent_snapshot s join remanent_migawka m using (mig_id) where m.zamknieta = 'N' and m.filia_id = @p0)", filia_id);
        }

        /// <summary>Usuwa wiersze otwartej migawki magazynu dodane w dniu data dla artykułów filtru (tylko_niepoliczone - niepoliczone).</summary>
        public bool UsunSnapshotRyn(int nr_magazynu, DateTime data, string filtr, bool tylko_niepoliczone)
        {
            return _polaczenie.WykonajPolecenie("delete from remanent_snapshot s using artykul a where a.art_id = s.art_id and" + Otwarta +
                "and s.data_dodania::date = @p2::date and (not @p3 or s.policzono is null) and " + FiltrArt, filtr, nr_magazynu, data, tylko_niepoliczone) > 0;
        }

        /// <summary>Strona migawki wg sort (indeks, nazwa, lokalizacja) od wartosc_sortu/rs_id (dol_gora: przed nią, ostatnia: koniec); tryb 1 policzone, 2 niepoliczone, 3 różnice.</summary>
        public string[] ZaladujSnapshotRyn(string sort, string wartosc_sortu, int rs_id, int rozmiar, int filia_id, int nr_magazynu, bool ostatnia, int tryb, string filtrMig, DateTime filtrData, bool tylko_niezerowe, bool dol_gora, string filtr, ref decimal[] lista_stanrez)
        {
            string kol = "coalesce(" + (sort == "nazwa" ? "a.nazwa" : sort == "lokalizacja" ? "s.lokalizacja" : "a.prefiks || '.' || a.indeks") + ", '')", kier = ostatnia || dol_gora ? " desc" : "";
            DataTable t = _polaczenie.ZwrocTabele("select rs_id, indeks, nazwa, stan, policzono, lokalizacja, login, uwagi, zerowanie, stan_rez from (" + KolumnyRS +
                ", " + kol + " k" + OtwarteRS + "and " + FiltrArt + FiltrMig + " and (not @p4 or s.stan <> 0) " +
                "and case @p5 when 1 then s.policzono is not null when 2 then s.policzono is null when 3 then coalesce(s.policzono, 0) <> s.stan else true end " +
                "and (@p6 or case when @p7 then (" + kol + ", s.rs_id) < (coalesce(@p8, ''), @p9) else (" + kol + ", s.rs_id) >= (coalesce(@p8, ''), @p9) end) " +
                "order by k" + kier + ", rs_id" + kier + " limit @p10) x order by k, rs_id", filtr, nr_magazynu, filtrMig, filtrData, tylko_niezerowe, tryb, ostatnia, dol_gora, wartosc_sortu, rs_id, rozmiar);
            lista_stanrez = t.Rows.Cast<DataRow>().Select(r => (decimal)r["stan_rez"]).ToArray();
            return t.Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)).ToArray();
        }

        /// <summary>Wiersze otwartej migawki, których policzona ilość różni się od stanu.</summary>
        public string[] ZaladujSnapshotTylkoRozniceRyn(string filtr, int nr_magazynu, string filtrMig, DateTime filtrData)
        {
            return _polaczenie.ZwrocWiersze(KolumnyRS + OtwarteRS + "and " + FiltrArt + FiltrMig + " and coalesce(s.policzono, 0) <> s.stan order by 2", filtr, nr_magazynu, filtrMig, filtrData);
        }

        /// <summary>rs_id artykułu w otwartej migawce magazynu (mig_id 0 - dowolnej); 0 gdy go nie ma.</summary>
        public int OdczytajRS_IDRyn(int art_id, int nr_magazynu, int mig_id)
        {
            return Convert.ToInt32(_polaczenie.ZwrocWartosc("select coalesce(max(s.rs_id), 0)" + OtwarteRS + "and s.art_id = @p0 and @p2 in (0, s.mig_id)", art_id, nr_magazynu, mig_id));
        }

        /// <summary>Blokuje artykuł w otwartej migawce: "" zablokowany dla uzyt_id, login innego blokującego, "-" brak w migawce.</summary>
        public string ZablokujArtykulWMigawceRyn(int nr_magazynu, int art_id, int uzyt_id)
        {
            return (string)_polaczenie.ZwrocWartosc("with u as (update remanent_snapshot s set blokada = @p2 where" + Otwarta + "and s.art_id = @p0 and coalesce(s.blokada, @p2) = @p2) select case when count(*) = 0 then '-' else coalesce(max((select login from uzytkownik where uzyt_id = s.blokada)) filter (where s.blokada <> @p2), '') end" +
                OtwarteRS + "and s.art_id = @p0", art_id, nr_magazynu, uzyt_id);
        }

        public void OdblokujArtykulSnapshotRyn(int rs_id)
        {
            _polaczenie.WykonajPolecenie("update remanent_snapshot set blokada = null where rs_id = @p0", rs_id);
        }

        /// <summary>Aktualny wiersz migawki; "" gdy go nie ma.</summary>
        public string OdswiezArtykulZMigawkiRyn(int rs_id)
        {
            return _polaczenie.ZwrocWiersze(KolumnyRS + " from remanent_snapshot s join artykul a on a.art_id = s.art_id where s.rs_id = @p0", rs_id).FirstOrDefault() ?? "";
        }

        /// <summary>Nowa lokalizacja artykułu w wierszu migawki i w stanie magazynu; 1 zapisano.</summary>
        public int UpdateLokalizacji(int art_id, int nr_magazynu, int uzyt_id, string lokalizacja, int rs_id)
        {
            return _polaczenie.WykonajPolecenie("with s as (update remanent_snapshot set lokalizacja = @p3 where rs_id = @p4) insert into stan_magazynowy (art_id, nr_mag, lokalizacja, uzyt_id) " +
                "values (@p0, @p1, @p3, @p2) on conflict (art_id, nr_mag) do update set lokalizacja = excluded.lokalizacja, uzyt_id = excluded.uzyt_id", art_id, nr_magazynu, uzyt_id, lokalizacja, rs_id);
        }

        /// <summary>Skan artykułu w otwartej migawce podnosi policzono; kod obcy lub nieznany idzie do remanent_bledny_kod. Zwraca "" albo komunikat.</summary>
        public string ZeskanujArtykulRyn(int art_id, int nr_magazynu, string kod, int ilosc, int uzyt_id, int filia_id, int? lok_id)
        {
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
            return _polaczenie.WykonajPolecenie("update remanent_snapshot s set policzono = @p2, uwagi = @p3, zerowanie = @p4 where" + Otwarta + "and s.art_id = @p0", art_id, nr_magazynu, stan, uwagi, zerowanie ? "T" : "N") > 0;
        }

        public DataTable ZaladujListeZeskanowanychRyn(int rs_id)
        {
            return _polaczenie.ZwrocTabele("select k.rskan_id, k.kod, k.ilosc, u.login, k.czas from remanent_skan k left join uzytkownik u on u.uzyt_id = k.uzyt_id where k.rs_id = @p0 order by k.rskan_id", rs_id);
        }

        /// <summary>Usuwa skan; policzona ilość jego wiersza migawki staje się stan_docelowy.</summary>
        public bool UsunPozycjeSkanRyn(int rskan_id, int art_id, int nr_magazynu, decimal stan_docelowy, int uzyt_id)
        {
            return _polaczenie.WykonajPolecenie("with d as (delete from remanent_skan where rskan_id = @p0 and art_id = @p1 returning rs_id) update remanent_snapshot set policzono = @p2 " +
                "where rs_id in (select rs_id from d)", rskan_id, art_id, stan_docelowy) > 0;
        }

        /// <summary>Ilość artykułu na otwartych rezerwacjach RZ magazynu.</summary>
        public decimal ZwrocStanRZDoRemRyn(int art_id, int nr_magazynu)
        {
            return (decimal)_polaczenie.ZwrocWartosc("select coalesce(sum(p.ilosc), 0) from dokmag_pozycja p join dokument_magazynowy d using (dokmag_id) where d.rodzaj = 'RZ' " +
                "and d.status = 'N' and d.nr_mag = @p1 and p.art_id = @p0", art_id, nr_magazynu);
        }

        /// <summary>Wiersze "prefiks.indeks|ilosc" (też ';', tabulator) ustawiają policzono w otwartej migawce; zwraca nieużyte.</summary>
        public string[] ImportujStanyRyn(string[] lista, int uzyt_id, int nr_magazynu)
        {
            return lista.Where(l =>
            {
                string[] p = l.Split('|', ';', '\t');
                decimal ilosc;
                return p.Length < 2 || !decimal.TryParse(p[1].Trim().Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out ilosc) ||
                    _polaczenie.WykonajPolecenie("update remanent_snapshot s set policzono = @p2 from artykul a where a.art_id = s.art_id and" + Otwarta + "and a.prefiks || '.' || a.indeks = @p0", p[0].Trim(), nr_magazynu, ilosc) == 0;
            }).ToArray();
        }
        #endregion
    }
}

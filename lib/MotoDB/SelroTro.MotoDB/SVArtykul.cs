using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Artykuły (prefiks.indeks), ich ceny dla kontrahenta, stany, kody kreskowe i powiązania.
    /// </summary>
    public class SVArtykul
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        /// <summary>
        /// Jednostki miary: "nr_jm|jm|domyslna|aktywna".
        /// </summary>
        public string[] ZwrocSlownikJednostkiMiar()
        {
            return _polaczenie.ZwrocTabele("select nr_jm || '|' || jm || '|' || domyslna || '|' || aktywna from jednostka_miary order by jm")
                .Rows.Cast<DataRow>().Select(w => w[0].ToString()).ToArray();
        }

        #region Lista, wyszukiwanie i utrzymanie artykułów

        /// <summary>
        /// Kolejne pola ListaInsert / ListaUpdate artykułu; poza PolaTekstoweArtykulu liczby (z kropką lub przecinkiem, puste - null).
        /// </summary>
        private static readonly string[] PolaArtykulu =
        {
            "nazwa", "nr_jm", "nr_stawki", "cena_zbytu", "nr_waluty_zbytu", "cena_zakupu", "taryfa_celna", "kod_kraju", "manager_id", "aktywny", "rot_id"
        };

        private static readonly string[] PolaTekstoweArtykulu = { "nazwa", "taryfa_celna", "kod_kraju", "aktywny" };

        private static readonly string[] KolumnySortowaniaArtykulow = { "art_id", "prefiks", "indeks", "nazwa" };

        /// <summary>
        /// Kolumny, których wartość podaje OdwolajSieDoArtykuluNaPodstawieKoduKreskowego.
        /// </summary>
        private static readonly string[] KolumnyFiltraArtykulu = { "prefiks", "indeks", "nazwa", "taryfa_celna", "kod_kraju" };

        /// <summary>
        /// Ruch na artykule @p0: niezerowy stan w którymś magazynie.
        /// </summary>
        private const string RuchNaArtykule = "exists (select 1 from stan_magazynowy where art_id = @p0 and stan <> 0)";

        /// <summary>
        /// Strona artykułów (wiersze jak Wiersze, rozmiar wierszy) za (kierunek) albo przed wierszem o wartości sortowania wartosc_sort
        /// i numerze art_id; bez tej wartości pierwsza strona, z ostatnia - ostatnia. filtr - fragment prefiksu.indeksu lub nazwy,
        /// FTS_filtr - każde jego słowo, tylko_niezerowe - stan w magazynie nrMag (&lt;= 0 - wszystkich) większy od zera,
        /// nowoscIleDniOdZalozenia - założone w ostatnich tylu dniach.
        /// </summary>
        public string[] ZwrocArtykuly(int art_id, int kontrId, char ujemny_rabat, string sort, string wartosc_sort, bool Tylko_aktywny, int rozmiar,
            int waluta, int waluta_domyslna, int nrMag, bool zaladujCene, Dictionary<string, decimal> przeliczniki, Dictionary<decimal, decimal> kursyExportowe,
            Dictionary<decimal, decimal> kursyDetaliczne, bool tylko_niezerowe, bool zwrocStanMP, string prefiks, bool ostatnia, string filtr, bool kierunek,
            string FTS_filtr, Ogolne.Global.TrybFiltrowaniaDanych tryb, int? nowoscIleDniOdZalozenia)
        {
            string kolumna = KolumnySortowaniaArtykulow.Contains(sort) ? sort : "art_id";
            string wyrazenie = kolumna == "art_id" ? "a.art_id" : "coalesce(a." + kolumna + ", '')";
            bool odKonca = ostatnia || !kierunek;
            bool odWiersza = !ostatnia && !string.IsNullOrEmpty(wartosc_sort);
            List<string> strona = Wiersze(
                "where (not @p2 or a.aktywny = 'T') and (not @p3 or coalesce((select sum(s.stan) from stan_magazynowy s where s.art_id = a.art_id and (@p1 <= 0 or s.nr_mag = @p1)), 0) > 0) " +
                "and (coalesce(@p4, '') = '' or a.prefiks = @p4) and (a.prefiks || '.' || a.indeks || ' ' || coalesce(a.nazwa, '')) ilike '%' || coalesce(@p5, '') || '%' " +
                "and not exists (select 1 from regexp_split_to_table(coalesce(@p6, ''), '\\s+') s where s <> '' and a.prefiks || '.' || a.indeks || ' ' || coalesce(a.nazwa, '') not ilike '%' || s || '%') " +
                "and (not @p7 or a.nowy = 'T') and (@p8::int is null or a.data_utworzenia >= current_date - @p8::int) " +
                (odWiersza ? "and (" + wyrazenie + ", a.art_id) " + (kierunek ? ">" : "<") + " (@p9, @p10) " : "") +
                "order by " + wyrazenie + (odKonca ? " desc" : "") + ", a.art_id" + (odKonca ? " desc" : "") + " limit @p11",
                kontrId, ujemny_rabat, waluta, waluta_domyslna, nrMag, zaladujCene, zwrocStanMP, przeliczniki, kursyExportowe, kursyDetaliczne,
                Tylko_aktywny, tylko_niezerowe, prefiks, filtr, FTS_filtr, tryb == Ogolne.Global.TrybFiltrowaniaDanych.Nowosci, nowoscIleDniOdZalozenia,
                kolumna == "art_id" ? (object)(odWiersza ? int.Parse(wartosc_sort) : 0) : wartosc_sort, art_id, rozmiar).ToList();
            if (odKonca)
                strona.Reverse();
            return strona.ToArray();
        }

        /// <summary>
        /// Artykuły według filtra (tryb 0 - fragment prefiksu.indeksu lub nazwy, inny - każde słowo filtra), posortowane po pole_sort.
        /// </summary>
        public string[] ZwrocArtykulySzukaj(int kontrId, string filtr, char ujemny_rabat, string pole_sort, bool tylko_aktywne, int waluta, int waluta_domyslna,
            int nrMag, bool zaladujCeny, int tryb, Dictionary<string, decimal> przeliczniki, Dictionary<decimal, decimal> kursyExportowe,
            Dictionary<decimal, decimal> kursyDetaliczne, bool zwrocStanMP, bool tylko_niezerowe)
        {
            return ZwrocArtykuly(0, kontrId, ujemny_rabat, pole_sort, null, tylko_aktywne, int.MaxValue, waluta, waluta_domyslna, nrMag, zaladujCeny, przeliczniki,
                kursyExportowe, kursyDetaliczne, tylko_niezerowe, zwrocStanMP, null, false, tryb == 0 ? filtr : null, true, tryb == 0 ? null : filtr,
                Ogolne.Global.TrybFiltrowaniaDanych.Wszystkie, null);
        }

        /// <summary>
        /// Artykuły prefiksu ("art_id|prefiks|indeks|nazwa|stan") ze stanem w magazynie nr_magazynu; tylko_reg - tylko regenerowane.
        /// </summary>
        public string[] ZaladujArtykulyStany(string prefiks, bool tylko_reg, int nr_magazynu)
        {
            return Lista(
                "select a.art_id || '|' || a.prefiks || '|' || a.indeks || '|' || coalesce(a.nazwa, '') || '|' || coalesce(s.stan, 0) from artykul a " +
                "left join stan_magazynowy s on s.art_id = a.art_id and s.nr_mag = @p2 where a.prefiks = @p0 and (not @p1 or a.regeneracja = 'T') order by a.indeks",
                prefiks, tylko_reg, nr_magazynu);
        }

        /// <summary>
        /// Wiersze (jak Wiersze, z ceną zbytu w walucie domyślnej) artykułów z listy "prefiks.indeks" w jej kolejności; nieznane pomija.
        /// </summary>
        public string[] ZwrocDaneArtykulu(string[] lista)
        {
            int waluta = new SVKursyWalut().ZwrocWaluteDomyslna();
            return Wiersze("where a.prefiks || '.' || a.indeks = any(@p2) order by array_position(@p2, a.prefiks || '.' || a.indeks)",
                0, 'N', waluta, waluta, 0, true, false, null, null, null, (object)lista);
        }

        /// <summary>
        /// "art_id|prefiks|indeks|nazwa" artykułów o podanych numerach.
        /// </summary>
        public string[] GetArticlesShortInfo(int[] artIds)
        {
            return Lista("select art_id || '|' || prefiks || '|' || indeks || '|' || coalesce(nazwa, '') from artykul where art_id = any(@p0) order by art_id", artIds);
        }

        /// <summary>
        /// Pozycje listy "prefiks.indeks", których nie ma wśród artykułów.
        /// </summary>
        public string[] WeryfikujListeArtykulow(string[] lista)
        {
            return Lista("select x from unnest(@p0) with ordinality u(x, n) where not exists (select 1 from artykul a where a.prefiks || '.' || a.indeks = x) order by n",
                (object)lista);
        }

        /// <summary>
        /// Wiersz artykułu (jak Wiersze) z ceną dla kontrahenta w walucie waluta; null, gdy go nie ma.
        /// </summary>
        public string ZwrocArtykul(int idArt, int kontrId, int waluta, bool zaladujCeny, int nrMag, bool zwrocStanMP)
        {
            return Wiersze("where a.art_id = @p2", kontrId, 'N', waluta, new SVKursyWalut().ZwrocWaluteDomyslna(), nrMag, zaladujCeny, zwrocStanMP, null, null, null, idArt)
                .FirstOrDefault();
        }

        public string ZwrocArtykul(string prefiks_indeks, int kontrId, int waluta, bool zaladujCeny, int nrMag, bool zwrocStanMP)
        {
            return Wiersze("where a.prefiks || '.' || a.indeks = @p2", kontrId, 'N', waluta, new SVKursyWalut().ZwrocWaluteDomyslna(), nrMag, zaladujCeny, zwrocStanMP,
                null, null, null, prefiks_indeks).FirstOrDefault();
        }

        /// <summary>
        /// Wiersz tabeli artykul (nowy wiersz pustej tabeli, gdy artykułu nie ma).
        /// </summary>
        public DataRow ZwrocArtykulId(int idArt)
        {
            return Wiersz(_polaczenie.ZwrocTabele("select * from artykul where art_id = @p0", idArt));
        }

        public DataRow ZwrocWierszArtykulu(string prefiks, string indeks)
        {
            return Wiersz(_polaczenie.ZwrocTabele("select * from artykul where prefiks = @p0 and indeks = @p1", prefiks, indeks));
        }

        /// <summary>
        /// "art_id|prefiks|indeks|nazwa" artykułu albo null.
        /// </summary>
        public string DajArtykul(decimal id_artykulu)
        {
            return GetArticlesShortInfo(new[] { (int)id_artykulu }).FirstOrDefault();
        }

        public Dtos.SimpleArticleDto ZwrocArtykulKodKreskowy(string kod)
        {
            return ProstyArtykul("join kod_kreskowy k on k.art_id = a.art_id where k.kod = @p0", kod);
        }

        public Dtos.SimpleArticleDto ZwrocArtykulNaPodstawieSymbolu(string symbol, int kontrID)
        {
            return ProstyArtykul("join artykul_dostawca d on d.art_id = a.art_id where d.symbol = @p0 and d.kontr_id = @p1", symbol, kontrID);
        }

        public Dtos.SimpleArticleDto ZwrocArtykulNaPodstawiePrefiksuIndeksu(string prefiks_index)
        {
            return ProstyArtykul("where a.prefiks || '.' || a.indeks = @p0", prefiks_index);
        }

        /// <summary>
        /// Ceny zakupu i zbytu oraz stan w magazynie nrMag (&lt;= 0 - we wszystkich) artykułu "prefiks.indeks"; null, gdy go nie ma.
        /// </summary>
        public Dtos.ArticleForMarginDto ZwrocArtykulDlaMarzy(string prefiks_indeks, int nrMag)
        {
            return _polaczenie.ZwrocTabele(
                "select art_id, cena_zakupu, cena_zbytu, nr_waluty_zbytu, coalesce((select sum(s.stan) from stan_magazynowy s where s.art_id = a.art_id " +
                "and (@p1 <= 0 or s.nr_mag = @p1)), 0) as stan from artykul a where a.prefiks || '.' || a.indeks = @p0", prefiks_indeks, nrMag).Rows.Cast<DataRow>()
                .Select(w => new Dtos.ArticleForMarginDto { Id = (int)w["art_id"], PurchasePrice = (decimal)w["cena_zakupu"], SalePrice = (decimal)w["cena_zbytu"],
                    SaleCurrency = (int)w["nr_waluty_zbytu"], Stock = (decimal)w["stan"] }).FirstOrDefault();
        }

        /// <summary>
        /// Stany artykułu "nr_mag|nazwa magazynu|stan" w kolejnych magazynach.
        /// </summary>
        public string[] ZwrocDaneMagazynowe(int idArt)
        {
            return Lista("select s.nr_mag || '|' || coalesce(m.nazwa, '') || '|' || s.stan from stan_magazynowy s left join magazyn m on m.nr_mag = s.nr_mag " +
                "where s.art_id = @p0 order by s.nr_mag", idArt);
        }

        /// <summary>
        /// Symbol artykułu u dostawcy idKontr albo null.
        /// </summary>
        public string ZwrocSymbol(int idKontr, int idArt)
        {
            return (string)_polaczenie.ZwrocWartosc("select symbol from artykul_dostawca where kontr_id = @p0 and art_id = @p1 order by symbol limit 1", idKontr, idArt);
        }

        /// <summary>
        /// Jak ZwrocArtId(prefiks, indeks), ale artykuły prefiksu MBIZ pomija (-1).
        /// </summary>
        public int ZwrocArtykulIdMBIZ(string prefiks, string indeks)
        {
            return prefiks == "MBIZ" ? -1 : ZwrocArtId(prefiks, indeks);
        }

        /// <summary>
        /// Numer artykułu o prefiksie i indeksie; -1, gdy go nie ma.
        /// </summary>
        public int ZwrocArtId(string prefiks, string indeks)
        {
            return IdArtykulu("select art_id from artykul where prefiks = @p0 and indeks = @p1", prefiks, indeks);
        }

        /// <summary>
        /// Numer artykułu o kodzie kreskowym; -1, gdy go nie ma.
        /// </summary>
        public int ZwrocArtId(string kodKreskowy)
        {
            return IdArtykulu("select art_id from kod_kreskowy where kod = @p0", kodKreskowy);
        }

        public int GetArticleId(string prefix, string index)
        {
            return ZwrocArtId(prefix, index);
        }

        public string GetArticleName(string prefix, string index)
        {
            return (string)_polaczenie.ZwrocWartosc("select nazwa from artykul where prefiks = @p0 and indeks = @p1", prefix, index);
        }

        /// <summary>
        /// Numer artykułu o kodzie kreskowym kod (typu typ; pusty - dowolnego) i wartość jego kolumny kolumna (spoza KolumnyFiltraArtykulu -
        /// indeks); (0, ""), gdy kodu nie ma.
        /// </summary>
        public System.Tuple<int, string> OdwolajSieDoArtykuluNaPodstawieKoduKreskowego(string typ, string kod, string kolumna)
        {
            DataRow w = _polaczenie.ZwrocTabele("select a.art_id, coalesce(a." + (KolumnyFiltraArtykulu.Contains(kolumna) ? kolumna : "indeks") + ", '') " +
                "from artykul a join kod_kreskowy k on k.art_id = a.art_id where k.kod = @p0 and (coalesce(@p1, '') = '' or k.typ = @p1)", kod, typ).Rows.Cast<DataRow>().FirstOrDefault();
            return w == null ? System.Tuple.Create(0, "") : System.Tuple.Create((int)w[0], (string)w[1]);
        }

        /// <summary>
        /// Imię i nazwisko (bez nich login) użytkownika, który założył artykuł; "", gdy nieznany.
        /// </summary>
        public string ZwrocArtykulUtworzyl(int art_id)
        {
            return System.Convert.ToString(_polaczenie.ZwrocWartosc("select coalesce(nullif(concat_ws(' ', u.imie, u.nazwisko), ''), u.login) " +
                "from artykul a join uzytkownik u on u.uzyt_id = a.uzyt_id where a.art_id = @p0", art_id));
        }

        /// <summary>
        /// Zakłada artykuł prefiks.indeks z polami ListaInsert (PolaArtykulu) jako nowy założony przez uzyt_id, a przy kontr_id &gt; 0 i
        /// cena_Spec &gt; 0 z ceną specjalną kontrahenta. Zwraca 'I' (art_id - nowy numer), 'O' (już jest; art_id - jego numer), 'B' (prefiksu
        /// nie ma w słowniku prefiks) albo '?' (nie da się zapisać, np. zła wartość pola lub brak kropki).
        /// </summary>
        public char ZapiszArtykul(List<string> ListaInsert, string prefiks_indeks, decimal cena_Spec, System.DateTime cena_spec_dataod,
            System.DateTime cena_spec_datado, int kontr_id, int uzyt_id, ref int art_id)
        {
            string[] pola = PolaArtykulu.Take(ListaInsert.Count).ToArray(), pi = prefiks_indeks.Split(new[] { '.' }, 2);
            try
            {
                string[] wynik = ((string)_polaczenie.ZwrocWartosc(
                    "with n as (insert into artykul (prefiks, indeks, uzyt_id" + string.Concat(pola.Select(p => ", " + p)) + ") select @p0, @p1, @p2" +
                    string.Concat(pola.Select((p, i) => ", " + WartoscArtykulu(p, i + 7))) + " where exists (select 1 from prefiks where prefiks = @p0) " +
                    "on conflict (prefiks, indeks) do nothing returning art_id), " +
                    "c as (insert into cena_specjalna (art_id, kontr_id, cena, data_od, data_do) select art_id, @p3, @p4, @p5, @p6 from n where @p3 > 0 and @p4 > 0) " +
                    "select coalesce((select art_id || '|I' from n), (select art_id || '|O' from artykul where prefiks = @p0 and indeks = @p1), '-1|B')",
                    new object[] { pi[0], pi.ElementAtOrDefault(1), uzyt_id, kontr_id, cena_Spec, cena_spec_dataod, cena_spec_datado }.Concat(ListaInsert).ToArray())).Split('|');
                art_id = int.Parse(wynik[0]);
                return wynik[1][0];
            }
            catch (Npgsql.PostgresException)
            {
                return '?';
            }
        }

        /// <summary>
        /// Zmienia pola artykułu (ListaUpdate jak PolaArtykulu), z sprawdzPrefInd także jego prefiks.indeks, o ile record_update to wciąż
        /// jego wersja (każda zmiana ją zwiększa); uzyt_id zapisuje jako zmieniającego. Przy kontr_id &gt; 0 zapisuje cenę specjalną
        /// cena_Spec &gt; 0, a wyzerowaną (cena_spec_przedZmiana &gt; 0) usuwa. Zwraca 'T', 'O' (nowy prefiks.indeks zajęty), 'B' (prefiksu
        /// nie ma w słowniku) albo '?' (brak artykułu, zmieniony w międzyczasie albo zła wartość).
        /// </summary>
        public char AktualizujArtykul(List<string> ListaUpdate, string prefiks_indeks, bool sprawdzPrefInd, int art_id, decimal cena_Spec,
            System.DateTime cena_spec_dataod, System.DateTime cena_spec_datado, int kontr_id, int record_update, int uzyt_id, decimal cena_spec_przedZmiana)
        {
            string[] pi = (sprawdzPrefInd ? prefiks_indeks : "").Split(new[] { '.' }, 2);
            try
            {
                return ((string)_polaczenie.ZwrocWartosc(
                    "with z as (update artykul set record_update = record_update + 1, zmienil = @p2" + (sprawdzPrefInd ? ", prefiks = @p3, indeks = @p4" : "") +
                    string.Concat(PolaArtykulu.Take(ListaUpdate.Count).Select((p, i) => ", " + p + " = " + WartoscArtykulu(p, i + 11))) +
                    " where art_id = @p0 and record_update = @p1 and (not @p5 or exists (select 1 from prefiks where prefiks = @p3)) returning art_id), " +
                    "c as (insert into cena_specjalna (art_id, kontr_id, cena, data_od, data_do) select art_id, @p6, @p7, @p8, @p9 from z where @p6 > 0 and @p7 > 0 " +
                    "on conflict (art_id, kontr_id) do update set cena = excluded.cena, data_od = excluded.data_od, data_do = excluded.data_do), " +
                    "u as (delete from cena_specjalna where art_id in (select art_id from z) and kontr_id = @p6 and @p7 <= 0 and @p10 > 0) " +
                    "select case when exists (select 1 from z) then 'T' when @p5 and not exists (select 1 from prefiks where prefiks = @p3) then 'B' else '?' end",
                    new object[] { art_id, record_update, uzyt_id, pi[0], pi.ElementAtOrDefault(1), sprawdzPrefInd, kontr_id, cena_Spec, cena_spec_dataod,
                        cena_spec_datado, cena_spec_przedZmiana }.Concat(ListaUpdate).ToArray()))[0];
            }
            catch (Npgsql.PostgresException e)
            {
                return e.SqlState == "23505" ? 'O' : '?';
            }
        }

        /// <summary>
        /// Usuwa artykuł bez ruchu (SprawdzRuchNaArtykule) razem z jego stanami, kodami, symbolami dostawców i cenami specjalnymi.
        /// </summary>
        public bool UsunArtykul(int art_id)
        {
            return _polaczenie.WykonajPolecenie("delete from artykul where art_id = @p0 and not " + RuchNaArtykule, art_id) > 0;
        }

        /// <summary>
        /// Czy artykuł ma ruch: niezerowy stan w którymś magazynie.
        /// </summary>
        public bool SprawdzRuchNaArtykule(int art_id)
        {
            return (bool)_polaczenie.ZwrocWartosc("select " + RuchNaArtykule, art_id);
        }

        public bool AktualizujTaryfeCelna(int[] art_id, string taryfa)
        {
            return _polaczenie.WykonajPolecenie("update artykul set taryfa_celna = @p1 where art_id = any(@p0)", art_id, taryfa) > 0;
        }

        public bool AktualizujKodKraju(int[] art_id, string kod)
        {
            return _polaczenie.WykonajPolecenie("update artykul set kod_kraju = @p1 where art_id = any(@p0)", art_id, kod) > 0;
        }

        /// <summary>
        /// Zapisuje ceny zbytu z wierszy "art_id|cena|nr_waluty" (pusta waluta - bez zmiany) jako zmienione przez uzyt_id; true, gdy
        /// zmieniono każdy wiersz listy.
        /// </summary>
        public bool ZapiszCeneZbytu(string[] listaCenZbytu, int uzyt_id)
        {
            return _polaczenie.WykonajPolecenie(
                "update artykul a set cena_zbytu = replace(split_part(x, '|', 2), ',', '.')::numeric, nr_waluty_zbytu = coalesce(nullif(split_part(x, '|', 3), '')::int, " +
                "a.nr_waluty_zbytu), zmienil = @p1 from unnest(@p0) x where a.art_id = split_part(x, '|', 1)::int", listaCenZbytu, uzyt_id) == listaCenZbytu.Length;
        }

        private static string WartoscArtykulu(string pole, int nr)
        {
            return PolaTekstoweArtykulu.Contains(pole) ? "@p" + nr : "nullif(replace(@p" + nr + ", ',', '.'), '')::numeric";
        }

        private static DataRow Wiersz(DataTable tabela)
        {
            return tabela.Rows.Count > 0 ? tabela.Rows[0] : tabela.NewRow();
        }

        private Dtos.SimpleArticleDto ProstyArtykul(string warunek, params object[] parametry)
        {
            return _polaczenie.ZwrocTabele("select a.art_id, a.prefiks, a.indeks, a.nazwa from artykul a " + warunek + " order by a.art_id limit 1", parametry)
                .Rows.Cast<DataRow>().Select(w => new Dtos.SimpleArticleDto { Id = (int)w["art_id"], Prefix = (string)w["prefiks"], Index = (string)w["indeks"],
                    Name = w["nazwa"] as string }).FirstOrDefault();
        }

        private int IdArtykulu(string sql, params object[] parametry)
        {
            return System.Convert.ToInt32(_polaczenie.ZwrocWartosc(sql, parametry) ?? -1);
        }

        private string[] Lista(string sql, params object[] parametry)
        {
            return _polaczenie.ZwrocTabele(sql, parametry).Rows.Cast<DataRow>().Select(w => w[0].ToString()).ToArray();
        }

        #endregion

        #region Wiersze artykułów

        /// <summary>
        /// Kolumny wiersza artykułu; @p0 - kontrahent cen, @p1 - magazyn stanu (&lt;= 0 - wszystkie), dalsze parametry od @p2.
        /// </summary>
        private const string KolumnyWiersza =
            "select a.art_id, a.prefiks, a.indeks, a.nazwa, j.jm, v.procent as vat, a.cena_zbytu, a.nr_waluty_zbytu, a.aktywny, " +
            "coalesce((select sum(s.stan) from stan_magazynowy s where s.art_id = a.art_id and (@p1 <= 0 or s.nr_mag = @p1)), 0) as stan, m.stan as stan_mp, " +
            "(select c.cena from cena_specjalna c where c.art_id = a.art_id and c.kontr_id = @p0 and current_date between c.data_od and c.data_do) as cena_spec, " +
            "(select r.rabat from kontrahent_rabat r where r.kontr_id = @p0 and r.baza = a.nr_grupy) as rabat " +
            "from artykul a left join jednostka_miary j on j.nr_jm = a.nr_jm left join stawka_vat v on v.nr_stawki = a.nr_stawki left join stan_mp m on m.art_id = a.art_id ";

        /// <summary>
        /// Wiersze "art_id|prefiks|indeks|nazwa|jm|vat|cena|stan|stan_mp|aktywny" artykułów spełniających warunek (SQL po
        /// KolumnyWiersza, z parametrami od @p2). Cena (gdy zaladujCene) to cena specjalna kontrahenta albo cena zbytu razy
        /// przelicznik prefiksu pomniejszona o rabat kontrahenta w grupie artykułu (ujemny rabat tylko przy ujemny_rabat 'T'),
        /// przeliczona z waluty zbytu na walutę waluta kursem detalicznym (gdy waluta jest domyślna) albo eksportowym; słowniki
        /// null są czytane z SVCeny. stan_mp tylko przy zwrocStanMP.
        /// </summary>
        internal string[] Wiersze(string warunek, int kontrId, char ujemny_rabat, int waluta, int waluta_domyslna, int nrMag, bool zaladujCene,
            bool zwrocStanMP, Dictionary<string, decimal> przeliczniki, Dictionary<decimal, decimal> kursyExportowe, Dictionary<decimal, decimal> kursyDetaliczne,
            params object[] parametry)
        {
            SVCeny ceny = new SVCeny();
            przeliczniki = przeliczniki ?? ceny.ZwrocPrzelicznikiPrefiks();
            Dictionary<decimal, decimal> kursy = waluta == waluta_domyslna ? kursyDetaliczne ?? ceny.ZwrocKursyDetaliczneDlaWalutySl() : kursyExportowe ?? ceny.ZwrocKursyExportoweDlaWalutySl();
            decimal Kurs(int nr) => nr == waluta_domyslna || !kursy.ContainsKey(nr) ? 1 : kursy[nr];
            return _polaczenie.ZwrocTabele(KolumnyWiersza + warunek, new object[] { kontrId, nrMag }.Concat(parametry).ToArray()).Rows.Cast<DataRow>().Select(w =>
            {
                decimal rabat = w["rabat"] as decimal? ?? 0, przelicznik;
                if (rabat < 0 && ujemny_rabat != 'T')
                    rabat = 0;
                decimal cena = w["cena_spec"] as decimal? ?? (decimal)w["cena_zbytu"] * (przeliczniki.TryGetValue((string)w["prefiks"], out przelicznik) ? przelicznik : 1) * (100 - rabat) / 100;
                cena = System.Math.Round(cena * Kurs((int)w["nr_waluty_zbytu"]) / Kurs(waluta), 2);
                return string.Join("|", w["art_id"], w["prefiks"], w["indeks"], w["nazwa"], w["jm"], w["vat"], zaladujCene ? cena.ToString("0.00", CultureInfo.InvariantCulture) : "",
                    ((decimal)w["stan"]).ToString(CultureInfo.InvariantCulture), zwrocStanMP ? w["stan_mp"].ToString() : "", w["aktywny"]);
            }).ToArray();
        }

        #endregion
    }
}

/*
 * Moves data in and out of the database for exports, imports and external accounting tools.
 * Dictionaries come back as '|'-joined rows via Slownik. Row imports go through Importuj, which
 * fills a SQL template, runs it per input row with field names and values as parallel arrays, and
 * collects a message for every row not saved. The substitute and location imports instead send the
 * whole list as one array, and a single statement returns the rows it could not match. Accounting
 * exports reuse SVRaport.Netto and SVRaport.Pozycje, passing the period as @p0 and @p1.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelroTro.MotoCls.WierzytelnosciAgregacja;
using SelroTro.MotoDB.Dtos;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Importy i eksporty danych (słowniki, dane podstawowe, zamienniki, lokalizacje, systemy zewnętrzne).
    /// </summary>
    public class SVImportEksport
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        #region Eksport tabel, słowniki importu, dane podstawowe, zamienniki, kontrahenci, lokalizacje

        /// <summary>Kolumny tabeli (column_name, data_type).</summary>
        public DataTable ZwrocKolumny(string tabela)
        {
            // Only the public schema is searched; an unknown table gives an empty result.
            return _polaczenie.ZwrocTabele("select column_name, data_type from information_schema.columns where table_schema = 'public' and table_name = @p0 order by ordinal_position", tabela);
        }

        /// <summary>Podane kolumny tabeli z warunkiem WHERE klienta (SQL wykonywany tak, jak przyszedł).</summary>
        public DataTable ZwrocDaneDoExportu(string tabela, string kolumny, string warunek)
        {
            // An empty or whitespace-only warunek drops the WHERE clause, so every row is
            // exported.
            return _polaczenie.ZwrocTabele("select " + kolumny + " from " + tabela + (string.IsNullOrWhiteSpace(warunek) ? "" : " where " + warunek));
        }

        /// <summary>Słownik "klucz|nazwa", odwrócony "nazwa|klucz".</summary>
        private string[] Slownik(bool odwrocony, string klucz, string nazwa, string zrodlo)
        {
            // Ordering is by the first selected column, which is the name when reversed: currency
            // rows read '1|EUR', or 'EUR|1' reversed. zrodlo may carry its own WHERE because it
            // comes before ORDER BY.
            return _polaczenie.ZwrocWiersze("select " + (odwrocony ? nazwa + ", " + klucz : klucz + ", " + nazwa) + " from " + zrodlo + " order by 1");
        }

        public string[] DajSlownikWaluty(bool slownikOdwrocony) { return Slownik(slownikOdwrocony, "nr_waluty", "symbol", "waluta"); }

        public string[] DajSlownikStawkiVAT(bool slownikOdwrocony) { return Slownik(slownikOdwrocony, "nr_stawki", "procent", "stawka_vat"); }

        /// <summary>Grupy rabatowe; parentNot0 - bez grupy 0.</summary>
        public string[] DajSlownikGrupyRabatowe(bool slownikOdwrocony, bool parentNot0) { return Slownik(slownikOdwrocony, "baza", "nazwa", "baza_rabatowa" + (parentNot0 ? " where baza <> 0" : "")); }

        public string[] DajSlownikPodgrupyRabatowe(bool slownikOdwrocony) { return Slownik(slownikOdwrocony, "id", "nazwa", "podgrupa_rabatowa"); }

        public string[] DajSlownikJednostkiMiary(bool slownikOdwrocony) { return Slownik(slownikOdwrocony, "nr_jm", "jm", "jednostka_miary"); }

        public string[] DajSlownikSposobyPlatnosci(bool slownikOdwrocony) { return Slownik(slownikOdwrocony, "sposob_plat_id", "nazwa", "sposob_platnosci"); }

        public string[] DajSlownikKontrahentow(bool slownikOdwrocony) { return Slownik(slownikOdwrocony, "kontr_id", "skrot", "kontrahent"); }

        public string[] DajSlownikUzytkownikow(bool slownikOdwrocony) { return Slownik(slownikOdwrocony, "uzyt_id", "login", "uzytkownik"); }

        public string[] DajSlownikFilie(bool slownikOdwrocony) { return Slownik(slownikOdwrocony, "filia_id", "skrot", "filia"); }

        /// <summary>Kody GTU artykułów: "kod|opis".</summary>
        public string[] DajSlownikGtuArtykul(bool slownikOdwrocony) { return Slownik(slownikOdwrocony, "kod", "opis", "gtu_definicja where rodzaj = 'A' and data_usuniecia is null"); }

        /// <summary>
        /// Article and customer colours share znacznik_koloru and are told apart by rodzaj 'A' or
        /// 'K'.
        /// </summary>
        public string[] DajSlownikKolorArtykul(bool slownikOdwrocony) { return Slownik(slownikOdwrocony, "id_color", "opis", "znacznik_koloru where rodzaj = 'A'"); }

        public string[] DajSlownikKolorKontrahent(bool slownikOdwrocony) { return Slownik(slownikOdwrocony, "id_color", "opis", "znacznik_koloru where rodzaj = 'K'"); }

        /// <summary>
        /// Wykonuje sql dla każdego wiersza "w1|w2|…" (@p0 pola, @p1 wartości, puste jako null; w sql {0} pola bez prefiks/indeks,
        /// {1} "r.pole", {2} "excluded.pole"); zwraca "wiersz: błąd" dla niezapisanych.
        /// </summary>
        private string[] Importuj(string sql, string[] pola, string[] wiersze, string[] opisy, params object[] dalsze)
        {
            // prefiks and indeks are left out of the substituted lists because the artykul
            // templates name those columns themselves; they still travel in @p0 and @p1.
            var k = pola.Except(new[] { "prefiks", "indeks" });
            // With pola {prefiks, indeks, nazwa, cena_zbytu}, {0} is 'nazwa,cena_zbytu', {1}
            // 'r.nazwa,r.cena_zbytu' and {2} 'excluded.nazwa,excluded.cena_zbytu'. Any other
            // placeholder must already be replaced, because only three arguments are passed.
            sql = string.Format(sql, string.Join(",", k), string.Join(",", k.Select(p => "r." + p)), string.Join(",", k.Select(p => "excluded." + p)));
            // Messages start with opisy[i] when opisy is given, otherwise with the row text, so
            // opisy must line up with wiersze.
            var bledy = new List<string>();
            // Each row is its own statement with no shared transaction, so rows already saved stay
            // saved when a later row fails.
            for (int i = 0; i < wiersze.Length; i++)
                try
                {
                    // @p0 gets all field names and @p1 this row's '|'-split values, with empty
                    // ones as null; dalsze follow as @p2, @p3, …. A row with a different field
                    // count makes json_object fail, and that error message is kept. Zero affected
                    // rows, from a skipped conflict or an update matching nothing, counts as 'nie
                    // zapisano'.
                    if (_polaczenie.WykonajPolecenie(sql, new object[] { pola, wiersze[i].Split('|').Select(w => w == "" ? null : w).ToArray() }.Concat(dalsze).ToArray()) == 0)
                        bledy.Add((opisy ?? wiersze)[i] + ": nie zapisano");
                }
                catch (Exception e) { bledy.Add((opisy ?? wiersze)[i] + ": " + e.Message); }
            return bledy.ToArray();
        }

        /// <summary>
        /// {3} is replaced with the table name before formatting. The table's record type makes
        /// json_populate_record cast each text value to the column's type, ignore unknown keys and
        /// leave unnamed columns null.
        /// </summary>
        private const string Rekord = " from json_populate_record(null::{3}, json_object(@p0, @p1)) r";
        private const string HistoriaKontrahenta = " returning t.kontr_id, s) insert into kontrahent_hist (kontr_id, uzyt_id, kolumna, wartosc_stara, wartosc_nowa) select kontr_id, @p2, k, s->>k, v from n, unnest(@p0, @p1) x(k, v)";

        /// <summary>Grupy rabatowe "baza|nazwa".</summary>
        public string[] ImportGrupRabatowych(string[] listaGrupRabatowych, bool nadpiszIstniejace, int uzytId)
        {
            // With nadpiszIstniejace false, an existing baza is skipped and reported as not saved.
            return Importuj("insert into baza_rabatowa ({0}) select {1}" + Rekord.Replace("{3}", "baza_rabatowa") + " on conflict (baza) do " + (nadpiszIstniejace ? "update set ({0}) = row({2})" : "nothing"),
                new[] { "baza", "nazwa" }, listaGrupRabatowych, null);
        }

        /// <summary>Nowi kontrahenci (istniejący skrót: nadpisany albo pominięty), pola zapisane w kontrahent_hist.</summary>
        public string[] ImportKontrahentow(string[] pola, string[] typy, string[] listaKontrahentow, bool nadpiszIstniejace, int uzytId)
        {
            // Conflicts are detected on skrot. A skipped conflict leaves n empty, so the row
            // writes no history and is reported as not saved. Inserted rows log null old values.
            return Importuj("with n as (insert into kontrahent as t ({0}) select {1}" + Rekord.Replace("{3}", "kontrahent") + " on conflict (skrot) do " +
                (nadpiszIstniejace ? "update set ({0}) = row({2})" : "nothing") + HistoriaKontrahenta.Replace(" s)", " null::json s)"), pola, listaKontrahentow, null, uzytId);
        }

        /// <summary>Zmienia kontrahentów wskazanych kolumną nazwaKlucza; zmiany w kontrahent_hist.</summary>
        public string[] AktualizacjaKontrahentow(string[] pola, string[] typy, string[] listaKontr, int uzyt_id, string nazwaKlucza)
        {
            // nazwaKlucza must be one of pola; otherwise r's key is null and no customer matches.
            // Alias o is the same customer before the update and supplies the old values for the
            // history.
            return Importuj("with n as (update kontrahent t set ({0}) = row({1})" + Rekord.Replace("{3}", "kontrahent") + ", kontrahent o where t." + nazwaKlucza + " = r." + nazwaKlucza +
                " and o.kontr_id = t.kontr_id" + HistoriaKontrahenta.Replace(" s)", " to_json(o) s)"), pola, listaKontr, null, uzyt_id);
        }

        /// <summary>Nowe artykuły (prefiks musi być w słowniku prefiksów; istniejące nadpisane albo pominięte).</summary>
        public string[] ImportArtykulow(string[] pola, string[] typy, string[] listaArtykulow, bool nadpiszIstniejace, int uzytId, string[] listaArtykulowOryginal)
        {
            // A row whose prefix is missing from the prefiks table inserts nothing and is
            // reported. @p2, the user, is stored as uzyt_id on insert and as zmienil on overwrite.
            // Messages use listaArtykulowOryginal.
            return Importuj("insert into artykul (prefiks, indeks, {0}, uzyt_id) select r.prefiks, r.indeks, {1}, @p2" + Rekord.Replace("{3}", "artykul") + " where r.prefiks in (select prefiks from prefiks) " +
                "on conflict (prefiks, indeks) do " + (nadpiszIstniejace ? "update set ({0}, zmienil) = row({2}, @p2)" : "nothing"), pola, listaArtykulow, listaArtykulowOryginal, uzytId);
        }

        /// <summary>Stany magazynowe (pola stan_magazynowy) artykułów prefiks, indeks w magazynie nrMagazynu.</summary>
        public string[] AktualizacjaMagazynu(string[] pola, string[] typy, string[] dane, int nrMagazynu, int uzyt_id)
        {
            // Each row is read twice, as a stan_magazynowy record for the stock fields and as an
            // artykul record for prefiks and indeks, so pola must hold both kinds. Unknown
            // articles join to nothing and are reported. Existing stock rows are always
            // overwritten. @p2 is the warehouse and @p3 the user.
            return Importuj("insert into stan_magazynowy (art_id, nr_mag, {0}, uzyt_id) select a.art_id, @p2, {1}, @p3" + Rekord.Replace("{3}", "stan_magazynowy") +
                ", json_populate_record(null::artykul, json_object(@p0, @p1)) x join artykul a on a.prefiks = x.prefiks and a.indeks = x.indeks " +
                "on conflict (art_id, nr_mag) do update set ({0}, uzyt_id) = row({2}, @p3)", pola, dane, null, nrMagazynu, uzyt_id);
        }

        /// <summary>Zmienia artykuły prefiks, indeks (record_update + 1).</summary>
        public string[] AktualizacjaArtykulow(string[] pola, string[] typy, string[] listaArt, int uzyt_id, string[] listaArtykulowOryginal, int filiaId)
        {
            // Rows are matched on prefiks and indeks, which never appear in the SET list. Each
            // applied row raises record_update by one and sets zmienil to @p2.
            return Importuj("update artykul t set ({0}, zmienil, record_update) = row({1}, @p2, t.record_update + 1)" + Rekord.Replace("{3}", "artykul") +
                " where t.prefiks = r.prefiks and t.indeks = r.indeks", pola, listaArt, listaArtykulowOryginal, uzyt_id);
        }

        /// <summary>Dopisuje dodatkowe numery rodzaju rodzaj artykułom; liczba dopisanych.</summary>
        public int InsertArticlesNumber(List<ArtykulDodatkowyNumer> artykulyZNumerami, int rodzaj)
        {
            // The three arrays are unnested side by side, so element i of each belongs to one
            // item. Unknown prefiks/indeks pairs drop out in the join, and existing numbers are
            // skipped, so three items with one unknown and one already stored return 1.
            return _polaczenie.WykonajPolecenie("insert into artykul_numer (art_id, numer, rodzaj) select a.art_id, n, @p3 from unnest(@p0, @p1, @p2) t(p, i, n) " +
                "join artykul a on a.prefiks = p and a.indeks = i on conflict do nothing", artykulyZNumerami.Select(a => a.Prefiks).ToArray(),
                artykulyZNumerami.Select(a => a.Indeks).ToArray(), artykulyZNumerami.Select(a => a.Numer).ToArray(), rodzaj);
        }

        /// <summary>Zamienniki "prefiks.indeks|prefiks.indeks zamiennika[|typ]"; zwraca wiersze z nieznanym artykułem.</summary>
        public string[] ImportZamiennikow_PrefiksIndeks(string[] lista)
        {
            // The (object) cast makes the whole array @p0; otherwise params would spread it into
            // separate arguments. A missing or empty third field gives type 0. A row is returned
            // unchanged when either article is unknown.
            return _polaczenie.ZwrocWiersze("with r as (select w, a.art_id, b.art_id zam_id, coalesce(nullif(split_part(w, '|', 3), ''), '0')::int typ from unnest(@p0) w " +
                "left join artykul a on a.prefiks || '.' || a.indeks = split_part(w, '|', 1) left join artykul b on b.prefiks || '.' || b.indeks = split_part(w, '|', 2)), " +
                "i as (insert into zamiennik select art_id, zam_id, typ from r where zam_id is not null and art_id is not null on conflict do nothing) " +
                "select w from r where art_id is null or zam_id is null", (object)lista);
        }

        /// <summary>Wiersze "prefiks.indeks|numer OE": artykuły o wspólnym numerze OE stają się wzajemnie zamiennikami.</summary>
        public string[] ImportZamiennikow_NumeryOE(string[] lista)
        {
            // Every pair of distinct known articles sharing an OE number is inserted in both
            // directions, so three articles with one number give six rows. Only rows with an
            // unknown article are returned.
            return _polaczenie.ZwrocWiersze("with r as (select w, a.art_id, split_part(w, '|', 2) oe from unnest(@p0) w left join artykul a on a.prefiks || '.' || a.indeks = split_part(w, '|', 1)), " +
                "i as (insert into zamiennik select x.art_id, y.art_id from r x join r y on x.oe = y.oe and x.art_id <> y.art_id on conflict do nothing) " +
                "select w from r where art_id is null", (object)lista);
        }

        public DataTable EksportZamiennikow()
        {
            return _polaczenie.ZwrocTabele("select a.prefiks, a.indeks, b.prefiks zam_prefiks, b.indeks zam_indeks, z.typ from zamiennik z join artykul a on a.art_id = z.art_id " +
                "join artykul b on b.art_id = z.zam_id order by 1, 2, 3, 4");
        }

        /// <summary>"skrot|kontr_id|nazwa|nip|ulica|ulica_nr|kod|miejscowosc|panstwo" kontrahentów o podanych skrótach.</summary>
        public string[] ZwrocDaneKontrahentaWgSkrotu(string[] skroty)
        {
            // Skrots that match no customer are simply absent from the result.
            return _polaczenie.ZwrocWiersze("select skrot, kontr_id, nazwa, nip, ulica, ulica_nr, kod, miejscowosc, panstwo from kontrahent where skrot = any(@p0) order by skrot", (object)skroty);
        }

        /// <summary>"nazwa|ulica|ulica_nr|kod|miejscowosc|panstwo|telefon|email"; null gdy nie ma kontrahenta.</summary>
        public string ZwrocDaneTeleadresowe(int kontrId)
        {
            // An unknown id gives null, and null columns appear as empty fields.
            return _polaczenie.ZwrocWiersze("select nazwa, ulica, ulica_nr, kod, miejscowosc, panstwo, telefon, email from kontrahent where kontr_id = @p0", kontrId).FirstOrDefault();
        }

        /// <summary>
        /// Wiersze "prefiks.indeks|lokalizacja[|stan]": kładzie artykuły na lokalizacjach magazynu ze stanem (brakujące zakłada; historia 'D');
        /// zwraca wiersze z nieznanym artykułem lub bez lokalizacji.
        /// </summary>
        public string[] ImportLokalizacji(string[] lista, int nr_magazynu, int userId)
        {
            // r parses the lines and finds the articles, and n creates the missing locations in
            // warehouse @p1. k takes each location id from n for new ones or from lokalizacja for
            // existing ones, because a statement cannot see its own CTE inserts. A line repeating
            // an article and location keeps only one stock. i sets or overwrites the stock, and h
            // logs each write as 'D' by @p2. A missing stock means 0, while a non-numeric stock
            // fails the whole statement.
            return _polaczenie.ZwrocWiersze("with r as (select w, a.art_id, split_part(w, '|', 2) l, coalesce(nullif(split_part(w, '|', 3), '')::numeric, 0) s from unnest(@p0) w left join artykul a on a.prefiks || '.' || a.indeks = split_part(w, '|', 1)), " +
                "n as (insert into lokalizacja (nr_mag, nazwa) select distinct @p1, l from r where art_id is not null and l <> '' on conflict do nothing returning lok_id, nazwa), " +
                "k as (select distinct on (1, 2) r.art_id, coalesce(n.lok_id, x.lok_id) lok_id, s from r left join n on n.nazwa = r.l left join lokalizacja x on x.nr_mag = @p1 and x.nazwa = r.l where art_id is not null and l <> ''), " +
                "i as (insert into artykul_lokalizacja (art_id, lok_id, stan) select * from k on conflict (art_id, lok_id) do update set stan = excluded.stan returning art_id, lok_id, stan), " +
                "h as (insert into lokalizacja_hist (art_id, lok_id, stan, uzyt_id, operacja) select art_id, lok_id, stan, @p2, 'D' from i) " +
                "select w from r where art_id is null or l = ''", lista, nr_magazynu, userId);
        }

        /// <summary>"prefiks.indeks|lokalizacja|stan" artykułów na lokalizacjach magazynu.</summary>
        public string[] ExportLokalizacji(int nr_magazynu)
        {
            // Only locations of the given warehouse are listed, in the same line format
            // ImportLokalizacji reads.
            return _polaczenie.ZwrocWiersze("select a.prefiks || '.' || a.indeks, l.nazwa, al.stan::text from artykul_lokalizacja al join lokalizacja l on l.lok_id = al.lok_id " +
                "join artykul a on a.art_id = al.art_id where l.nr_mag = @p0 order by 1, 2", nr_magazynu);
        }

        #endregion

        #region RAKS, CDN Optima, JPK/GTU, PBR2
        /// <summary>Nagłówek dokumentu sprzedaży z wartościami pozycji (do SVRaport.Pozycje).</summary>
        private const string NaglowekCDN = "select d.dok_id, d.nr_dokumentu, d.typ, d.data, d.kontr_id, k.skrot, k.nip, d.sposob_plat_id, d.termin_platnosci, d.nr_waluty, d.kurs, " +
            SVRaport.Netto + " as netto, round(sum(p.ilosc * p.cena * v.procent / 100), 2) as vat";
        /// <summary>
        /// Ends queries built on NaglowekCDN with one row per document. Grouping also by k.kontr_id
        /// allows the customer columns in the select list.
        /// </summary>
        private const string NaDokument = " group by d.dok_id, k.kontr_id order by d.data, d.dok_id";
        /// <summary>
        /// Turns a procedury_vat_kontrahent row p into (kod, jest) pairs; callers keep the codes
        /// whose jest is true.
        /// </summary>
        private const string ProceduryKontr = "unnest(array['TP', 'SW', 'EE', 'MPP'], array[p.tp, p.sw, p.ee, p.mpp]) u(kod, jest)";

        /// <summary>Rejestr VAT dla RAKS: wiersz na dokument i stawkę; rodzaj 'P' paragony, inny faktury i korekty.</summary>
        public DataTable ZaladujDokumentyRaks(DateTime data_od, DateTime data_do, char rodzaj)
        {
            // The predicate (@p2 = 'P') = (d.typ = 'PG') keeps only receipts when rodzaj is 'P'
            // and only other types otherwise. Grouping by v.procent splits a document with 23% and
            // 8% lines into two rows.
            return _polaczenie.ZwrocTabele("select d.dok_id, d.nr_dokumentu, d.typ, d.data, d.kontr_id, v.procent as stawka, " + SVRaport.Netto + " as netto, round(sum(p.ilosc * p.cena * v.procent / 100), 2) as vat" +
                SVRaport.Pozycje + " and (@p2 = 'P') = (d.typ = 'PG') group by d.dok_id, v.procent order by d.data, d.dok_id, v.procent", data_od, data_do, rodzaj.ToString());
        }

        public DataTable ZaladujArtykulyRaks(int[] lista_art)
        {
            // Articles without a unit keep their row, but those without a matching VAT rate drop
            // out.
            return _polaczenie.ZwrocTabele("select a.art_id, a.prefiks, a.indeks, a.nazwa, j.jm, v.procent as stawka, a.cena_zbytu, a.gtu from artykul a left join jednostka_miary j using (nr_jm) " +
                "join stawka_vat v using (nr_stawki) where a.art_id = any(@p0) order by 1", lista_art);
        }

        public DataTable ZaladujKontrahentowRaks(int[] lista_kontr)
        {
            // Unknown ids are absent, and rows come sorted by kontr_id rather than in list order.
            return _polaczenie.ZwrocTabele("select kontr_id, skrot, nazwa, ulica, ulica_nr, kod, miejscowosc, panstwo, nip, regon, podatnik from kontrahent where kontr_id = any(@p0) order by 1", lista_kontr);
        }

        /// <summary>Liczba wystawionych dokumentów obrotowych (FA, PG, FK) z okresu.</summary>
        public int ObliczIloscDokumentow(DateTime data_od, DateTime data_do)
        {
            // count(distinct) counts a document once however many joined rows it contributes.
            return Convert.ToInt32(_polaczenie.ZwrocWartosc("select count(distinct d.dok_id)" + SVRaport.Pozycje, data_od, data_do));
        }

        /// <summary>Nagłówki dokumentów dla CDN; rodzaj 'P' paragony, inny faktury i korekty.</summary>
        public DataTable ZaladujDokumentyCDN(DateTime data_od, DateTime data_do, char rodzaj)
        {
            // Same receipt split as ZaladujDokumentyRaks, but with one row per document instead of
            // per rate.
            return _polaczenie.ZwrocTabele(NaglowekCDN + SVRaport.Pozycje + " and (@p2 = 'P') = (d.typ = 'PG')" + NaDokument, data_od, data_do, rodzaj.ToString());
        }

        /// <summary>Nagłówki dokumentów sprzedaży typów "FA,PG,…".</summary>
        public DataTable EksportCDNOPtimaSprzedaz(DateTime dataOd, DateTime dataDo, string typyDokumentow)
        {
            // typyDokumentow is split on commas without trimming, so 'FA, PG' looks for ' PG'.
            return _polaczenie.ZwrocTabele(NaglowekCDN + SVRaport.Pozycje + " and d.typ = any(string_to_array(@p2, ','))" + NaDokument, dataOd, dataDo, typyDokumentow);
        }

        public DataTable EksportCDNOPtimaPozycje(int doksp_id)
        {
            // The line's own name takes precedence over the article name, and netto is rounded per
            // line.
            return _polaczenie.ZwrocTabele("select p.poz_id, p.art_id, a.prefiks, a.indeks, coalesce(p.nazwa, a.nazwa) as nazwa, p.ilosc, p.cena, v.procent as stawka, round(p.ilosc * p.cena, 2) as netto, a.gtu " +
                "from dokument_pozycja p join artykul a using (art_id) join stawka_vat v on v.nr_stawki = p.nr_stawki where p.dok_id = @p0 order by p.poz_id", doksp_id);
        }

        /// <summary>Kontrahenci dokumentów z okresu; paragony: także z paragonów.</summary>
        public DataTable EksportCDNOptimaKontrahent(DateTime dataOd, DateTime dataDo, bool paragony)
        {
            // With paragony false, customers found only on receipts are left out; kontr_id 0 and
            // below never appear.
            return _polaczenie.ZwrocTabele("select distinct k.kontr_id, k.skrot, k.nazwa, k.ulica, k.ulica_nr, k.kod, k.miejscowosc, k.panstwo, k.nip, k.regon, k.podatnik" +
                SVRaport.Pozycje + " and (@p2 or d.typ <> 'PG') and k.kontr_id > 0 order by k.skrot", dataOd, dataDo, paragony);
        }

        /// <summary>Nieanulowane PZ z okresu z wartościami wg stawek pozycji.</summary>
        public DataTable EksportCDNOPtimaZakup(DateTime dataOd, DateTime dataDo)
        {
            // Reads purchases from dokument_magazynowy, skipping status 'A'. Both range ends are
            // cast to date, so the first and last days count in full.
            return _polaczenie.ZwrocTabele("select m.dokmag_id, m.numer, m.nr_fak_dostawcy, m.data, m.data_transakcji, m.kontr_id, k.skrot, k.nip, m.termin_platnosci, m.nr_waluty, " +
                "round(sum(p.ilosc * p.cena), 2) as netto, round(sum(p.ilosc * p.cena * v.procent / 100), 2) as vat from dokument_magazynowy m join dokmag_pozycja p using (dokmag_id) " +
                "join stawka_vat v on v.nr_stawki = p.nr_stawki left join kontrahent k on k.kontr_id = m.kontr_id where m.rodzaj = 'PZ' and m.status <> 'A' and m.data between @p0::date and @p1::date " +
                "group by m.dokmag_id, k.kontr_id order by m.data, m.dokmag_id", dataOd, dataDo);
        }

        /// <summary>Wierzytelności dokumentów "id,id,…" typu rodzaj ("" każdego) ze spłatami; splacona: spłacone/niespłacone/wszystkie.</summary>
        public DataTable EkportCDNOptimaPlatnosci(string rodzaj, string idDokumentow, OpcjeSplacenia splacona)
        {
            // Receivables match documents by customer and document number. The left join gives one
            // row per payment, or one row with null payment columns when there are none. In
            // splacona's integer value, 0 keeps all, 1 keeps only paid (zaplacono ≥ kwota) and
            // anything else only unpaid. A null or empty rodzaj accepts any type.
            return _polaczenie.ZwrocTabele("select d.dok_id, w.wierz_id, w.nr_dokumentu, w.kwota, w.zaplacono, w.termin_platnosci, w.sposob_plat_id, s.splata_id, s.data, s.kwota as kwota_splaty " +
                "from dokument d join wierzytelnosc w on w.kontr_id = d.kontr_id and w.nr_dokumentu = d.nr_dokumentu left join splata s using (wierz_id) " +
                "where d.dok_id = any(string_to_array(@p1, ',')::int[]) and coalesce(@p0, '') in ('', d.typ) and (@p2 = 0 or (@p2 = 1) = (w.zaplacono >= w.kwota)) order by 1, s.data",
                rodzaj, idDokumentow, (int)splacona);
        }

        /// <summary>Wierzytelność faktury o numerze i typie ("" każdy) z kwotą do zapłaty.</summary>
        public DataTable ZwrocDaneDoZaplatyNew(string numerFaktury, string typ)
        {
            // Several rows are possible when the number exists for more types or customers; a null
            // typ matches any type.
            return _polaczenie.ZwrocTabele("select w.wierz_id, d.dok_id, d.typ, w.nr_dokumentu, w.kontr_id, k.skrot, k.nazwa, w.kwota, w.zaplacono, w.kwota - w.zaplacono as do_zaplaty, w.termin_platnosci, w.sposob_plat_id " +
                "from dokument d join wierzytelnosc w on w.kontr_id = d.kontr_id and w.nr_dokumentu = d.nr_dokumentu join kontrahent k on k.kontr_id = w.kontr_id " +
                "where d.nr_dokumentu = @p0 and coalesce(@p1, '') in ('', d.typ)", numerFaktury, typ);
        }

        public DataTable ZwrocSplatyZaOkres(DateTime dataOd, DateTime dataDo)
        {
            // Both ends of the range are inclusive; rows sort by payment date, then id.
            return _polaczenie.ZwrocTabele("select s.splata_id, s.data, s.kwota, s.kwota_pln, s.sposob_plat_id, w.wierz_id, w.nr_dokumentu, w.kontr_id, k.skrot from splata s join wierzytelnosc w using (wierz_id) " +
                "join kontrahent k on k.kontr_id = w.kontr_id where s.data between @p0::date and @p1::date order by s.data, s.splata_id", dataOd, dataDo);
        }

        /// <summary>Procedury JPK kontrahenta: TP, SW, EE, MPP.</summary>
        public string[] ZwrocKodyJpkKontrahenta(int kontrId)
        {
            // Each true flag becomes one row, so tp and mpp set give 'TP' and 'MPP'.
            return _polaczenie.ZwrocWiersze("select kod from procedury_vat_kontrahent p, " + ProceduryKontr + " where kontr_id = @p0 and jest", kontrId);
        }

        /// <summary>Kody JPK dokumentu sprzedaży: jego kody GTU i procedury jego kontrahenta.</summary>
        public string[] ZwrocKodyJpkSprzedaz(string id)
        {
            // Ids are compared as text, so the string parameter needs no cast. GTU rows with
            // doc_type 'FZ' belong to purchases and are excluded, and union removes duplicate
            // codes.
            return _polaczenie.ZwrocWiersze("select kod from gtu_dokument where dok_id::text = @p0 and doc_type <> 'FZ' union select kod from dokument d join procedury_vat_kontrahent p using (kontr_id), " +
                ProceduryKontr + " where d.dok_id::text = @p0 and jest order by 1", id);
        }

        /// <summary>Kody JPK dokumentu zakupu: jego kody GTU (doc_type 'FZ') i procedury IMP, MPP.</summary>
        public string[] ZwrocKodyJpkZakup(string id)
        {
            // Here the same id also names a dokmag_id in procedury_vat_dokument_zak.
            return _polaczenie.ZwrocWiersze("select kod from gtu_dokument where dok_id::text = @p0 and doc_type = 'FZ' union select kod from procedury_vat_dokument_zak, " +
                "unnest(array['IMP', 'MPP'], array[imp, mpp]) u(kod, jest) where dokmag_id::text = @p0 and jest order by 1", id);
        }

        /// <summary>Kody GTU artykułów z pozycji dokumentu sprzedaży.</summary>
        public string[] GetGtuCodesOfDocument(int dokId)
        {
            return _polaczenie.ZwrocWiersze("select distinct a.gtu from dokument_pozycja p join artykul a using (art_id) where p.dok_id = @p0 and a.gtu is not null order by 1", dokId);
        }

        /// <summary>Zeruje kody GTU artykułów, których nie ma (już) w słowniku kodów artykułów.</summary>
        public void UpdateArticleGtuToNull()
        {
            // Definitions with data_usuniecia set count as missing.
            _polaczenie.WykonajPolecenie("update artykul a set gtu = null where gtu is not null and not exists (select from gtu_definicja where rodzaj = 'A' and kod = a.gtu and data_usuniecia is null)");
        }

        /// <summary>Artykuły prefiksu ("" każdego); cargoOnly: bez usług.</summary>
        public DataTable ReturnArticlesToExportPBR2(string prefix, bool onlyActive, bool onlyOffered, bool cargoOnly)
        {
            // Each filter is off when its flag is false, and stan sums stock over all warehouses,
            // with 0 when there is none. An article whose prefix has no prefiks row fails
            // onlyOffered because f.oferowany is null.
            return _polaczenie.ZwrocTabele("select a.art_id, a.prefiks, a.indeks, a.nazwa, j.jm, v.procent as stawka, a.cena_zbytu, a.nr_waluty_zbytu, a.nr_grupy, a.aktywny, a.gtu, " +
                "(select coalesce(sum(stan), 0) from stan_magazynowy s where s.art_id = a.art_id) as stan from artykul a left join prefiks f using (prefiks) left join jednostka_miary j using (nr_jm) " +
                "join stawka_vat v using (nr_stawki) where coalesce(@p0, '') in ('', a.prefiks) and (not @p1 or a.aktywny = 'T') and (not @p2 or f.oferowany = 'T') and (not @p3 or a.usluga = 'N') order by 2, 3",
                prefix, onlyActive, onlyOffered, cargoOnly);
        }

        /// <summary>Aktywni kontrahenci.</summary>
        public DataTable ReturnContrahentsToExportPBR2()
        {
            return _polaczenie.ZwrocTabele("select kontr_id, skrot, nazwa, ulica, ulica_nr, kod, miejscowosc, panstwo, nip, rodzaj, nr_profilu from kontrahent where aktywny = 'T' order by skrot");
        }

        public string[] ReturnContractorsCountries()
        {
            // DISTINCT keeps one null if any customer lacks a country, and it comes back as an
            // empty string.
            return _polaczenie.ZwrocWiersze("select distinct panstwo from kontrahent order by 1");
        }

        /// <summary>Kategorie: grupy rabatowe.</summary>
        public DataTable ReturnCategoriesToExportPBR2()
        {
            return _polaczenie.ZwrocTabele("select baza as id, nazwa from baza_rabatowa order by 1");
        }

        /// <summary>Atrybuty (producent): prefiksy.</summary>
        public DataTable ReturnAttributesToExportPBR2()
        {
            // Ordered by prefiks text rather than by id.
            return _polaczenie.ZwrocTabele("select pref_id as id, prefiks, nazwa from prefiks order by 2");
        }
        #endregion
    }
}

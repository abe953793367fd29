using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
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
            return _polaczenie.ZwrocTabele("select column_name, data_type from information_schema.columns where table_schema = 'public' and table_name = @p0 order by ordinal_position", tabela);
        }

        /// <summary>Podane kolumny tabeli z warunkiem WHERE klienta (SQL wykonywany tak, jak przyszedł).</summary>
        public DataTable ZwrocDaneDoExportu(string tabela, string kolumny, string warunek)
        {
            return _polaczenie.ZwrocTabele("select " + kolumny + " from " + tabela + (string.IsNullOrWhiteSpace(warunek) ? "" : " where " + warunek));
        }

        /// <summary>Słownik "klucz|nazwa", odwrócony "nazwa|klucz".</summary>
        private string[] Slownik(bool odwrocony, string klucz, string nazwa, string zrodlo)
        {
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

        public string[] DajSlownikKolorArtykul(bool slownikOdwrocony) { return Slownik(slownikOdwrocony, "id_color", "opis", "znacznik_koloru where rodzaj = 'A'"); }

        public string[] DajSlownikKolorKontrahent(bool slownikOdwrocony) { return Slownik(slownikOdwrocony, "id_color", "opis", "znacznik_koloru where rodzaj = 'K'"); }

        /// <summary>
        /// Wykonuje sql dla każdego wiersza "w1|w2|…" (@p0 pola, @p1 wartości, puste jako null; w sql {0} pola bez prefiks/indeks,
        /// {1} "r.pole", {2} "excluded.pole"); zwraca "wiersz: błąd" dla niezapisanych.
        /// </summary>
        private string[] Importuj(string sql, string[] pola, string[] wiersze, string[] opisy, params object[] dalsze)
        {
            var k = pola.Except(new[] { "prefiks", "indeks" });
            sql = string.Format(sql, string.Join(",", k), string.Join(",", k.Select(p => "r." + p)), string.Join(",", k.Select(p => "excluded." + p)));
            var bledy = new List<string>();
            for (int i = 0; i < wiersze.Length; i++)
                try
                {
                    if (_polaczenie.WykonajPolecenie(sql, new object[] { pola, wiersze[i].Split('|').Select(w => w == "" ? null : w).ToArray() }.Concat(dalsze).ToArray()) == 0)
                        bledy.Add((opisy ?? wiersze)[i] + ": nie zapisano");
                }
                catch (Exception e) { bledy.Add((opisy ?? wiersze)[i] + ": " + e.Message); }
            return bledy.ToArray();
        }

        private const string Rekord = " from json_populate_record(null::{3}, json_object(@p0, @p1)) r";
        private const string HistoriaKontrahenta = " returning t.kontr_id, s) insert into kontrahent_hist (kontr_id, uzyt_id, kolumna, wartosc_stara, wartosc_nowa) select kontr_id, @p2, k, s->>k, v from n, unnest(@p0, @p1) x(k, v)";

        /// <summary>Grupy rabatowe "baza|nazwa".</summary>
        public string[] ImportGrupRabatowych(string[] listaGrupRabatowych, bool nadpiszIstniejace, int uzytId)
        {
            return Importuj("insert into baza_rabatowa ({0}) select {1}" + Rekord.Replace("{3}", "baza_rabatowa") + " on conflict (baza) do " + (nadpiszIstniejace ? "update set ({0}) = row({2})" : "nothing"),
                new[] { "baza", "nazwa" }, listaGrupRabatowych, null);
        }

        /// <summary>Nowi kontrahenci (istniejący skrót: nadpisany albo pominięty), pola zapisane w kontrahent_hist.</summary>
        public string[] ImportKontrahentow(string[] pola, string[] typy, string[] listaKontrahentow, bool nadpiszIstniejace, int uzytId)
        {
            return Importuj("with n as (insert into kontrahent as t ({0}) select {1}" + Rekord.Replace("{3}", "kontrahent") + " on conflict (skrot) do " +
                (nadpiszIstniejace ? "update set ({0}) = row({2})" : "nothing") + HistoriaKontrahenta.Replace(" s)", " null::json s)"), pola, listaKontrahentow, null, uzytId);
        }

        /// <summary>Zmienia kontrahentów wskazanych kolumną nazwaKlucza; zmiany w kontrahent_hist.</summary>
        public string[] AktualizacjaKontrahentow(string[] pola, string[] typy, string[] listaKontr, int uzyt_id, string nazwaKlucza)
        {
            return Importuj("with n as (update kontrahent t set ({0}) = row({1})" + Rekord.Replace("{3}", "kontrahent") + ", kontrahent o where t." + nazwaKlucza + " = r." + nazwaKlucza +
                " and o.kontr_id = t.kontr_id" + HistoriaKontrahenta.Replace(" s)", " to_json(o) s)"), pola, listaKontr, null, uzyt_id);
        }

        /// <summary>Nowe artykuły (prefiks musi być w słowniku prefiksów; istniejące nadpisane albo pominięte).</summary>
        public string[] ImportArtykulow(string[] pola, string[] typy, string[] listaArtykulow, bool nadpiszIstniejace, int uzytId, string[] listaArtykulowOryginal)
        {
            return Importuj("insert into artykul (prefiks, indeks, {0}, uzyt_id) select r.prefiks, r.indeks, {1}, @p2" + Rekord.Replace("{3}", "artykul") + " where r.prefiks in (select prefiks from prefiks) " +
                "on conflict (prefiks, indeks) do " + (nadpiszIstniejace ? "update set ({0}, zmienil) = row({2}, @p2)" : "nothing"), pola, listaArtykulow, listaArtykulowOryginal, uzytId);
        }

        /// <summary>Stany magazynowe (pola stan_magazynowy) artykułów prefiks, indeks w magazynie nrMagazynu.</summary>
        public string[] AktualizacjaMagazynu(string[] pola, string[] typy, string[] dane, int nrMagazynu, int uzyt_id)
        {
            return Importuj("insert into stan_magazynowy (art_id, nr_mag, {0}, uzyt_id) select a.art_id, @p2, {1}, @p3" + Rekord.Replace("{3}", "stan_magazynowy") +
                ", json_populate_record(null::artykul, json_object(@p0, @p1)) x join artykul a on a.prefiks = x.prefiks and a.indeks = x.indeks " +
                "on conflict (art_id, nr_mag) do update set ({0}, uzyt_id) = row({2}, @p3)", pola, dane, null, nrMagazynu, uzyt_id);
        }

        /// <summary>Zmienia artykuły prefiks, indeks (record_update + 1).</summary>
        public string[] AktualizacjaArtykulow(string[] pola, string[] typy, string[] listaArt, int uzyt_id, string[] listaArtykulowOryginal, int filiaId)
        {
            return Importuj("update artykul t set ({0}, zmienil, record_update) = row({1}, @p2, t.record_update + 1)" + Rekord.Replace("{3}", "artykul") +
                " where t.prefiks = r.prefiks and t.indeks = r.indeks", pola, listaArt, listaArtykulowOryginal, uzyt_id);
        }

        /// <summary>Dopisuje dodatkowe numery rodzaju rodzaj artykułom; liczba dopisanych.</summary>
        public int InsertArticlesNumber(List<ArtykulDodatkowyNumer> artykulyZNumerami, int rodzaj)
        {
            return _polaczenie.WykonajPolecenie("insert into artykul_numer (art_id, numer, rodzaj) select a.art_id, n, @p3 from unnest(@p0, @p1, @p2) t(p, i, n) " +
                "join artykul a on a.prefiks = p and a.indeks = i on conflict do nothing", artykulyZNumerami.Select(a => a.Prefiks).ToArray(),
                artykulyZNumerami.Select(a => a.Indeks).ToArray(), artykulyZNumerami.Select(a => a.Numer).ToArray(), rodzaj);
        }

        /// <summary>Zamienniki "prefiks.indeks|prefiks.indeks zamiennika[|typ]"; zwraca wiersze z nieznanym artykułem.</summary>
        public string[] ImportZamiennikow_PrefiksIndeks(string[] lista)
        {
            return _polaczenie.ZwrocWiersze("with r as (select w, a.art_id, b.art_id zam_id, coalesce(nullif(split_part(w, '|', 3), ''), '0')::int typ from unnest(@p0) w " +
                "left join artykul a on a.prefiks || '.' || a.indeks = split_part(w, '|', 1) left join artykul b on b.prefiks || '.' || b.indeks = split_part(w, '|', 2)), " +
                "i as (insert into zamiennik select art_id, zam_id, typ from r where zam_id is not null and art_id is not null on conflict do nothing) " +
                "select w from r where art_id is null or zam_id is null", (object)lista);
        }

        /// <summary>Wiersze "prefiks.indeks|numer OE": artykuły o wspólnym numerze OE stają się wzajemnie zamiennikami.</summary>
        public string[] ImportZamiennikow_NumeryOE(string[] lista)
        {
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
            return _polaczenie.ZwrocWiersze("select skrot, kontr_id, nazwa, nip, ulica, ulica_nr, kod, miejscowosc, panstwo from kontrahent where skrot = any(@p0) order by skrot", (object)skroty);
        }

        /// <summary>"nazwa|ulica|ulica_nr|kod|miejscowosc|panstwo|telefon|email"; null gdy nie ma kontrahenta.</summary>
        public string ZwrocDaneTeleadresowe(int kontrId)
        {
            return _polaczenie.ZwrocWiersze("select nazwa, ulica, ulica_nr, kod, miejscowosc, panstwo, telefon, email from kontrahent where kontr_id = @p0", kontrId).FirstOrDefault();
        }

        /// <summary>
        /// Wiersze "prefiks.indeks|lokalizacja": kładzie artykuły na lokalizacjach magazynu (brakujące zakłada; historia 'D');
        /// zwraca wiersze z nieznanym artykułem lub bez lokalizacji.
        /// </summary>
        public string[] ImportLokalizacji(string[] lista, int nr_magazynu, int userId)
        {
            return _polaczenie.ZwrocWiersze("with r as (select w, a.art_id, split_part(w, '|', 2) l from unnest(@p0) w left join artykul a on a.prefiks || '.' || a.indeks = split_part(w, '|', 1)), " +
                "n as (insert into lokalizacja (nr_mag, nazwa) select distinct @p1, l from r where art_id is not null and l <> '' on conflict do nothing returning lok_id, nazwa), " +
                "k as (select distinct r.art_id, coalesce(n.lok_id, x.lok_id) lok_id from r left join n on n.nazwa = r.l left join lokalizacja x on x.nr_mag = @p1 and x.nazwa = r.l where art_id is not null and l <> ''), " +
                "i as (insert into artykul_lokalizacja (art_id, lok_id) select * from k on conflict do nothing returning art_id, lok_id), " +
                "h as (insert into lokalizacja_hist (art_id, lok_id, stan, uzyt_id, operacja) select art_id, lok_id, 0, @p2, 'D' from i) " +
                "select w from r where art_id is null or l = ''", lista, nr_magazynu, userId);
        }

        /// <summary>"prefiks.indeks|lokalizacja|stan" artykułów na lokalizacjach magazynu.</summary>
        public string[] ExportLokalizacji(int nr_magazynu)
        {
            return _polaczenie.ZwrocWiersze("select a.prefiks || '.' || a.indeks, l.nazwa, al.stan::text from artykul_lokalizacja al join lokalizacja l on l.lok_id = al.lok_id " +
                "join artykul a on a.art_id = al.art_id where l.nr_mag = @p0 order by 1, 2", nr_magazynu);
        }

        #endregion
    }
}

using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using SelroTro.MotoDB.Dtos;
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.Ogolne.Abstractions.Articles;
using SelroTro.Ogolne.Dto.Artykuly;
using SelroTro.Ogolne.Models;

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
            return _polaczenie.ZwrocWiersze("select nr_jm || '|' || jm || '|' || domyslna || '|' || aktywna from jednostka_miary order by jm");
        }

        #region Prefiksy, rotacje, zestawy, zamienniki, regeneracja i numery

        /// <summary>
        /// Kolejne pola ListaInsert / ListaUpdate prefiksu i rotacji (po dwukropku typ, na który rzutowany jest tekst).
        /// </summary>
        private static readonly string[] PolaPrefiksu = { "nazwa", "manager_id:int", "oferowany", "przelicznik:numeric" },
            PolaRotacji = { "opis", "dni_od:int", "dni_do:int" };

        /// <summary>
        /// Zamienniki (zam_id, typ) artykułu @p2, z @p4 także zamienniki jego zamienników (typ bliższego powiązania), z @p3 tylko
        /// priorytetowe (typ 1).
        /// </summary>
        private const string Zamienniki =
            "select distinct on (zam_id) zam_id, typ from (select zam_id, typ, 1 as poziom from zamiennik where art_id = @p2 union all " +
            "select z2.zam_id, z2.typ, 2 from zamiennik z join zamiennik z2 on z2.art_id = z.zam_id where @p4 and z.art_id = @p2 and z2.zam_id <> @p2) z " +
            "where not @p3 or typ = 1 order by zam_id, poziom";

        /// <summary>
        /// Prefiksy menedżera (&lt;= 0 - wszystkie).
        /// </summary>
        public string[] ZwrocPrefiksy(int menager_id)
        {
            return ZwrocPrefiksyOfer(menager_id, null);
        }

        /// <summary>
        /// Prefiksy menedżera (&lt;= 0 - wszystkie) o znaczniku oferowany ('T'/'N'; null - każdym).
        /// </summary>
        public string[] ZwrocPrefiksyOfer(int menager_id, string oferowany)
        {
            return _polaczenie.ZwrocTabele("select prefiks from prefiks where (@p0 <= 0 or manager_id = @p0) and oferowany = coalesce(@p1, oferowany) order by prefiks",
                menager_id, oferowany).Rows.Cast<DataRow>().Select(w => (string)w[0]).ToArray();
        }

        public DataTable ZwrocTabelePrefiks()
        {
            return _polaczenie.ZwrocTabele("select * from prefiks order by prefiks");
        }

        /// <summary>
        /// Nowy prefiks z polami PolaPrefiksu; 'N' gdy prefiks już jest.
        /// </summary>
        public char ZapiszPrefiks(List<string> ListaInsert, string prefiks, int uzyt_id)
        {
            return Zapisz("prefiks", "prefiks", PolaPrefiksu, ListaInsert, prefiks, uzyt_id);
        }

        /// <summary>
        /// Zmienia prefiks pref_id (także jego tekst); 'N' gdy nie ma go albo tekst ma inny prefiks.
        /// </summary>
        public char AktualizujPrefiks(List<string> ListaUpdate, string prefiks, int uzyt_id, int pref_id)
        {
            return Aktualizuj("prefiks", "prefiks", "pref_id", PolaPrefiksu, ListaUpdate, prefiks, uzyt_id, pref_id);
        }

        /// <summary>
        /// Usuwa prefiks, którego nie ma żaden artykuł.
        /// </summary>
        public bool UsunPrefiks(string pref)
        {
            return _polaczenie.WykonajPolecenie("delete from prefiks where prefiks = @p0 and not exists (select 1 from artykul where prefiks = @p0)", pref) > 0;
        }

        public DataTable ZwrocTabeleRotacja()
        {
            return _polaczenie.ZwrocTabele("select * from rotacja order by rot_id");
        }

        /// <summary>
        /// Nowa klasa rotacji z polami PolaRotacji; 'N' gdy nazwa zajęta.
        /// </summary>
        public char ZapiszRotacje(List<string> ListaInsert, string nazwaRotacji, int uzyt_id)
        {
            return Zapisz("rotacja", "nazwa", PolaRotacji, ListaInsert, nazwaRotacji, uzyt_id);
        }

        public char AktualizujRotacje(List<string> ListaUpdate, string nazwaRotacji, int uzyt_id, int rot_id)
        {
            return Aktualizuj("rotacja", "nazwa", "rot_id", PolaRotacji, ListaUpdate, nazwaRotacji, uzyt_id, rot_id);
        }

        public bool UsunRotacje(int rot_id)
        {
            return _polaczenie.WykonajPolecenie("delete from rotacja where rot_id = @p0", rot_id) > 0;
        }

        /// <summary>
        /// Wiersze składowych zestawu (ceny bez kontrahenta) z dopisaną ilością: "…|ilosc".
        /// </summary>
        public string[] ZwrocListeSkladowychZestawu(int zestaw_id, int waluta, int waluta_domyslna, int nrMag, Dictionary<string, decimal> przeliczniki,
            Dictionary<decimal, decimal> kursyExportowe, Dictionary<decimal, decimal> kursyDetaliczne, bool zwrocStanMP)
        {
            return Dopisz(Wiersze("where a.art_id in (select art_id from zestaw where zest_id = @p2) order by a.prefiks, a.indeks", 0, 'N', waluta, waluta_domyslna, nrMag,
                true, zwrocStanMP, przeliczniki, kursyExportowe, kursyDetaliczne, zestaw_id), "select art_id, ilosc::text from zestaw where zest_id = @p0", zestaw_id);
        }

        /// <summary>
        /// Zapisuje składowe "art_id|ilosc" zestawu i oznacza artykuł jako zestaw; znacznik 1 - zastępuje składowe, inny - dopisuje
        /// (ilość istniejącej składowej zmienia). false gdy nie ma artykułu zestawu.
        /// </summary>
        public bool ZapiszZestaw(int zest_id, int znacznik, string[] listaInsert)
        {
            return _polaczenie.WykonajWTransakcji(p =>
            {
                if (p.WykonajPolecenie("update artykul set zestaw = @p1 where art_id = @p0", zest_id, znacznik != 1 || listaInsert.Length > 0 ? "T" : "N") == 0)
                    return false;
                if (znacznik == 1)
                    p.WykonajPolecenie("delete from zestaw where zest_id = @p0", zest_id);
                foreach (string[] s in listaInsert.Select(s => s.Split('|')))
                    p.WykonajPolecenie("insert into zestaw values (@p0, @p1::int, replace(@p2, ',', '.')::numeric) on conflict (zest_id, art_id) do update set ilosc = excluded.ilosc",
                        zest_id, s[0], s[1]);
                return true;
            });
        }

        /// <summary>
        /// Dodaje zamiennik zam_id artykułu art_id (typ 1 - priorytetowy); false gdy już jest.
        /// </summary>
        public bool ZapiszZamiennik(int art_id, int zam_id, int typ_zamiennika)
        {
            return _polaczenie.WykonajPolecenie("insert into zamiennik values (@p0, @p1, @p2) on conflict do nothing", art_id, zam_id, typ_zamiennika) > 0;
        }

        public bool EdytujZamiennik(int art_id, int zam_id, int typ)
        {
            return _polaczenie.WykonajPolecenie("update zamiennik set typ = @p2 where art_id = @p0 and zam_id = @p1", art_id, zam_id, typ) > 0;
        }

        public bool UsunZamiennik(int art_id, int zam_id, int typ_zamiennika)
        {
            return _polaczenie.WykonajPolecenie("delete from zamiennik where art_id = @p0 and zam_id = @p1 and typ = @p2", art_id, zam_id, typ_zamiennika) > 0;
        }

        /// <summary>
        /// Wiersze zamienników (patrz Zamienniki) z dopisanym typem: "…|typ".
        /// </summary>
        public string[] ZwrocListeZamiennikow(int art_id, int kontrId, char ujemny_rabat, int waluta, int waluta_domyslna, bool zaladujCene, int nrMag,
            Dictionary<string, decimal> przeliczniki, Dictionary<decimal, decimal> kursyExportowe, Dictionary<decimal, decimal> kursyDetaliczne, bool zwrocStanMP,
            bool czyTylkoPriorytetowe, bool loadAll)
        {
            return Dopisz(Wiersze("where a.art_id in (select zam_id from (" + Zamienniki + ") z) order by a.prefiks, a.indeks", kontrId, ujemny_rabat, waluta, waluta_domyslna,
                nrMag, zaladujCene, zwrocStanMP, przeliczniki, kursyExportowe, kursyDetaliczne, art_id, czyTylkoPriorytetowe, loadAll),
                Zamienniki, kontrId, nrMag, art_id, czyTylkoPriorytetowe, loadAll);
        }

        /// <summary>
        /// Zamienniki do raportu: "art_id|prefiks|indeks|nazwa|typ|stan" (stan w magazynie nrMag, &lt;= 0 - we wszystkich).
        /// </summary>
        public string[] ZwrocListeZamiennikow(int art_id, int nrMag)
        {
            return _polaczenie.ZwrocTabele("select a.art_id || '|' || a.prefiks || '|' || a.indeks || '|' || coalesce(a.nazwa, '') || '|' || z.typ || '|' || " +
                "coalesce((select sum(s.stan) from stan_magazynowy s where s.art_id = a.art_id and (@p1 <= 0 or s.nr_mag = @p1)), 0) " +
                "from zamiennik z join artykul a on a.art_id = z.zam_id where z.art_id = @p0 order by a.prefiks, a.indeks", art_id, nrMag)
                .Rows.Cast<DataRow>().Select(w => (string)w[0]).ToArray();
        }

        public bool CzyArtykulMaZamiennikiPriorytetowe(int art_id)
        {
            return (bool)_polaczenie.ZwrocWartosc("select exists (select 1 from zamiennik where art_id = @p0 and typ = 1)", art_id);
        }

        /// <summary>
        /// Artykuły, których zamiennikiem jest artId.
        /// </summary>
        public int[] ZwrocArtykulyZastepowane(int artId)
        {
            return _polaczenie.ZwrocTabele("select art_id from zamiennik where zam_id = @p0 order by art_id", artId).Rows.Cast<DataRow>().Select(w => (int)w[0]).ToArray();
        }

        /// <summary>
        /// Tworzy artykuł regenerowany (regeneracja 'T', prefiks i indeks źródłowego z "-R", jego nazwa i grupa, własna cena, jm, VAT,
        /// menedżer, aktywność) i jego rekord regeneracji; false gdy nie ma artykułu źródłowego albo ma już regenerację.
        /// </summary>
        public bool ZapiszArtykulRegeneracja(int artzr_id, decimal cenaZbytu, int nrWalZbytu, int nr_jm, int nrStavkiVat, int uzyt_id, int manager_id, string opis, string aktywny)
        {
            return _polaczenie.WykonajPolecenie(
                "with a as (insert into artykul (prefiks, indeks, nazwa, nr_grupy, cena_zbytu, nr_waluty_zbytu, nr_jm, nr_stawki, uzyt_id, manager_id, aktywny, regeneracja) " +
                "select prefiks, indeks || '-R', nazwa, nr_grupy, @p1, @p2, @p3, @p4, @p5, @p6, @p8, 'T' from artykul where art_id = @p0 on conflict do nothing returning art_id) " +
                "insert into regeneracja (reg_id, artzr_id, opis) select art_id, @p0, @p7 from a",
                artzr_id, cenaZbytu, nrWalZbytu, nr_jm, nrStavkiVat, uzyt_id, manager_id, opis, aktywny) > 0;
        }

        /// <summary>
        /// Zmienia artykuł regenerowany regeneracja_id i jego rekord regeneracji (opis, tylko_fa - tylko na fakturach).
        /// </summary>
        public bool EdytujArtykulRegeneracja(int regeneracja_id, decimal cenaZbytu, int nrWalZbytu, int nrJM, int nrStawkiVat, int uzyt_id, int manager_id, string opis,
            string aktywny, string tylko_fa)
        {
            return _polaczenie.WykonajPolecenie(
                "with r as (update regeneracja set opis = @p6, tylko_fa = @p8 where reg_id = @p0 returning reg_id) update artykul set cena_zbytu = @p1, " +
                "nr_waluty_zbytu = @p2, nr_jm = @p3, nr_stawki = @p4, manager_id = @p5, aktywny = @p7 where art_id in (select reg_id from r)",
                regeneracja_id, cenaZbytu, nrWalZbytu, nrJM, nrStawkiVat, manager_id, opis, aktywny, tylko_fa) > 0;
        }

        /// <summary>
        /// Wiersz artykułu regenerowanego idReg w walucie waluta.
        /// </summary>
        public string ZwrocArtykulRegenerowany(int idReg, int kontrId, int waluta, bool zaladujCeny, int nrMag, bool zwrocStanMP)
        {
            return Wiersze("where a.art_id = @p2 and a.regeneracja = 'T'", kontrId, 'N', waluta, new SVKursyWalut().ZwrocWaluteDomyslna(), nrMag, zaladujCeny, zwrocStanMP,
                null, null, null, idReg).FirstOrDefault();
        }

        /// <summary>
        /// Przypisuje artykuły regeneracjom ("art_id|reg_id"); false gdy któraś regeneracja nie istnieje (jej pary są pomijane).
        /// </summary>
        public bool ZapiszMapowanieRegeneracji(string[] lista_artid_regid)
        {
            return _polaczenie.WykonajWTransakcji(p => lista_artid_regid.Select(m => m.Split('|')).Count(m => p.WykonajPolecenie(
                "insert into regeneracja_mapowanie select @p0::int, reg_id from regeneracja where reg_id = @p1::int on conflict (art_id, reg_id) do update set art_id = excluded.art_id",
                m[0], m[1]) > 0) == lista_artid_regid.Length);
        }

        /// <summary>
        /// Dodatkowe numery artykułu.
        /// </summary>
        public string[] WczytajNumeryArtykulu(int art_id)
        {
            return _polaczenie.ZwrocTabele("select numer from artykul_numer where art_id = @p0 order by numer", art_id).Rows.Cast<DataRow>().Select(w => (string)w[0]).ToArray();
        }

        /// <summary>
        /// Zastępuje dodatkowe numery artykułu podanymi (powtórzone raz).
        /// </summary>
        public bool ZapiszDodatkoweNumeryArtykulu(int art_id, string[] numery)
        {
            return _polaczenie.WykonajWTransakcji(p =>
            {
                p.WykonajPolecenie("delete from artykul_numer where art_id = @p0", art_id);
                p.WykonajPolecenie("insert into artykul_numer select @p0, unnest(@p1) on conflict do nothing", art_id, numery);
                return true;
            });
        }

        public List<SelroTro.Ogolne.Dto.Artykuly.ArtykulNumerDostawcyDto> ZwrocNumeryDostawcy(int artId)
        {
            return _polaczenie.ZwrocTabele("select d.kontr_id, k.skrot, d.symbol from artykul_dostawca d join kontrahent k on k.kontr_id = d.kontr_id " +
                "where d.art_id = @p0 order by k.skrot, d.symbol", artId).Rows.Cast<DataRow>()
                .Select(w => new SelroTro.Ogolne.Dto.Artykuly.ArtykulNumerDostawcyDto { KontrId = (int)w[0], SkrotKontrahenta = w[1] as string, Symbol = (string)w[2] }).ToList();
        }

        /// <summary>
        /// Dopisuje symbole artykułu u dostawców; zwraca liczbę nowych.
        /// </summary>
        public int ZapiszNumeryPowiazane(int artId, SelroTro.Ogolne.Dto.Artykuly.ArtykulNumerDostawcyDto[] numery)
        {
            return _polaczenie.WykonajPolecenie("insert into artykul_dostawca select @p0, unnest(@p1), unnest(@p2) on conflict do nothing",
                artId, numery.Select(n => n.KontrId).ToArray(), numery.Select(n => n.Symbol).ToArray());
        }

        public int UsunNumeryPowiazaneDostawcy(int artId, int kontrId)
        {
            return _polaczenie.WykonajPolecenie("delete from artykul_dostawca where art_id = @p0 and kontr_id = @p1", artId, kontrId);
        }

        /// <summary>
        /// Wstawia rekord (klucz = @p0, uzyt_id = @p1, pola z listy od @p2), o ile klucza jeszcze nie ma.
        /// </summary>
        private char Zapisz(string tabela, string klucz, string[] pola, List<string> lista, string wartosc, int uzyt_id)
        {
            pola = pola.Take(lista.Count).ToArray();
            return _polaczenie.WykonajPolecenie("insert into " + tabela + " (" + klucz + ", uzyt_id" + string.Concat(pola.Select(p => ", " + p.Split(':')[0])) + ") select @p0, @p1" +
                string.Concat(pola.Select((p, i) => ", " + Pole(p, i + 2))) + " where not exists (select 1 from " + tabela + " where " + klucz + " = @p0)",
                new object[] { wartosc, uzyt_id }.Concat(lista).ToArray()) > 0 ? 'T' : 'N';
        }

        /// <summary>
        /// Zmienia rekord id = @p0 (klucz = @p1, uzyt_id = @p2, pola z listy od @p3), o ile klucza nie ma inny rekord.
        /// </summary>
        private char Aktualizuj(string tabela, string klucz, string id, string[] pola, List<string> lista, string wartosc, int uzyt_id, int nr)
        {
            return _polaczenie.WykonajPolecenie("update " + tabela + " set " + klucz + " = @p1, uzyt_id = @p2" +
                string.Concat(pola.Take(lista.Count).Select((p, i) => ", " + p.Split(':')[0] + " = " + Pole(p, i + 3))) +
                " where " + id + " = @p0 and not exists (select 1 from " + tabela + " where " + klucz + " = @p1 and " + id + " <> @p0)",
                new object[] { nr, wartosc, uzyt_id }.Concat(lista).ToArray()) > 0 ? 'T' : 'N';
        }

        /// <summary>
        /// Parametr pola listy rzutowany na typ po dwukropku (pusty tekst - null, przecinek dziesiętny - kropka).
        /// </summary>
        private static string Pole(string pole, int nr)
        {
            return pole.Contains(":") ? "replace(nullif(@p" + nr + ", ''), ',', '.')::" + pole.Split(':')[1] : "@p" + nr;
        }

        /// <summary>
        /// Dopisuje do wierszy artykułów "art_id|…" drugą kolumnę zapytania (art_id, wartość) dla ich art_id.
        /// </summary>
        private string[] Dopisz(string[] wiersze, string sql, params object[] parametry)
        {
            Dictionary<string, string> wartosci = _polaczenie.ZwrocTabele(sql, parametry).Rows.Cast<DataRow>().ToDictionary(w => w[0].ToString(), w => w[1].ToString());
            return wiersze.Select(w => w + "|" + wartosci[w.Split('|')[0]]).ToArray();
        }

        #endregion

        #region Kody kreskowe, zdjęcia, lokalizacje, stany i historia

        /// <summary>
        /// Kolejny numer kodu kreskowego prefiksu z jego licznika; 0 - nie ma takiego prefiksu.
        /// </summary>
        public int ZwrocNumerKoduKreskowego(string prefiks)
        {
            return _polaczenie.ZwrocWartosc("update prefiks set nr_kodu = nr_kodu + 1 where prefiks = @p0 returning nr_kodu", prefiks) as int? ?? 0;
        }

        /// <summary>
        /// zapisz: dopisuje kod artykułowi (false, gdy kod jest zajęty); inaczej zmienia typ kodu artykułu (false, gdy artykuł go nie ma).
        /// </summary>
        public bool ZapiszEdytujKodKreskowy(string kod, int art_id, bool zapisz, string typ)
        {
            return _polaczenie.WykonajPolecenie(zapisz ? "insert into kod_kreskowy (kod, art_id, typ) values (@p0, @p1, @p2) on conflict do nothing"
                : "update kod_kreskowy set typ = @p2 where kod = @p0 and art_id = @p1", kod, art_id, typ) == 1;
        }

        /// <summary>
        /// Dopisuje artykułowi kody "kod[|typ]" (kody innych artykułów pomija); czyNadpisacKodyKreskowe - zamiast jego dotychczasowych kodów.
        /// </summary>
        public void ZapiszKodKreskowyUniv(int art_id, string[] listaKodow, bool czyNadpisacKodyKreskowe)
        {
            _polaczenie.WykonajWTransakcji(p => p.WykonajPolecenie("delete from kod_kreskowy where art_id = @p0 and @p1", art_id, czyNadpisacKodyKreskowe) +
                p.WykonajPolecenie("insert into kod_kreskowy (kod, art_id, typ) select split_part(k, '|', 1), @p0, nullif(split_part(k, '|', 2), '') " +
                    "from unnest(@p1::text[]) k on conflict do nothing", art_id, listaKodow));
        }

        /// <summary>
        /// Kody kreskowe artykułu: "kod|typ".
        /// </summary>
        public string[] ZwrocListeKodowKreskowych(int art_id)
        {
            return _polaczenie.ZwrocTabele("select kod || '|' || coalesce(typ, '') from kod_kreskowy where art_id = @p0 order by kod", art_id)
                .Rows.Cast<DataRow>().Select(w => (string)w[0]).ToArray();
        }

        /// <summary>
        /// Artykuły inne niż idArtykulu, do których należą podane kody (kody zajęte przez inne artykuły).
        /// </summary>
        public List<ArtykulDto> ZwrocArtykuluNaPodstawieKodow(List<KodKreskowyDto> kodyKreskowe, int idArtykulu)
        {
            return _polaczenie.ZwrocTabele("select k.kod, a.art_id, a.prefiks, a.indeks, a.nazwa from kod_kreskowy k join artykul a on a.art_id = k.art_id " +
                "where k.kod = any(@p0) and a.art_id <> @p1 order by k.kod", kodyKreskowe.Select(k => k.Kod).ToArray(), idArtykulu).Rows.Cast<DataRow>()
                .Select(w => new ArtykulDto { ArtId = (int)w["art_id"], Prefiks = (string)w["prefiks"], Indeks = (string)w["indeks"], Nazwa = w["nazwa"] as string, KodKreskowy = (string)w["kod"] })
                .ToList();
        }

        /// <summary>
        /// Te artykuły "prefiks.indeks" z listy, które nie mają kodu kreskowego (w kolejności listy).
        /// </summary>
        public string[] ZwrocListeArtykulowBezKoduImport(string[] listaArt)
        {
            return _polaczenie.ZwrocTabele("select x from unnest(@p0::text[]) with ordinality l(x, n) join artykul a on a.prefiks || '.' || a.indeks = x " +
                "where not exists (select 1 from kod_kreskowy k where k.art_id = a.art_id) order by n", new object[] { listaArt }).Rows.Cast<DataRow>().Select(w => (string)w[0]).ToArray();
        }

        /// <summary>
        /// Zapisuje kody z wierszy "prefiks.indeks|kod"; zwraca wiersze niezapisane (brak artykułu lub kodu, kod innego artykułu).
        /// </summary>
        public string[] ZapiszListeKodowImport(string[] listaKodow)
        {
            return listaKodow.Where(l => _polaczenie.WykonajPolecenie("insert into kod_kreskowy (kod, art_id) select split_part(@p0, '|', 2), art_id from artykul " +
                "where prefiks || '.' || indeks = split_part(@p0, '|', 1) and split_part(@p0, '|', 2) <> '' " +
                "on conflict (kod) do update set typ = kod_kreskowy.typ where kod_kreskowy.art_id = excluded.art_id", l) == 0).ToArray();
        }

        /// <summary>
        /// Zapisuje ścieżkę zdjęć (ustawienie sciezka_zdjec) i każdemu z prefiksów "A;B;…" przypisuje katalog ścieżka/prefiks, zakładając go na dysku.
        /// </summary>
        public void ZapiszSciezkiISynchronizuj(string iSciezka, string iPrefiksy)
        {
            _polaczenie.WykonajPolecenie("insert into ustawienia values ('sciezka_zdjec', @p0) on conflict (nazwa) do update set wartosc = excluded.wartosc", iSciezka);
            foreach (string prefiks in iPrefiksy.Split(';'))
            {
                string katalog = System.IO.Path.Combine(iSciezka, prefiks);
                if (_polaczenie.WykonajPolecenie("update prefiks set sciezka_zdjec = @p1 where prefiks = @p0", prefiks, katalog) == 1)
                    System.IO.Directory.CreateDirectory(katalog);
            }
        }

        /// <summary>
        /// Katalogi zdjęć prefiksów: "prefiks|sciezka".
        /// </summary>
        public string[] ZwrocSciezkiZdjecDoPrefiksow()
        {
            return _polaczenie.ZwrocTabele("select prefiks || '|' || sciezka_zdjec from prefiks where sciezka_zdjec is not null order by prefiks")
                .Rows.Cast<DataRow>().Select(w => (string)w[0]).ToArray();
        }

        /// <summary>
        /// Domyślne lokalizacje podanych artykułów w magazynie.
        /// </summary>
        public ArticleLocationDto[] ZwrocLokalizacjeArtykulow(int[] artykuly_id, int nr_magazynu)
        {
            return _polaczenie.ZwrocTabele("select al.art_id, l.nazwa from artykul_lokalizacja al join lokalizacja l on l.lok_id = al.lok_id " +
                "where al.art_id = any(@p0) and l.nr_mag = @p1 and al.domyslna = 'T' order by al.art_id", artykuly_id, nr_magazynu).Rows.Cast<DataRow>()
                .Select(w => new ArticleLocationDto { ArticleId = (int)w["art_id"], Location = (string)w["nazwa"] }).ToArray();
        }

        /// <summary>
        /// Ustawia artykułom lokalizację o nazwie lokacja (zakładaną, gdy jej brak) jako domyślną w magazynie.
        /// </summary>
        public void UstawLokalizacjeArtykulow(string lokacja, int nr_magazynu, int[] artykuly_id)
        {
            _polaczenie.WykonajWTransakcji(p => p.WykonajPolecenie("insert into lokalizacja (nr_mag, nazwa) values (@p0, @p1) on conflict do nothing", nr_magazynu, lokacja) +
                p.WykonajPolecenie("update artykul_lokalizacja al set domyslna = 'N' from lokalizacja l where l.lok_id = al.lok_id and l.nr_mag = @p0 and al.art_id = any(@p1)",
                    nr_magazynu, artykuly_id) +
                p.WykonajPolecenie("insert into artykul_lokalizacja (art_id, lok_id, domyslna) select unnest(@p2), lok_id, 'T' from lokalizacja where nr_mag = @p0 and nazwa = @p1 " +
                    "on conflict (art_id, lok_id) do update set domyslna = 'T'", nr_magazynu, lokacja, artykuly_id));
        }

        /// <summary>
        /// Artykuły lokalizacji ze stanem na niej i w jej magazynie.
        /// </summary>
        public List<Article> GetArticlesForLocationAndWareHouse(int locationID)
        {
            return ArtykulyNaLokalizacji("", locationID);
        }

        /// <summary>
        /// Artykuły, dla których lokalizacja jest domyślna (także domyślna komisu).
        /// </summary>
        public List<Article> CheckIfLocationIsDefault(int locationID)
        {
            return ArtykulyNaLokalizacji(" and (al.domyslna = 'T' or al.komis_domyslna = 'T')", locationID);
        }

        private List<Article> ArtykulyNaLokalizacji(string warunek, int locationID)
        {
            return _polaczenie.ZwrocTabele("select a.art_id, a.prefiks, a.indeks, a.nazwa, al.stan, coalesce(s.stan, 0) as stan_mag from artykul_lokalizacja al " +
                "join artykul a on a.art_id = al.art_id join lokalizacja l on l.lok_id = al.lok_id left join stan_magazynowy s on s.art_id = al.art_id and s.nr_mag = l.nr_mag " +
                "where al.lok_id = @p0" + warunek + " order by a.prefiks, a.indeks", locationID).Rows.Cast<DataRow>()
                .Select(w => new Article { Id = (int)w["art_id"], Prefix = (string)w["prefiks"], Index = (string)w["indeks"], Name = w["nazwa"] as string,
                    LocationStock = (decimal)w["stan"], WareHouseStock = (decimal)w["stan_mag"] }).ToList();
        }

        /// <summary>
        /// Zeruje niezerowe stany artykułów na lokalizacji (w historii użytkownika jako 'Z'); domyślne lokalizacje komisu tylko przy komis_domyslna.
        /// </summary>
        public bool ResetTotalState(int locationID, int userID, bool komis_domyslna)
        {
            return _polaczenie.WykonajPolecenie("with z as (update artykul_lokalizacja n set stan = 0 from artykul_lokalizacja s " +
                "where s.art_id = n.art_id and s.lok_id = n.lok_id and n.lok_id = @p0 and s.stan <> 0 and (@p2 or s.komis_domyslna = 'N') returning n.art_id, n.lok_id, s.stan) " +
                "insert into lokalizacja_hist (art_id, lok_id, stan, uzyt_id, operacja) select art_id, lok_id, stan, @p1, 'Z' from z", locationID, userID, komis_domyslna) > 0;
        }

        /// <summary>
        /// Zdejmuje z lokalizacji wszystkie artykuły albo (onlyZeroAndNotDefaultLocations) tylko te z zerowym stanem, dla których nie jest domyślna.
        /// </summary>
        public bool RemoveArticlesFromLocation(int locationID, int userID, bool onlyZeroAndNotDefaultLocations)
        {
            return UsunZLokalizacji("lok_id = @p1 and (not @p2 or stan = 0 and domyslna = 'N' and komis_domyslna = 'N')", userID, locationID, onlyZeroAndNotDefaultLocations) > 0;
        }

        /// <summary>
        /// Zdejmuje z lokalizacji artykuły z zerowym stanem, dla których nie jest domyślna (domyślnej komisu - tylko przy komis_domyslna).
        /// </summary>
        public bool RemoveArticlesWithZeroLocation(int locationID, int userID, bool komis_domyslna)
        {
            return UsunZLokalizacji("lok_id = @p1 and stan = 0 and domyslna = 'N' and (@p2 or komis_domyslna = 'N')", userID, locationID, komis_domyslna) > 0;
        }

        /// <summary>
        /// Zdejmuje z każdej lokalizacji artykuły z zerowym stanem, dla których nie jest domyślna; komunikat dla każdej lokalizacji.
        /// </summary>
        public List<string> RemoveAllArticlesWithZeroLication(List<int> locationIDs, int userID)
        {
            return locationIDs.Select(l => _polaczenie.ZwrocWartosc("select nazwa from lokalizacja where lok_id = @p0", l) is string nazwa
                ? $"Lokalizacja {nazwa}: zdjęte artykuły z zerowym stanem: {UsunZLokalizacji("lok_id = @p1 and stan = 0 and domyslna = 'N' and komis_domyslna = 'N'", userID, l)}"
                : $"Brak lokalizacji {l}").ToList();
        }

        /// <summary>
        /// Zdejmuje wszystkie artykuły ze wszystkich lokalizacji magazynu.
        /// </summary>
        public bool RemoveArticlesForWareHouse(int wareHouseID, int userID)
        {
            return UsunZLokalizacji("lok_id in (select lok_id from lokalizacja where nr_mag = @p1)", userID, wareHouseID) > 0;
        }

        public bool RemoveArticleFromLocalisation(Article article, int localisationId, int userId)
        {
            return UsunZLokalizacji("art_id = @p1 and lok_id = @p2", userId, article.Id, localisationId) > 0;
        }

        /// <summary>
        /// Usuwa powiązania artykułów z lokalizacjami spełniające warunek (parametry od @p1), zapisując je w historii użytkownika jako 'U'; zwraca ich liczbę.
        /// </summary>
        private int UsunZLokalizacji(string warunek, int userID, params object[] parametry)
        {
            return _polaczenie.WykonajPolecenie("with u as (delete from artykul_lokalizacja where " + warunek + " returning art_id, lok_id, stan) " +
                "insert into lokalizacja_hist (art_id, lok_id, stan, uzyt_id, operacja) select art_id, lok_id, stan, @p0, 'U' from u", new object[] { userID }.Concat(parametry).ToArray());
        }

        /// <summary>
        /// Stany podanych artykułów w magazynach.
        /// </summary>
        public List<WarehouseStock> ReturnStockStatusForItem(List<int> artIds)
        {
            return _polaczenie.ZwrocTabele("select s.art_id, s.nr_mag, m.nazwa, s.stan from stan_magazynowy s left join magazyn m on m.nr_mag = s.nr_mag " +
                "where s.art_id = any(@p0) order by s.art_id, s.nr_mag", artIds.ToArray()).Rows.Cast<DataRow>()
                .Select(w => new WarehouseStock { ArticleId = (int)w["art_id"], WareHouseId = (int)w["nr_mag"], WareHouseName = w["nazwa"] as string, Stock = (decimal)w["stan"] }).ToList();
        }

        /// <summary>
        /// Zapisuje stan MP artykułu.
        /// </summary>
        public void AktualizujStanMP(int art_id, int stan)
        {
            _polaczenie.WykonajPolecenie("insert into stan_mp (art_id, stan) select art_id, @p1 from artykul where art_id = @p0 " +
                "on conflict (art_id) do update set stan = excluded.stan", art_id, stan);
        }

        /// <summary>
        /// Przelicza stany MP procedurą przelicz_stany_mp: 0 - poprawnie, 1 - błąd.
        /// </summary>
        public int AktualizujStanyMP()
        {
            try
            {
                return (int)_polaczenie.ZwrocWartosc("select przelicz_stany_mp()");
            }
            catch (System.Exception)
            {
                return 1;
            }
        }

        /// <summary>
        /// Ilość sprzedaży utraconej na artykule w okresie (daty włącznie).
        /// </summary>
        public decimal UtraconaSprzedaz(int artId, System.DateTime dataOd, System.DateTime dataDo)
        {
            return (decimal)_polaczenie.ZwrocWartosc("select coalesce(sum(ilosc), 0) from utracona_sprzedaz where art_id = @p0 and data between @p1::date and @p2::date",
                artId, dataOd, dataDo);
        }

        /// <summary>
        /// Pozycje zamówień filii z artykułem od dnia dataOd (YYYY-MM-DD).
        /// </summary>
        public DataTable ZaladujZamowieniaDlaArtykulu(int art_id, int filia_id, string dataOd)
        {
            return _polaczenie.ZwrocTabele("select z.zam_id, z.nr_zamowienia, z.data, z.kontr_id, k.skrot, p.ilosc from zamowienie z join zamowienie_pozycja p on p.zam_id = z.zam_id " +
                "left join kontrahent k on k.kontr_id = z.kontr_id where p.art_id = @p0 and z.filia_id = @p1 and z.data >= @p2::date order by z.data, z.zam_id", art_id, filia_id, dataOd);
        }

        public int CountNewArticles()
        {
            return (int)_polaczenie.ZwrocWartosc("select count(*)::int from artykul where nowy = 'T'");
        }

        public bool SetNewArticlesAsHandled()
        {
            _polaczenie.WykonajPolecenie("update artykul set nowy = 'N' where nowy = 'T'");
            return true;
        }

        #endregion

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
            return _polaczenie.ZwrocWiersze(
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
            return _polaczenie.ZwrocWiersze("select art_id || '|' || prefiks || '|' || indeks || '|' || coalesce(nazwa, '') from artykul where art_id = any(@p0) order by art_id", artIds);
        }

        /// <summary>
        /// Pozycje listy "prefiks.indeks", których nie ma wśród artykułów.
        /// </summary>
        public string[] WeryfikujListeArtykulow(string[] lista)
        {
            return _polaczenie.ZwrocWiersze("select x from unnest(@p0) with ordinality u(x, n) where not exists (select 1 from artykul a where a.prefiks || '.' || a.indeks = x) order by n",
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
            return _polaczenie.ZwrocWiersze("select s.nr_mag || '|' || coalesce(m.nazwa, '') || '|' || s.stan from stan_magazynowy s left join magazyn m on m.nr_mag = s.nr_mag " +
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

        /// <summary>
        /// Prefiks i indeks artykułu; null gdy go nie ma.
        /// </summary>
        public NumerMotonetDto ZwrocPrefiksIndeks(int artId)
        {
            return _polaczenie.ZwrocTabele("select prefiks, indeks from artykul where art_id = @p0", artId).Rows.Cast<DataRow>()
                .Select(w => new NumerMotonetDto { Prefiks = (string)w["prefiks"], Indeks = (string)w["indeks"] }).FirstOrDefault();
        }

        /// <summary>
        /// "prefiks.indeks" artykułu o kodzie kreskowym; null gdy kodu nie ma.
        /// </summary>
        public string ZwrocPrefiksIndeksKodKreskowy(string kod)
        {
            return (string)_polaczenie.ZwrocWartosc("select a.prefiks || '.' || a.indeks from kod_kreskowy k join artykul a on a.art_id = k.art_id where k.kod = @p0", kod);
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

        #region WSTerminal: wyszukiwanie artykułów
        /// <summary>Artykuły prefiksu o indeksie od podanego początku: "art_id|mag_id|indeks|nazwa|stan w magazynie|stan w lokalizacji".</summary>
        public string[] ZwrocArtykulyOPoczatkuIndeksu(int nrMagazynu, int lokalizacjaId, string prefiks, string indeks)
        {
            return _polaczenie.ZwrocWiersze("select a.art_id, s.mag_id, a.indeks, a.nazwa, coalesce(s.stan, 0)::text, coalesce(l.stan, 0)::text from artykul a " +
                "left join stan_magazynowy s on s.art_id = a.art_id and s.nr_mag = @p0 left join artykul_lokalizacja l on l.art_id = a.art_id and l.lok_id = @p1 " +
                "where a.prefiks = @p2 and a.indeks like @p3 || '%' order by a.indeks", nrMagazynu, lokalizacjaId, prefiks, indeks);
        }
        #endregion

        #region Import cen specjalnych

        /// <summary>
        /// Ceny specjalne "prefiks.indeks|cena" dla każdego z kontrahentów w okresie (istniejące zastąpione); zwraca wiersze z nieznanym artykułem.
        /// </summary>
        public string[] ImportCenSpecjalnych(string[] lista, int[] listaKontr, System.DateTime dataOd, System.DateTime dataDo, bool profi_auto)
        {
            return _polaczenie.ZwrocWiersze("with r as (select w, a.art_id, replace(split_part(w, '|', 2), ',', '.') c from unnest(@p0) w left join artykul a on a.prefiks || '.' || a.indeks = split_part(w, '|', 1)), " +
                "i as (insert into cena_specjalna (art_id, kontr_id, cena, data_od, data_do, profi_auto) select art_id, k, c::numeric, @p2, @p3, @p4 from r, unnest(@p1) k where art_id is not null " +
                "on conflict (art_id, kontr_id) do update set cena = excluded.cena, data_od = excluded.data_od, data_do = excluded.data_do, profi_auto = excluded.profi_auto) " +
                "select w from r where art_id is null", lista, listaKontr, dataOd, dataDo, profi_auto);
        }

        /// <summary>Usuwa ceny specjalne kontrahentów; false gdy nie mieli żadnej.</summary>
        public bool UsunCenySpecjalne(int[] lista_kontr)
        {
            return _polaczenie.WykonajPolecenie("delete from cena_specjalna where kontr_id = any(@p0)", lista_kontr) > 0;
        }

        #endregion

        #region WSEZwroty
        /// <summary>Pozycje wystawionych FA/PG z artykułem o prefiksie i indeksie od podanego początku i nazwie zawierającej podaną, z ilością
        /// pomniejszoną o korekty dokumentu (tylko ta, której zostało więcej niż 0).</summary>
        public List<SelroTro.Ogolne.Dto.Artykuly.ArtykulDoZwrotuDto> ZwrocListeArtykulowDoZwrotu(string prefiks, string indeks, string nazwa)
        {
            return _polaczenie.ZwrocTabele("select * from (select a.prefiks, a.indeks, a.nazwa, p.ilosc + coalesce((select sum(c.ilosc) from dokument_pozycja c join dokument k " +
                "using (dok_id) where k.dok_id_korygowany = d.dok_id and c.art_id = p.art_id), 0) as ilosc, p.cena, d.nr_dokumentu, d.data from dokument_pozycja p join dokument d " +
                "using (dok_id) join artykul a using (art_id) where d.typ in ('FA', 'PG') and d.w_przygotowaniu = 'N' and a.prefiks ilike @p0 || '%' and a.indeks ilike @p1 || '%' " +
                "and coalesce(a.nazwa, '') ilike '%' || @p2 || '%') x where ilosc > 0 order by data desc, nr_dokumentu", prefiks, indeks, nazwa).Rows.Cast<DataRow>()
                .Select(w => new SelroTro.Ogolne.Dto.Artykuly.ArtykulDoZwrotuDto { Prefiks = (string)w[0], Indeks = (string)w[1], Nazwa = w[2] as string,
                    MozliwaIlosc = System.Convert.ToDouble(w[3]), Cena = System.Convert.ToDouble(w[4]), NumerFA_PG = w[5] as string, DataWystawieniaDokumentu = (System.DateTime)w[6] }).ToList();
        }
        #endregion
    }
}

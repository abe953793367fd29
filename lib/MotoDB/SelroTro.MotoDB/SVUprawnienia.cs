using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelroTro.MotoCls.Uprawnienia;
using SelroTro.Ogolne.Models;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Słownik uprawnień (uprawnienie), profile uprawnień z ich kodami, uprawnienia użytkowników w filiach
    /// (kody profilu obowiązują w każdej filii użytkownika), uprawnienia do prefiksów i historia zmian.
    /// Kody spoza słownika, filie i prefiksy, których nie ma, są przy zapisie pomijane.
    /// </summary>
    public class SVUprawnienia
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        /// <summary>
        /// Słownik uprawnień: "numer|kod|nazwa".
        /// </summary>
        public string[] ZwrocSlownikUprawnien()
        {
            return Slownik("kod || '|' || coalesce(nazwa, '')");
        }

        public string[] ZwrocSlownikNrKodUprawnienia()
        {
            return Slownik("kod");
        }

        public string[] ZwrocSlownikNumerNazwaUprawnienia()
        {
            return Slownik("coalesce(nazwa, '')");
        }

        public Permission[] QueryPermissions()
        {
            return QueryPermissions("");
        }

        /// <summary>
        /// Uprawnienia, których kod lub nazwa zawiera filtr (bez względu na wielkość liter).
        /// </summary>
        public Permission[] QueryPermissions(string filter)
        {
            return _polaczenie.ZwrocTabele(
                "select * from uprawnienie where strpos(lower(kod || ' ' || coalesce(nazwa, '')), lower(@p0)) > 0 order by numer", filter ?? "")
                .Rows.Cast<DataRow>().Select(w => new Permission { Id = (int)w["numer"], Code = (string)w["kod"], Name = w["nazwa"] as string }).ToArray();
        }

        /// <summary>
        /// Uprawnienia użytkownika: własne w filiach i kody profilu nrProfilu w każdej jego filii (ZProfilu).
        /// </summary>
        public DcUprawnienie[] ZwrocListeUprawnien(int uzytId, int nrProfilu)
        {
            return _polaczenie.ZwrocTabele(
                "select s.numer, s.kod, s.nazwa, x.filia_id, x.z_profilu from (" +
                "select kod, filia_id, false as z_profilu from uprawnienie_uzytkownika where uzyt_id = @p0 union " +
                "select k.kod, uf.filia_id, true from profil_uprawnien_kod k join uzytkownik_filia uf on uf.uzyt_id = @p0 where k.nr_profilu = @p1" +
                ") x join uprawnienie s on s.kod = x.kod order by x.filia_id, s.numer, x.z_profilu", uzytId, nrProfilu)
                .Rows.Cast<DataRow>().Select(w => new DcUprawnienie
                {
                    Numer = (int)w["numer"], Kod = (string)w["kod"], Nazwa = w["nazwa"] as string, FiliaId = (int)w["filia_id"], ZProfilu = (bool)w["z_profilu"]
                }).ToArray();
        }

        /// <summary>
        /// Kody użytkownika w filii razem z kodami profilu, gdy filia jest filią użytkownika.
        /// </summary>
        public string[] ZwrocKodyUprawnien(int uzyt_id, int nrProfilu, int filiaId)
        {
            return _polaczenie.ZwrocWiersze(
                "select kod from uprawnienie_uzytkownika where uzyt_id = @p0 and filia_id = @p2 union select kod from profil_uprawnien_kod " +
                "where nr_profilu = @p1 and exists (select 1 from uzytkownik_filia where uzyt_id = @p0 and filia_id = @p2) order by 1",
                uzyt_id, nrProfilu, filiaId);
        }

        /// <summary>
        /// Filie ("filia_id|skrot"), w których użytkownik ma kod uprawnienia (sam lub z profilu); admin - wszystkie.
        /// </summary>
        public string[] ZwrocFilieZUprawnieniem(int uzytId, int nrProfilu, string kodUprawnienia, bool admin)
        {
            return _polaczenie.ZwrocWiersze(
                "select filia_id || '|' || skrot from filia f where @p3 " +
                "or exists (select 1 from uprawnienie_uzytkownika u where u.uzyt_id = @p0 and u.filia_id = f.filia_id and u.kod = @p2) " +
                "or exists (select 1 from profil_uprawnien_kod k join uzytkownik_filia uf on uf.uzyt_id = @p0 and uf.filia_id = f.filia_id " +
                "where k.nr_profilu = @p1 and k.kod = @p2) order by filia_id", uzytId, nrProfilu, kodUprawnienia, admin);
        }

        /// <summary>
        /// Nowy profil; false, gdy nazwa jest zajęta.
        /// </summary>
        public bool ZapiszProfilUprawnien(string nazwa)
        {
            return _polaczenie.WykonajPolecenie("insert into profil_uprawnien (nazwa) values (@p0) on conflict (nazwa) do nothing", nazwa) > 0;
        }

        public bool EdytujProfilUprawnien(int nr_profilu, string nazwa)
        {
            return _polaczenie.WykonajPolecenie(
                "update profil_uprawnien set nazwa = @p1 where nr_profilu = @p0 " +
                "and not exists (select 1 from profil_uprawnien where nazwa = @p1 and nr_profilu <> @p0)", nr_profilu, nazwa) > 0;
        }

        public bool UsunProfilUprawnien(int nr_profilu)
        {
            return _polaczenie.WykonajPolecenie("delete from profil_uprawnien where nr_profilu = @p0", nr_profilu) > 0;
        }

        /// <summary>
        /// Dodaje i odbiera kody profilu, zapisując, kto go zmienił; false, gdy profilu nie ma.
        /// </summary>
        public bool ZapiszUprawnienia(string[] listaDodanych, string[] listaUsunietych, int nrProfilu, int idZapisujacego)
        {
            return Convert.ToInt32(_polaczenie.ZwrocWartosc(
                "with p as (update profil_uprawnien set zmienil = @p3, data_zmiany = now() where nr_profilu = @p2 returning nr_profilu), " +
                "d as (delete from profil_uprawnien_kod k using p where k.nr_profilu = p.nr_profilu and k.kod = any(@p1::text[])), " +
                "i as (insert into profil_uprawnien_kod select p.nr_profilu, s.kod from p, uprawnienie s where s.kod = any(@p0::text[]) on conflict do nothing) " +
                "select count(*) from p", listaDodanych, listaUsunietych, nrProfilu, idZapisujacego)) > 0;
        }

        /// <summary>
        /// Dodaje i odbiera uprawnienia użytkownika podane jako "filia_id|kod"; false, gdy użytkownika nie ma.
        /// </summary>
        public bool ZapiszUprawnieniaUzytkownika(string[] listaDodanych, string[] listaUsunietych, int uzytid)
        {
            return Convert.ToInt32(_polaczenie.ZwrocWartosc(
                "with u as (select uzyt_id from uzytkownik where uzyt_id = @p2), " +
                "d as (delete from uprawnienie_uzytkownika w using u where w.uzyt_id = u.uzyt_id and w.filia_id || '|' || w.kod = any(@p1::text[])), " +
                "i as (insert into uprawnienie_uzytkownika (uzyt_id, filia_id, kod) select distinct u.uzyt_id, f.filia_id, s.kod " +
                "from u, unnest(@p0::text[]) x join filia f on f.filia_id::text = split_part(x, '|', 1) join uprawnienie s on s.kod = split_part(x, '|', 2) " +
                "where not exists (select 1 from uprawnienie_uzytkownika w where w.uzyt_id = u.uzyt_id and w.filia_id = f.filia_id and w.kod = s.kod)) " +
                "select count(*) from u", listaDodanych, listaUsunietych, uzytid)) > 0;
        }

        /// <summary>
        /// Odbiera użytkownikowi wszystkie kody we wszystkich filiach; false, gdy nie miał żadnego.
        /// </summary>
        public bool UsunUprawnieniaUzytkownika(int uzytId)
        {
            return _polaczenie.WykonajPolecenie("delete from uprawnienie_uzytkownika where uzyt_id = @p0", uzytId) > 0;
        }

        /// <summary>
        /// Prefiksy (marki), do których użytkownik ma uprawnienie.
        /// </summary>
        public string[] ZwrocUprawnieniaPrefiks(int uzytId)
        {
            return _polaczenie.ZwrocWiersze("select prefiks from uprawnienie_prefiks where uzyt_id = @p0 order by prefiks", uzytId);
        }

        /// <summary>
        /// Zastępuje prefiksy użytkownika podanymi (istniejącymi w słowniku prefiksów).
        /// </summary>
        public bool ZapiszUprawnieniaPrefiks(int uzytId, List<string> prefiksy)
        {
            _polaczenie.WykonajPolecenie(
                "with d as (delete from uprawnienie_prefiks where uzyt_id = @p0 and not prefiks = any(@p1::text[])) " +
                "insert into uprawnienie_prefiks select u.uzyt_id, p.prefiks from uzytkownik u, prefiks p " +
                "where u.uzyt_id = @p0 and p.prefiks = any(@p1::text[]) on conflict do nothing", uzytId, prefiksy.ToArray());
            return true;
        }

        public bool ZapiszHistorieZmianUzytkownika(int idUzytkownika, int idZapisujacego, List<string> zmiany)
        {
            return ZapiszHistorie(idUzytkownika, null, idZapisujacego, zmiany);
        }

        public bool ZapiszHistorieZmianGrupUprawnien(int idGrupy, int idZapisujacego, List<string> zmiany)
        {
            return ZapiszHistorie(null, idGrupy, idZapisujacego, zmiany);
        }

        /// <summary>
        /// Każdy opis zmiany jako osobny wpis historii; false, gdy lista jest pusta.
        /// </summary>
        private bool ZapiszHistorie(int? uzytId, int? nrProfilu, int idZapisujacego, List<string> zmiany)
        {
            return _polaczenie.WykonajPolecenie(
                "insert into uprawnienie_hist (uzyt_id, nr_profilu, zapisujacy_id, zmiana) select @p0::int, @p1::int, @p2, unnest(@p3::text[])",
                uzytId, nrProfilu, idZapisujacego, zmiany.ToArray()) > 0;
        }

        private string[] Slownik(string pola)
        {
            return _polaczenie.ZwrocWiersze("select numer || '|' || " + pola + " from uprawnienie order by numer");
        }

        #region WSTerminal: logowanie
        /// <summary>Czy użytkownik ma własny kod uprawnienia w filii.</summary>
        public bool SprawdzUprawnienie(int uzyt_id, string kod, int filiaId)
        {
            return _polaczenie.ZwrocWartosc("select 1 from uprawnienie_uzytkownika where uzyt_id = @p0 and kod = @p1 and filia_id = @p2", uzyt_id, kod, filiaId) != null;
        }
        #endregion
    }
}

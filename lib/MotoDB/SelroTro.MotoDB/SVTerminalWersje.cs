using System;
using System.IO;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Wersje aplikacji terminalowych (terminal_wersja: pliki wersji leżą w lokalnym folderze sciezka)
    /// i zgłoszenia terminali o aktualizacji (terminal_aktualizacja).
    /// </summary>
    public class SVTerminalWersje
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        /// <summary>
        /// Wersje "wersja_id|aplikacja|nr_wersji|sciezka|data_wersji|zaktualizowano"; z wersjaAktualna tylko najnowsza wersja każdej aplikacji.
        /// </summary>
        public string[] ZwrocWersje(bool wersjaAktualna)
        {
            return _polaczenie.ZwrocWiersze("select concat_ws('|', wersja_id, aplikacja, nr_wersji, coalesce(sciezka, ''), coalesce(data_wersji::text, ''), coalesce(zaktualizowano, '')) " +
                "from terminal_wersja w where not @p0 or not exists (select 1 from terminal_wersja n where n.aplikacja = w.aplikacja and " +
                "(n.data_wersji, n.wersja_id) > (w.data_wersji, w.wersja_id)) order by aplikacja, data_wersji, wersja_id", wersjaAktualna);
        }

        /// <summary>
        /// Terminale zaktualizowane do wersji: "pc|ip|zaktualizowano|data".
        /// </summary>
        public string[] ZwrocZaktualizowaneTerminale(int wersjaId)
        {
            return _polaczenie.ZwrocWiersze("select concat_ws('|', coalesce(pc, ''), coalesce(ip, ''), coalesce(zaktualizowano, ''), to_char(data, 'YYYY-MM-DD HH24:MI:SS')) " +
                "from terminal_aktualizacja where wersja_id = @p0 order by data", wersjaId);
        }

        /// <summary>
        /// Usuwa wersję z bazy razem ze zgłoszeniami terminali; folder wersji zostaje.
        /// </summary>
        public bool UsunWersjeAplikacji(int wersjaId)
        {
            return _polaczenie.WykonajPolecenie("delete from terminal_wersja where wersja_id = @p0", wersjaId) == 1;
        }

        /// <summary>
        /// Zakłada (wersjaId &lt;= 0) albo zmienia wersję; zwraca jej numer, 0 gdy folderu wersji nie ma, aplikacja ma już
        /// wersję o tym numerze albo nie ma wersji wersjaId.
        /// </summary>
        public int ZapiszWersjeAplikacjiTerminalowej(int wersjaId, string aplikacja, string nrWersji, string sciezkaDoWersji, DateTime dataWersji, string zaktualizowano)
        {
            if (!Directory.Exists(sciezkaDoWersji))
                return 0;
            return (int?)_polaczenie.ZwrocWartosc(wersjaId <= 0
                ? "insert into terminal_wersja (aplikacja, nr_wersji, sciezka, data_wersji, zaktualizowano) values (@p1, @p2, @p3, @p4, @p5) on conflict do nothing returning wersja_id"
                : "update terminal_wersja set aplikacja = @p1, nr_wersji = @p2, sciezka = @p3, data_wersji = @p4, zaktualizowano = @p5 where wersja_id = @p0 and not exists " +
                  "(select 1 from terminal_wersja where aplikacja = @p1 and nr_wersji = @p2 and wersja_id <> @p0) returning wersja_id",
                wersjaId, aplikacja, nrWersji, sciezkaDoWersji, dataWersji.Date, zaktualizowano) ?? 0;
        }

        #region WSTerminal: logowanie i aktualizacje
        /// <summary>Aktywny użytkownik o identyfikatorze "UZ" + uzytkownik.kod_kreskowy: {uzyt_id, imie nazwisko, login}; puste pola, gdy go nie ma.</summary>
        public string[] WeryfikujUzytkownikaMagazynu(string kodKreskowy)
        {
            var w = _polaczenie.ZwrocWiersze("select uzyt_id, concat_ws(' ', imie, nazwisko), login from uzytkownik where aktywny = 'T' and 'UZ' || kod_kreskowy = @p0", kodKreskowy);
            return w.Length > 0 ? w[0].Split('|') : new[] { "", "", "" };
        }

        /// <summary>Folder plików wersji; null, gdy wersji nie ma.</summary>
        public string ZwrocSciezkeDoWersji(int wersjaId)
        {
            return (string)_polaczenie.ZwrocWartosc("select sciezka from terminal_wersja where wersja_id = @p0", wersjaId);
        }

        /// <summary>Id najnowszej wersji aplikacji (data_wersji, potem wersja_id); 0, gdy nie ma żadnej.</summary>
        public int ZwrocOstatniaWersja(string aplikacja)
        {
            return (int?)_polaczenie.ZwrocWartosc("select wersja_id from terminal_wersja where aplikacja = @p0 order by data_wersji desc nulls last, wersja_id desc limit 1", aplikacja) ?? 0;
        }

        /// <summary>Czy urządzenie nie zgłosiło jeszcze aktualizacji do najnowszej wersji aplikacji (wersjaId).</summary>
        public bool SprawdzCzyJestNowaWersja(string nazwaUrzadzenia, string aplikacja, out int wersjaId)
        {
            wersjaId = ZwrocOstatniaWersja(aplikacja);
            return wersjaId > 0 && _polaczenie.ZwrocWartosc("select 1 from terminal_aktualizacja where wersja_id = @p0 and pc = @p1", wersjaId, nazwaUrzadzenia) == null;
        }

        /// <summary>Zgłoszenie terminala o aktualizacji do wersji.</summary>
        public void WstawInformacjeOAktualizacji(int wersjaId, string ip, string pc, string zaktualizowano)
        {
            _polaczenie.WykonajPolecenie("insert into terminal_aktualizacja (wersja_id, ip, pc, zaktualizowano) values (@p0, @p1, @p2, @p3)", wersjaId, ip, pc, zaktualizowano);
        }
        #endregion
    }
}

using System;
using System.Data;
using System.IO;
using System.Linq;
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
    }
}

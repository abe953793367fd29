using System;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB
{
    public class SVInne
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        /// <summary>
        /// Wartość ustawienia o podanej nazwie z tabeli ustawienia; "" gdy go nie ma.
        /// </summary>
        public string OdczytajWartoscUstawienia(string nazwa)
        {
            return Convert.ToString(_polaczenie.ZwrocWartosc("select wartosc from ustawienia where nazwa = @p0", nazwa));
        }

        #region WSTerminal: obsługa terminali
        /// <summary>Czy magazyn jest obsługiwany terminalami (magazyn.terminal 'T').</summary>
        public bool SprawdzObslugeTerminali(int nrMagazynu)
        {
            return _polaczenie.ZwrocWartosc("select 1 from magazyn where nr_mag = @p0 and terminal = 'T'", nrMagazynu) != null;
        }
        #endregion

        #region WSMotoKlient: test usługi
        /// <summary>Test połączenia z bazą: nazwa bazy, czas serwera bazy, wersja schematu (ustawienia wersja_bazy).</summary>
        public string[] TestWS() => (string[])_polaczenie.ZwrocWartosc("select array[current_database(), to_char(now(), 'YYYY-MM-DD HH24:MI:SS'), " +
            "(select wartosc from ustawienia where nazwa = 'wersja_bazy')]");
        #endregion
    }
}

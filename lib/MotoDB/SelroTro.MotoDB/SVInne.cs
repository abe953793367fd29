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
    }
}

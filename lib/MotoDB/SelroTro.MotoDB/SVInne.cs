using System;
using System.Collections.Generic;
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

        #region WSInne: dokumenty HTML, e-commerce
        public string GetHtml(string documentId) => _polaczenie.ZwrocWartosc("select html from dokument where dok_id::text = @p0", documentId) as string;

        public string GetDocumentNumber(string documentId) => _polaczenie.ZwrocWartosc("select nr_dokumentu from dokument where dok_id::text = @p0", documentId) as string;

        public bool SprawdzAutomatyczneZamawianieBL() => (bool)_polaczenie.ZwrocWartosc("select wartosc::jsonb @> '{\"AutomaticOrdering\": true, \"BaseLinkerRunning\": true}' from ustawienia where nazwa = 'ecommerce'");

        public List<string> ReturnEksternalServicesConfig() => new List<string>(_polaczenie.ZwrocWiersze("select 'BaseLinker' from ustawienia where nazwa = 'ecommerce' and wartosc::jsonb ->> 'BaseLinkerToken' <> ''"));
        #endregion
    }
}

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
    }
}

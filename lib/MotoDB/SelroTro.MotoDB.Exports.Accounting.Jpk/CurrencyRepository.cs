using System.Data;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB.Exports.Accounting.Jpk
{
    /// <summary>
    /// Waluta domyślna (DomyslnyKodWaluty JPK).
    /// </summary>
    public class CurrencyRepository
    {
        private readonly IConnectionHandler _polaczenie;

        public CurrencyRepository(IDbConnection polaczenie)
        {
            _polaczenie = new SimpleConnectionHandler(polaczenie);
        }

        /// <summary>Symbol waluty z domyslna 'T', inaczej PLN.</summary>
        public string Domyslna() => (string)_polaczenie.ZwrocWartosc("select coalesce((select symbol from waluta where domyslna = 'T' limit 1), 'PLN')");
    }
}

/*
 * Reads discount group names from baza_rabatowa, keyed by group number, for naming rows elsewhere.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB.KsztaltowanieCeny.Services.Helpers
{
    /// <summary>
    /// Grupy rabatowe kształtowania cen.
    /// </summary>
    public class DiscoutGroupSource
    {
        /// <summary>
        /// Uses its own SimpleConnectionHandler, not the one held by callers such as
        /// ContractorMinMarginSource.
        /// </summary>
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        /// <summary>
        /// Nazwy grup według numeru.
        /// </summary>
        public Dictionary<int, string> GetAll()
        {
            // Runs one query per call; nothing is cached.
            return _polaczenie.ZwrocTabele("select baza, nazwa from baza_rabatowa").Rows.Cast<DataRow>().ToDictionary(w => (int)w["baza"], w => w["nazwa"] as string);
        }
    }
}

using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Słowniki cenowe: stawki VAT i przeliczniki prefiksów.
    /// </summary>
    public class SVCeny
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        /// <summary>
        /// Aktywne stawki VAT jako "procent;symbol" (symbol to dwucyfrowy numer stawki), łączone '|':
        /// na pierwszym miejscu VAT zwrotny ("0;00"), na drugim pozostałe ("23;01|8;03").
        /// </summary>
        public List<string> ZwrocSlownikVAT()
        {
            return _polaczenie.ZwrocTabele(
                "select string_agg(s, '|') filter (where zwrotna = 'T'), string_agg(s, '|') filter (where zwrotna = 'N') " +
                "from (select zwrotna, procent || ';' || lpad(nr_stawki::text, 2, '0') as s from stawka_vat where aktywna = 'T' order by nr_stawki) v")
                .Rows[0].ItemArray.Select(w => w.ToString()).ToList();
        }

        /// <summary>
        /// Przelicznik każdego prefiksu (prefiks → współczynnik); bez prefiksów słownik jest pusty.
        /// </summary>
        public Dictionary<string, decimal> ZwrocPrzelicznikiPrefiks()
        {
            return _polaczenie.ZwrocTabele("select prefiks, przelicznik from prefiks order by prefiks").Rows.Cast<DataRow>()
                .ToDictionary(w => (string)w[0], w => (decimal)w[1]);
        }
    }
}

using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Słowniki cenowe: stawki VAT, przeliczniki prefiksów i kursy walut do cen artykułów.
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

        /// <summary>
        /// Kurs eksportowy każdej waluty (numer waluty → kurs): z najnowszej obowiązującej tabeli rodzaju 'E', bez niej kurs waluty.
        /// </summary>
        public Dictionary<decimal, decimal> ZwrocKursyExportoweDlaWalutySl()
        {
            return Kursy("E");
        }

        /// <summary>
        /// Kurs detaliczny każdej waluty: z najnowszej obowiązującej tabeli rodzaju 'D', bez niej kurs waluty.
        /// </summary>
        public Dictionary<decimal, decimal> ZwrocKursyDetaliczneDlaWalutySl()
        {
            return Kursy("D");
        }

        private Dictionary<decimal, decimal> Kursy(string rodzaj)
        {
            return _polaczenie.ZwrocTabele(
                "select w.nr_waluty::numeric, coalesce((select k.kurs from kurs_waluty k join tabela_kursow t using (id_tabeli) where k.nr_waluty = w.nr_waluty " +
                "and t.rodzaj = @p0 and t.data_obowiazywania <= current_date order by t.data_obowiazywania desc, t.id_tabeli desc limit 1), w.kurs) from waluta w",
                rodzaj).Rows.Cast<DataRow>().ToDictionary(w => (decimal)w[0], w => (decimal)w[1]);
        }
    }
}

using System.Data;
using System.Linq;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Cennik i oferta pobierane przez platformę MC Online (tylko odczyt z bazy).
    /// </summary>
    public class SVMCOnlineCennik
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        /// <summary>
        /// Nasza waluta o numerze waluty platformy (waluta.nr_waluty_mp) i jej symbol; 0 i symbol null gdy takiej nie ma.
        /// </summary>
        public int ZwrocNrWaluty(int nrWaluryKontrMp, out string symbol)
        {
            DataRow w = _polaczenie.ZwrocTabele("select nr_waluty, symbol from waluta where nr_waluty_mp = @p0", nrWaluryKontrMp).Rows.Cast<DataRow>().FirstOrDefault();
            symbol = w?["symbol"] as string;
            return w == null ? 0 : (int)w["nr_waluty"];
        }

        /// <summary>
        /// Wiersze SVArtykul.Wiersze (bez rabatów kontrahenta, stan ze wszystkich magazynów) aktywnych artykułów w walucie
        /// nrWalutyKontr: cennik (czyCennik) wszystkich, oferta tylko z prefiksów oferowanych. Artykuły bez ceny idą do
        /// listaBledow; gdy symbol walutaKontr nie jest symbolem tej waluty, lista jest pusta, a błąd to opisuje.
        /// </summary>
        public string[] ZwrocCennikOferte(int nrWalutyKontr, string walutaKontr, bool czyCennik, out string[] listaBledow)
        {
            if (_polaczenie.ZwrocWartosc("select 1 from waluta where nr_waluty = @p0 and symbol = @p1", nrWalutyKontr, walutaKontr) == null)
            {
                listaBledow = new[] { "Nieznana waluta " + nrWalutyKontr + " " + walutaKontr };
                return new string[0];
            }
            ILookup<bool, string> wiersze = new SVArtykul().Wiersze("where a.aktywny = 'T' and (@p2 or a.prefiks in (select prefiks from prefiks where oferowany = 'T')) order by a.prefiks, a.indeks",
                0, 'N', nrWalutyKontr, new SVKursyWalut().ZwrocWaluteDomyslna(), 0, true, false, null, null, null, czyCennik).ToLookup(w => w.Split('|')[6] == "0.00");
            listaBledow = wiersze[true].Select(w => "Brak ceny: " + w).ToArray();
            return wiersze[false].ToArray();
        }
    }
}

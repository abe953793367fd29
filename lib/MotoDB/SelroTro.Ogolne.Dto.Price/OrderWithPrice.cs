/*
 * Holds order lines with explicit prices and splits them into order text and a price list.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace SelroTro.Ogolne.Dto.Price
{
    /// <summary>Zamówienie po wskazanych cenach: wiersze "nr_motonet|ilosc|cena" (liczby z kropką).</summary>
    public class OrderWithPrice
    {
        public List<string> Pozycje { get; set; }

        /// <summary>
        /// For "123|2|9.50", GetStringOrder keeps "123|2" and GetPrices yields 9.50. Both follow
        /// Pozycje order, so the two lists match index by index.
        /// </summary>
        public List<string> GetStringOrder() => Pozycje.Select(p => string.Join("|", p.Split('|').Take(2))).ToList();

        /// <summary>
        /// Prices parse with the invariant culture; a line without a third field throws.
        /// </summary>
        public List<decimal> GetPrices() => Pozycje.Select(p => decimal.Parse(p.Split('|')[2], CultureInfo.InvariantCulture)).ToList();
    }
}

/*
 * Looks up article prices through SVArtykul row strings, which Wiersz splits on '|' and parses
 * field by field into decimals. GetPrice takes field 6 of the first row; GetPriceDetails takes
 * field 0 as the article id, 6 as price and 5 as VAT.
 */
using System.Linq;
using SelroTro.MotoDB;

namespace PBR.Integrations.BaseLinker.DB.Cmd
{
    /// <summary>Ceny jak wiersze artykułów SVArtykul; szczegóły bez kontrahenta w walucie domyślnej; bez artykułu -1 albo null.</summary>
    public class ContractorPriceDBCommands
    {
        public decimal GetPrice(int filia_id, string prefInd, int kontrId, char ujemny, int waluta) => Wiersz(prefInd, kontrId, ujemny, waluta).Select(w => w[6]).DefaultIfEmpty(-1).First();
        public Common.Entities.ArticlePriceDetails GetPriceDetails(string prefInd) => Wiersz(prefInd, 0, 'N', 0).Select(w => new Common.Entities.ArticlePriceDetails { ArticleId = (int)w[0], Price = w[6], Vat = w[5] }).FirstOrDefault();
        public System.Collections.Generic.Dictionary<string, decimal> GetProductPrefixRate() => new SVCeny().ZwrocPrzelicznikiPrefiks();

        private static System.Collections.Generic.IEnumerable<decimal[]> Wiersz(string pi, int kontrId, char ujemny, int waluta)
        {
            int d = new SVKursyWalut().ZwrocWaluteDomyslna();
            // Fields are parsed with invariant culture and any unparsable field becomes 0; a
            // currency of 0 or less falls back to the default one.
            return new SVArtykul().Wiersze("where a.prefiks || '.' || a.indeks = @p2", kontrId, ujemny, waluta > 0 ? waluta : d, d, 0, true, false, null, null, null, pi).Select(w => w.Split('|')
                .Select(x => decimal.TryParse(x, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var v) ? v : 0).ToArray());
        }
    }
}

/*
 * Correction line for the web API: copies one InvoiceCorrectionEntry, keeping the corrected net
 * price and quantity next to their before-correction values so both states are available side by
 * side.
 */
using SelroTro.MotoDB.WSAPI.Models.InvoicesCorrection;

namespace SelroTro.ProfiBiznesWS.WSAPIModels
{
     public class KorektaPozycja
    {
        public string NumerArtykulu { get; set; }
        public string NazwaArtykulu { get; set; }
        public string JednostkaMiary { get; set; }
        public decimal CenaNetto { get; set; }
        public decimal CenaNettoPrzedKorekta { get; set; }
        public decimal Ilosc { get; set; }
        public decimal IloscPrzedKorekta { get; set; }

        /// <summary>
        /// Leaves every member at its default: null strings and zero amounts.
        /// </summary>
        public KorektaPozycja() { }

        public KorektaPozycja(InvoiceCorrectionEntry entry)
        {
            NumerArtykulu = entry.ArticleNumber;
            NazwaArtykulu = entry.ArticleName;
            JednostkaMiary = entry.Unit;
            CenaNetto = entry.NetPrice;
            CenaNettoPrzedKorekta = entry.NetPriceBefore;
            Ilosc = entry.Quantity;
            IloscPrzedKorekta = entry.QuantityBefore;
        }
    }
}

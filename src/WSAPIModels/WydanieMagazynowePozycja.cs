/*
 * Goods issue line for the web API, copied from a GoodsIssueEntry, with its prices taken from the
 * entry's UnitPrice after skonto.
 */
using SelroTro.MotoDB.WSAPI.Models;

namespace SelroTro.ProfiBiznesWS.WSAPIModels
{
    public  class WydanieMagazynowePozycja
    {
        public string NumerArtykulu { get; set; }
        public string NazwaArtykulu { get; set; }
        public string JednostkaMiary { get; set; }
        public decimal Ilosc { get; set; }
        public string StawkaVat { get; set; }
        public decimal Netto { get; set; }
        public decimal Vat { get; set; }
        public decimal Brutto { get; set; }

        public WydanieMagazynowePozycja()
        {
        }
        public WydanieMagazynowePozycja(GoodsIssueEntry entry)
        {
            NumerArtykulu = entry.ArticleNumber;
            NazwaArtykulu = entry.ArticleName;
            Ilosc = entry.Quantity;
            JednostkaMiary = entry.Unit;
            StawkaVat = entry.UnitPrice.PercentVat.ToString(); 
            // Netto and Brutto come from UnitPrice and are not multiplied by Ilosc.
            Netto = entry.UnitPrice.NetPriceAfterSkonto;
            Brutto = entry.UnitPrice.GrossPriceAfterSkonto;
            // Vat is derived rather than read: a net of 100.00 and a gross of 123.00 give 23.00.
            Vat = Brutto - Netto;
        }
    }
}

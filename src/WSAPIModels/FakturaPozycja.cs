/*
 * Holds one invoice line for the web service API. It is built either empty or from an
 * InvoiceEntry, whose after-skonto unit prices are multiplied by the quantity and rounded to two
 * decimals. The VAT amount is then derived from those rounded totals rather than copied from the
 * source.
 */
using SelroTro.MotoDB.WSAPI.Models;

namespace SelroTro.ProfiBiznesWS.WSAPIModels
{
    public class FakturaPozycja
    {
        /// <summary>
        /// Numer pozycji np. artykułu
        /// </summary>
        public string NumerArtykulu { get; set; } 

        /// <summary>
        /// Nazwa pozycji np. artykułu
        /// </summary>
        public string NazwaArtykulu { get; set; } 

        /// <summary>
        /// Jednostka miary
        /// </summary>
        public string JednostkaMiary { get; set; }

        /// <summary>
        /// Ilosc jakiej dotyczy pozycja
        /// </summary>
        public decimal Ilosc { get; set; }

        /// <summary>
        /// Stawka vat pozycji
        /// </summary>
        public string StawkaVat { get; set; }

        /// <summary>
        /// Wartość netto pozycji po upuście
        /// </summary>
        public decimal Netto { get; set; }

        /// <summary>
        /// Wartość vat pozycji
        /// </summary>
        public decimal Vat { get; set; }

        /// <summary>
        /// Wartość brutto pozycji po upuście
        /// </summary>
        public decimal Brutto { get; set; }


        public FakturaPozycja()
        {
        }

        /// <summary>
        /// entry must not be null, and its UnitPrice must be set, since both are dereferenced
        /// directly.
        /// </summary>
        public FakturaPozycja(InvoiceEntry entry)
        {
            this.NumerArtykulu = entry.ArticleNumber;
            this.NazwaArtykulu = entry.ArticleName;
            this.Ilosc = entry.Quantity;
            this.JednostkaMiary = entry.Unit;
            this.StawkaVat = entry.UnitPrice.PercentVat.ToString();
            // decimal.Round with no mode rounds half to even, so a net unit price of 1.0625 times
            // quantity 2 gives 2.125, which becomes 2.12, not 2.13.
            this.Netto = decimal.Round(entry.UnitPrice.NetPriceAfterSkonto * entry.Quantity, 2);
            this.Brutto = decimal.Round(entry.UnitPrice.GrossPriceAfterSkonto * entry.Quantity, 2);
            // This must run after Netto and Brutto are set, so that Netto + Vat equals Brutto
            // exactly; for example, Netto 2.12 and Brutto 2.61 give Vat 0.49.
            this.Vat = Brutto - Netto;
        }
    }
}

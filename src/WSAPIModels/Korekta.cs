/*
 * Carries a correction invoice header for the web service API. From an InvoiceCorrection it copies
 * the document number, title, corrected invoice number, three dates, and the net, VAT and gross
 * totals. The totals are taken as given and are not recomputed from the positions.
 */
using System;
using System.Collections.Generic;
using SelroTro.MotoDB.WSAPI.Models.InvoicesCorrection;

namespace SelroTro.ProfiBiznesWS.WSAPIModels
{
    public class Korekta
    {
        /// <summary>
        /// Numer dokumentu korekty
        /// </summary>
        public string Numer { get; set; }

        /// <summary>
        /// Tytul korekty
        /// </summary>
        public string TytulKorekty { get; set; }

        /// <summary>
        /// Numer faktury, ktora jest korygowana
        /// </summary>
        public string NumerFakturyKorygowanej { get; set; }

        /// <summary>
        /// Data wystawienia dokumentu
        /// </summary>
        public DateTime DataWystawienia { get; set; }

        /// <summary>
        /// Data transakcji dokumentu
        /// </summary>
        public DateTime DataTransakcji { get; set; }

        /// <summary>
        /// Termin płatności
        /// </summary>
        public DateTime TerminPlatnosci { get; set; }

        /// <summary>
        /// Wartosc netto dokumentu
        /// </summary>
        public decimal Netto { get; set; }

        /// <summary>
        /// Wartosc vat dokumentu
        /// </summary>
        public decimal Vat { get; set; }

        /// <summary>
        /// Wartosc brutto dokumentu
        /// </summary>
        public decimal Brutto { get; set; }

        /// <summary>
        /// Lista pozycji
        /// </summary>
        public List<KorektaPozycja> Pozycje;

        /// <summary>
        /// Leaves Pozycje null, so code that builds an instance this way must assign a list before
        /// adding positions.
        /// </summary>
        public Korekta()
        {
        }

        /// <summary>
        /// Every header value is copied one-to-one. Nothing is rounded here or checked against
        /// Pozycje, unlike FakturaPozycja, which derives its Vat.
        /// </summary>
        public Korekta(InvoiceCorrection invoiceCorrection)
        {
            this.Numer = invoiceCorrection.Number;
            this.TytulKorekty = invoiceCorrection.CorrectionTitle;
            this.NumerFakturyKorygowanej = invoiceCorrection.InvoiceNumber;
            this.DataWystawienia = invoiceCorrection.IssueDate;
            this.DataTransakcji = invoiceCorrection.TransactionDate;
            this.TerminPlatnosci = invoiceCorrection.PaymentTerm;
            this.Netto = invoiceCorrection.NetWorth;
            this.Vat = invoiceCorrection.VatWorth;
            this.Brutto = invoiceCorrection.GrossWorth;
            // The position list starts empty rather than being filled from invoiceCorrection, so
            // callers add KorektaPozycja items themselves after construction.
            this.Pozycje = new List<KorektaPozycja>();
        }
    }
}

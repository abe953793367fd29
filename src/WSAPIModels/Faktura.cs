/*
 * Invoice model returned by the web API. The constructor copies the number, dates and totals from
 * an Invioce record and resolves a payment method label through a dictionary lookup, and
 * WSAPIMapper fills Pozycje afterwards with one line per entry.
 */
using SelroTro.MotoDB;
using SelroTro.MotoDB.WSAPI.Models;
using SelroTro.ObiektyDanych;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;

namespace SelroTro.ProfiBiznesWS.WSAPIModels
{
    public class Faktura
    {
        public string Numer { get; set; }
        public DateTime DataWystawienia { get; set; }
        public DateTime DataTransakcji { get; set; }
        public DateTime TerminPlatnosci { get; set; }
        public decimal Netto { get; set; }
        public decimal Vat { get; set; }
        public decimal Brutto { get; set; }
        public string SposobPlatnosci { get; set; }

        /// <summary>
        /// Public field rather than property; it is null after the parameterless constructor and a
        /// new empty list when built from an invoice.
        /// </summary>
        public List<FakturaPozycja> Pozycje;

        public Faktura()
        {
        }

        public Faktura(Invioce invoice)
        {
            Numer = invoice.Number;
            // Date drops the time of day, so 14:30 becomes midnight of the same day; the two dates
            // below are trimmed the same way.
            DataWystawienia = invoice.IssueDate.Date;
            DataTransakcji = invoice.TransactionDate.Date;
            TerminPlatnosci = invoice.PaymentTerm.Date;
            Netto = invoice.NetWorth;
            Vat = invoice.VatWorth;
            Brutto = invoice.GrossWorth;
            SposobPlatnosci = ZwrocSposobPlatnosci(invoice.PaymentTypeId);
            Pozycje = new List<FakturaPozycja>();
        }

        /// <summary>
        /// Reloads the whole payment-method dictionary on each call, so every Faktura built from an
        /// invoice queries it once. Returns PRZELEW when the id is absent, KARTA when the card flag
        /// is 'T' and GOTOWKA when the cash flag is 'T'; cash is tested last, so it wins when both
        /// flags are set.
        /// </summary>
        private string ZwrocSposobPlatnosci(int paymentTypeId)
        {
            string zwroc = "PRZELEW";
            SVKontrahent svKontrahent = new SVKontrahent();
            List<CLSposobPlatnosci> lista = new List<CLSposobPlatnosci>();
            foreach (DataRow dr in svKontrahent.ZaladujSlownikSposobPlatnosci().Rows)
            {
                lista.Add(new CLSposobPlatnosci(dr));
            }
            // If the dictionary repeats a number, FirstOrDefault takes the first such entry.
            var sposobplatnosci = lista.FirstOrDefault(x => x.NrSposobuPlatnosci == paymentTypeId);
            if (sposobplatnosci == null)
            {
                return zwroc;
            }
            if (sposobplatnosci.KartaPlatnicza == 'T')
            {
                zwroc = "KARTA";
            }
            if (sposobplatnosci.Gotowka == 'T')
            {
                zwroc = "GOTOWKA";
            }

            return zwroc;
        }
    }
}

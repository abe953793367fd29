/*
 * Converts invoice models from the MotoDB web API into flat invoice and invoice-line objects. The
 * invoice constructor copies header values, keeps only the date part of each date, and turns the
 * payment type id into an enum name by looking it up in the payment-method dictionary. It leaves
 * Pozycje as an empty list, and each line is built on its own from an entry.
 */
using SelroTro.ObiektyDanych;
using System;
using System.Collections.Generic;
using WSAPI = SelroTro.MotoDB.WSAPI;
using WSUsluga = SelroTro.ProfiBiznesWS;

namespace SelroTro.ProfiBiznesWS.WSModels
{
    public class Faktura
    {
		private enum PaymentType
		{
			PRZELEW,
			GOTOWKA,
			KARTA
		}

        public string Numer { get; set; }
		public DateTime DataWystawienia { get; set; }
		public DateTime DataTransakcji { get; set; }
		public DateTime TerminPlatnosci { get; set; }
		public decimal Netto { get; set; }
		public decimal Vat { get; set; }
		public decimal Brutto { get; set; }
		public string SposobPlatnosci { get; set; }
		public List<FakturaPozycja> Pozycje;

		public Faktura() { }

        public Faktura(WSAPI.Models.Invioce invoice)
        {
			Numer = invoice.Number;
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
		/// The method starts from PRZELEW. The cash flag is checked after the card flag, so a
		/// method with both flags set to 'T' yields "GOTOWKA". An id missing from the dictionary
		/// throws KeyNotFoundException.
		/// </summary>
		private string ZwrocSposobPlatnosci(int paymentTypeId)
		{
			PaymentType sposobWyjsciowy = PaymentType.PRZELEW;

			Dictionary<long, SelroTro.ObiektyDanych.CLSposobPlatnosci> sposobyPlatnosci =
				SelroTro.ObiektyDanych.SposobPlatnosci.ZwrocSposobPlatnosci();

			var sposobPlatnosci = sposobyPlatnosci[paymentTypeId];

			if (sposobPlatnosci.KartaPlatnicza == 'T')
				sposobWyjsciowy = PaymentType.KARTA;
			if (sposobPlatnosci.Gotowka == 'T')
				sposobWyjsciowy = PaymentType.GOTOWKA;

			return sposobWyjsciowy.ToString();
		}
	}

	public class FakturaPozycja
	{
		public string NumerArtykulu { get; set; }
		public string NazwaArtykulu { get; set; }
		public string JednostkaMiary { get; set; }
		public decimal Ilosc { get; set; }
		public string StawkaVat { get; set; }
		public decimal Netto { get; set; }
		public decimal Vat { get; set; }
		public decimal Brutto { get; set; }

		public FakturaPozycja() { }

		public FakturaPozycja(WSAPI.Models.InvoiceEntry entry)
		{
			NumerArtykulu = entry.ArticleNumber;
			NazwaArtykulu = entry.ArticleName;
			Ilosc = entry.Quantity;
			JednostkaMiary = entry.Unit;
			StawkaVat = entry.UnitPrice.PercentVat.ToString();
			// These are per-unit prices after skonto and are not multiplied by Ilosc.
			Netto = entry.UnitPrice.NetPriceAfterSkonto;
			Brutto = entry.UnitPrice.GrossPriceAfterSkonto;
			// The VAT amount comes from the difference between gross and net, so a net price of
			// 100 and a gross price of 123 give a Vat of 23.
			Vat = Brutto - Netto;
		}
	}
}

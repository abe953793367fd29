/*
 * Goods issue model for the web API: the constructor copies id, number, issue date, totals and
 * notes from a GoodsIssue and starts an empty Pozycje list, which WSAPIMapper then fills with one
 * line per entry.
 */
using System;
using System.Collections.Generic;


namespace SelroTro.ProfiBiznesWS.WSAPIModels
{
    public  class WydanieMagazynowe
    {
        public int ID { get; set; }
        public string Numer { get; set; }
        public DateTime DataWystawienia { get; set; }
        public decimal Netto { get; set; }
        public decimal Vat { get; set; }
        public decimal Brutto { get; set; }
        public string Uwagi { get; set; }

        /// <summary>
        /// Public field; null after the parameterless constructor.
        /// </summary>
        public List<WydanieMagazynowePozycja> Pozycje;

        public WydanieMagazynowe()
        {
        }

        public WydanieMagazynowe(MotoDB.WSAPI.Models.GoodsIssue goodsIssue)
        {
            ID = goodsIssue.ID;
            Numer = goodsIssue.Number;
            // Only the calendar day is kept; the time of day is dropped.
            DataWystawienia = goodsIssue.IssueDate.Date;
            Netto = goodsIssue.NetWorth;
            Vat = goodsIssue.VatWorth;
            Brutto = goodsIssue.GrossWorth;
            Uwagi = goodsIssue.Notes;
            Pozycje = new List<WydanieMagazynowePozycja>();
        }
    }
}

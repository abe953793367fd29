/*
 * Data shape for one WZ document sent to WSAPI clients. GoodsIssueWSAPIService builds it from
 * grouped query rows and sums the net and gross totals from Entries, with VatWorth as their
 * difference.
 */
using System;
using System.Collections.Generic;

namespace SelroTro.MotoDB.WSAPI.Models
{
    /// <summary>Wydanie magazynowe (WZ) pobierane przez klienta WSAPI.</summary>
    public class GoodsIssue
    {
        public int ID { get; set; }
        public string Number { get; set; }
        public DateTime IssueDate { get; set; }
        public decimal NetWorth { get; set; }
        public decimal VatWorth { get; set; }
        public decimal GrossWorth { get; set; }
        public string Notes { get; set; }
        public List<GoodsIssueEntry> Entries { get; set; }
    }
}

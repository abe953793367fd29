/*
 * Data shape for one invoice sent to WSAPI clients: number, issue, transaction and payment dates,
 * net, VAT and gross totals, payment type id and its line entries.
 */
using System;
using System.Collections.Generic;

namespace SelroTro.MotoDB.WSAPI.Models
{
    /// <summary>Faktura pobierana przez klienta WSAPI.</summary>
    public class Invioce
    {
        public string Number { get; set; }
        public DateTime IssueDate { get; set; }
        public DateTime TransactionDate { get; set; }
        public DateTime PaymentTerm { get; set; }
        public decimal NetWorth { get; set; }
        public decimal VatWorth { get; set; }
        public decimal GrossWorth { get; set; }
        public int PaymentTypeId { get; set; }
        public List<InvoiceEntry> Entries { get; set; }
    }
}

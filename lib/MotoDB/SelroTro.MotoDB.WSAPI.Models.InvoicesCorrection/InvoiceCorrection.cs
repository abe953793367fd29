/*
 * Data shape for one invoice correction sent to WSAPI clients. InvoiceCorrectionWSAPIService fills
 * its totals from the correction lines and sets VatWorth to GrossWorth minus NetWorth.
 */
using System;
using System.Collections.Generic;

namespace SelroTro.MotoDB.WSAPI.Models.InvoicesCorrection
{
    /// <summary>Korekta faktury pobierana przez klienta WSAPI; wartości to zmiana.</summary>
    public class InvoiceCorrection
    {
        public string Number { get; set; }
        public string CorrectionTitle { get; set; }
        public string InvoiceNumber { get; set; }
        public DateTime IssueDate { get; set; }
        /// <summary>
        /// Filled with the issue date when the document has no transaction date stored.
        /// </summary>
        public DateTime TransactionDate { get; set; }
        public DateTime PaymentTerm { get; set; }
        public decimal NetWorth { get; set; }
        public decimal VatWorth { get; set; }
        public decimal GrossWorth { get; set; }
        public List<InvoiceCorrectionEntry> Entries { get; set; }
    }
}

/*
 * Holds one bonus invoice: threshold and contractor ids, reached turnover, bonus amount and date.
 * Generated but unsaved invoices have Id 0.
 */
using System;

namespace PBR.Bonuses.Common.Entities
{
    public class BonusInvoice
    {
        public int Id { get; set; }
        public int BonusThresholdId { get; set; }
        public int ContractorId { get; set; }
        public decimal Turnover { get; set; }
        public decimal Bonus { get; set; }
        public DateTime Date { get; set; }
    }
}

/*
 * Wraps the bonus invoices produced by one generation run.
 */
namespace PBR.Bonuses.Common.QueryResults
{
    public class GenerateBonusInvoicesResult
    {
        public PBR.Bonuses.Common.Entities.BonusInvoice[] BonusInvoices { get; set; }
    }
}

/*
 * Carries a contractor's id and name with decimal quantity and value totals.
 */
namespace PBR.Contest.Repository
{
    /// <summary>Suma znaczników konkursowych kontrahenta.</summary>
    public class ContrahentSummaryValue
    {
        public int ContractorId { get; set; }
        public string Name { get; set; }
        public decimal Quantity { get; set; }
        public decimal Value { get; set; }
    }
}

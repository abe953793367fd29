/*
 * Pairs a contractor with its branch and currency ids.
 */
namespace SelroTro.MotoCls.Models.Contractor
{
    public class ContractorExtendedInfo
    {
        public Contractor Contractor { get; set; }
        public int BranchId { get; set; }
        public int CurrencyId { get; set; }
    }
}

/*
 * Lock flag and message, as GetContractorLockInfo returns them.
 */
namespace SelroTro.MotoCls.Models.Contractor
{
    public class ContractorLockInfo
    {
        public bool Locked { get; set; }
        public string Message { get; set; }
    }
}

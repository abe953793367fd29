using System;

namespace SelroTro.MotoDB.ProfiPowerReport
{
    /// <summary>Uczestnik ProfiPower: kontrahent i jego okres rozliczenia.</summary>
    public class ProfiPowerUsers
    {
        public int ContractorId { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }
}

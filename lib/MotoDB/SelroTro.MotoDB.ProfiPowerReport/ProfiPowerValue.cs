/*
 * Plain data row of the ProfiPower report, one contractor and prefix per instance.
 */
namespace SelroTro.MotoDB.ProfiPowerReport
{
    /// <summary>Obrót netto uczestnika w prefiksie.</summary>
    public class ProfiPowerValue
    {
        public int ContractorId { get; set; }
        public string Prefix { get; set; }
        public decimal NetValue { get; set; }
    }
}

/*
 * Carries the ProfiPower report result as one array of turnover rows.
 */
namespace SelroTro.MotoDB.ProfiPowerReport
{
    public class GetProfiPowerReportResponse
    {
        public ProfiPowerValue[] ProfiPowerValues { get; set; }
    }
}

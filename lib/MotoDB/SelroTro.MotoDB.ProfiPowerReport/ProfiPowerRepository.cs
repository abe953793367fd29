using System.Linq;

namespace SelroTro.MotoDB.ProfiPowerReport
{
    public class ProfiPowerRepository
    {
        /// <summary>Obroty (SVObroty) każdego uczestnika w jego okresie w prefiksach (pusta lista: wszystkie), wiersz na prefiks.</summary>
        public ProfiPowerValue[] GetProfiPowerValue(string[] profiPowerPrefiks, ProfiPowerUsers[] profiPowerUsers) => profiPowerUsers
            .SelectMany(u => new SVObroty().ZwrocObroty(new[] { u.ContractorId }, profiPowerPrefiks, u.StartDate, u.EndDate, 0, 0, 0, ' ')).Select(w => w.Split('|'))
            .Select(w => new ProfiPowerValue { ContractorId = int.Parse(w[0]), Prefix = w[2], NetValue = decimal.Parse(w[3]) }).ToArray();
    }
}

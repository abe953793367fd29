/*
 * Groups a contractor's id and short name with all its bonus thresholds.
 */
namespace PBR.Bonuses.Common.Entities
{
    public class ContractorWithBonusesThresholds
    {
        public int ContractorId { get; set; }
        public string ShortName { get; set; }
        public BonusThreshold[] BonusThresholds { get; set; }
    }
}

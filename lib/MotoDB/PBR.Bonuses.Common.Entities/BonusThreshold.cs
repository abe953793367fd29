using System;

namespace PBR.Bonuses.Common.Entities
{
    /// <summary>Obrót od DateFrom do DateTo w prefiksach i grupach rabatowych co najmniej Threshold daje Percent procent premii.</summary>
    public class BonusThreshold
    {
        public int Id { get; set; }
        public DateTime DateFrom { get; set; }
        public DateTime DateTo { get; set; }
        public decimal Threshold { get; set; }
        public decimal Percent { get; set; }
        public string[] Prefixes { get; set; }
        public int[] DiscountGroups { get; set; }
    }
}

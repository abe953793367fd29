using System;

namespace PBR.Bonuses.Common.Entities
{
    /// <summary>Próg premii: obrót w prefiksach i grupach rabatowych od DateFrom do DateTo co najmniej Threshold daje Percent procent premii.</summary>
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

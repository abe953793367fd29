/*
 * A zakres_rabatu row: the minimum and maximum discount allowed at one position, given by discount
 * group, subgroup, rotation and price interval.
 */
namespace SelroTro.KsztaltowanieCeny.Repository.Models
{
    public class DiscountRange
    {
        public int ID { get; set; }
        public int DiscoutGroup { get; set; }
        public int SubGroup { get; set; }
        public int Rotation { get; set; }
        public int PriceInterval { get; set; }
        public decimal? MinDiscount { get; set; }
        public decimal? MaxDiscount { get; set; }
    }
}

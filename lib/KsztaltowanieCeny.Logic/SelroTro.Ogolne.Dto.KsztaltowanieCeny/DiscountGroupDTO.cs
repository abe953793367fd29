/*
 * Pairs a discount group's numeric id with its name.
 */
namespace SelroTro.Ogolne.Dto.KsztaltowanieCeny
{
    public class DiscountGroupDTO
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }
}

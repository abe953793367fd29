/*
 * Pairs an article prefix with a decimal price modifier.
 */
namespace SelroTro.Ogolne.Dto.KsztaltowanieCeny
{
    /// <summary>Filtr artykułów kształtowania cen.</summary>
    public class FiltersDTO
    {
        public string Prefix { get; set; }
        public decimal PriceModifier { get; set; }
    }
}

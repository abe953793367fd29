namespace SelroTro.Ogolne.Dto.KsztaltowanieCeny
{
    public class FiltersDTO
    {
        public string Prefix { get; set; }
        public decimal PriceModifier { get; set; }
    }
}

namespace SelroTro.Ogolne.Dto.KsztaltowanieCeny
{
    /// <summary>
    /// Filtr artykułów (pusty prefiks - wszystkie) i zmiana ceny o PriceModifier %.
    /// </summary>
    public class FiltersDTO
    {
        public string Prefix { get; set; }
        public decimal PriceModifier { get; set; }
    }
}

namespace SelroTro.Ogolne.Models.Inventory
{
    /// <summary>Wartość stanu i policzona lokalizacji po cenie migawki.</summary>
    public class SummaryPartialInvetory
    {
        public decimal LocationId { get; set; }
        public string Location { get; set; }
        public decimal StockValue { get; set; }
        public decimal CountedValue { get; set; }
    }
}

namespace SelroTro.MotoDB.WSAPI.Models
{
    /// <summary>Cena jednostkowa pozycji po skoncie dokumentu, netto i brutto.</summary>
    public class EntryPrice
    {
        public int PercentVat { get; set; }
        public decimal NetPriceAfterSkonto { get; set; }
        public decimal GrossPriceAfterSkonto { get; set; }
    }
}

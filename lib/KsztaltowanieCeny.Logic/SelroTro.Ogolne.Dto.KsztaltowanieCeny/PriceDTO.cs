namespace SelroTro.Ogolne.Dto.KsztaltowanieCeny
{
    /// <summary>
    /// Ceny i stan artykułu w magazynie.
    /// </summary>
    public class PriceDTO
    {
        public int ArticleID { get; set; }
        public decimal Price { get; set; }
        public decimal PurchasePrice { get; set; }
        public decimal Stock { get; set; }
    }
}

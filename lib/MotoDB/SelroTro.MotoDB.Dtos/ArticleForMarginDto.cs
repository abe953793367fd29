namespace SelroTro.MotoDB.Dtos
{
    /// <summary>
    /// Dane artykułu potrzebne do marż: ceny zakupu i zbytu (w walucie zbytu) oraz stan magazynu.
    /// </summary>
    public class ArticleForMarginDto
    {
        public int Id { get; set; }

        public decimal PurchasePrice { get; set; }

        public decimal SalePrice { get; set; }

        public int SaleCurrency { get; set; }

        public decimal Stock { get; set; }
    }
}

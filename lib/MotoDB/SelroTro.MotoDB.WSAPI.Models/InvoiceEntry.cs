namespace SelroTro.MotoDB.WSAPI.Models
{
    /// <summary>Pozycja faktury: artykuł (prefiks.indeks), ilość i cena jednostkowa.</summary>
    public class InvoiceEntry
    {
        public string ArticleNumber { get; set; }
        public string ArticleName { get; set; }
        public string Unit { get; set; }
        public decimal Quantity { get; set; }
        public EntryPrice UnitPrice { get; set; }
    }
}

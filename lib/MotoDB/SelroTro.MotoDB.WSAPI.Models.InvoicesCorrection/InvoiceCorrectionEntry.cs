namespace SelroTro.MotoDB.WSAPI.Models.InvoicesCorrection
{
    /// <summary>Pozycja korekty: cena netto i ilość po korekcie i przed nią.</summary>
    public class InvoiceCorrectionEntry
    {
        public string ArticleNumber { get; set; }
        public string ArticleName { get; set; }
        public string Unit { get; set; }
        public decimal NetPrice { get; set; }
        public decimal NetPriceBefore { get; set; }
        public decimal Quantity { get; set; }
        public decimal QuantityBefore { get; set; }
    }
}

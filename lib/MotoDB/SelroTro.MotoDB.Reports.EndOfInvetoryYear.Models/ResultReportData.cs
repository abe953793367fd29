namespace SelroTro.MotoDB.Reports.EndOfInvetoryYear.Models
{
    /// <summary>Wartości zamkniętych +R i -R roku i bieżąca wartość stanu.</summary>
    public class ResultReportData
    {
        public decimal PlusValue { get; set; }
        public decimal MinusValue { get; set; }
        public decimal StockValue { get; set; }
    }
}

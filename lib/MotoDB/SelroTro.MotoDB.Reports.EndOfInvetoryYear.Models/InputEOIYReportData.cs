namespace SelroTro.MotoDB.Reports.EndOfInvetoryYear.Models
{
    /// <summary>Rok, filia i magazyn (0: wszystkie) raportu.</summary>
    public class InputEOIYReportData
    {
        public int Year { get; set; }
        public int BranchId { get; set; }
        public int WarehouseId { get; set; }
    }
}

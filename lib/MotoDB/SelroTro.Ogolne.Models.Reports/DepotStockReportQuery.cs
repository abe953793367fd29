namespace SelroTro.Ogolne.Models.Reports
{
    /// <summary>
    /// Zapytanie raportu stanów magazynu (0 / pusty - wszystkie).
    /// </summary>
    public class DepotStockReportQuery
    {
        public int DepotId { get; set; }

        public string Prefix { get; set; }

        public bool OnlyNonZero { get; set; }
    }
}

namespace SelroTro.MotoDB.Reports.ProductGroupSales.Models.Enums
{
    /// <summary>
    /// Dokumenty raportu sprzedaży grup: wszystkie, faktury (z korektami), paragony.
    /// </summary>
    public enum ProductGroupsSalesReportDocumentsTypeConstraint
    {
        All,
        Invoices,
        Receipts
    }
}

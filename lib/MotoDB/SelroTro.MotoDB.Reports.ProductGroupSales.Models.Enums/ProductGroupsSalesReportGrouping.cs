namespace SelroTro.MotoDB.Reports.ProductGroupSales.Models.Enums
{
    /// <summary>
    /// Grupowanie raportu sprzedaży grup: prefiks, grupa rabatowa, product manager.
    /// </summary>
    public enum ProductGroupsSalesReportGrouping
    {
        Prefix,
        DiscountGroup,
        ProductManager
    }
}

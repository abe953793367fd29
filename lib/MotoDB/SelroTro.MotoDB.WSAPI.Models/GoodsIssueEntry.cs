namespace SelroTro.MotoDB.WSAPI.Models
{
    /// <summary>Pozycja WZ, jak pozycja faktury.</summary>
    public class GoodsIssueEntry : InvoiceEntry
    {
    }
}

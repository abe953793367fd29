/*
 * Reservation, WZ and invoice numbers tied to one external order id, as
 * SaleDocumentNumbersDBCommands reads them.
 */
namespace PBR.Integrations.BaseLinker.Common.Entities
{
    public class OrderProcessingDocumentNumbers
    {
        public string ExternalId { get; set; }
        public string ReservationNumber { get; set; }
        public string WZNumber { get; set; }
        public string InvoiceNumber { get; set; }
    }
}

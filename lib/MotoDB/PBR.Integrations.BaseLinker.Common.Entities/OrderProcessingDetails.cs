/*
 * Outcome of processing one order: created document id and number, external id, error text.
 */
namespace PBR.Integrations.BaseLinker.Common.Entities
{
    public class OrderProcessingDetails
    {
        public int DocumentId { get; set; }
        public string DocumentNumber { get; set; }
        public string ExternalId { get; set; }
        public string Error { get; set; }
    }
}

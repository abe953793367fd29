/*
 * Order data: an external identifier, comments and its product lines.
 */
namespace PBR.Integrations.BaseLinker.Common.Entities
{
    public class Order
    {
        public string OrderId { get; set; }
        public string Comments { get; set; }
        public OrderProduct[] Products { get; set; }
    }
}

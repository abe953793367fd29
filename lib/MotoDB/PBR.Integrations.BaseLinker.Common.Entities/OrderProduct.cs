/*
 * One order line: SKU, quantity and unit price, plain data.
 */
namespace PBR.Integrations.BaseLinker.Common.Entities
{
    public class OrderProduct
    {
        public string Sku { get; set; }
        public decimal Quantity { get; set; }
        public decimal Price { get; set; }
    }
}

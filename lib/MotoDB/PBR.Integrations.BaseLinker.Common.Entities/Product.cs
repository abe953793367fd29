/*
 * Product record: article id, SKU and name from ProductDBCommands.
 */
namespace PBR.Integrations.BaseLinker.Common.Entities
{
    public class Product
    {
        public int Id { get; set; }
        public string Sku { get; set; }
        public string Name { get; set; }
    }
}

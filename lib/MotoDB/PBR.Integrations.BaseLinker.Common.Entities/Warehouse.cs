/*
 * Id and name pair; StocksDBCommands also fills it with contractors.
 */
namespace PBR.Integrations.BaseLinker.Common.Entities
{
    public class Warehouse
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}

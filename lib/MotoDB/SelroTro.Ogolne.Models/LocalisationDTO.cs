/*
 * Plain record pairing a numeric id and a name with a warehouse id.
 */
namespace SelroTro.Ogolne.Models
{
    /// <summary>
    /// Lokalizacja magazynowa.
    /// </summary>
    public class LocalisationDTO
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public int WarehouseId { get; set; }
    }
}

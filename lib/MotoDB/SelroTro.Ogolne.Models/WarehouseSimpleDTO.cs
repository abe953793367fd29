namespace SelroTro.Ogolne.Models
{
    /// <summary>
    /// Magazyn: numer (nr_mag) i nazwa.
    /// </summary>
    public class WarehouseSimpleDTO
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}

namespace SelroTro.Ogolne.Models
{
    /// <summary>
    /// Lokalizacja artykułu: jej magazyn, stan artykułu na niej i czy jest jego domyślną.
    /// </summary>
    public class LocalisationExpandedDTO
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public int WarehouseId { get; set; }

        public string WarehouseName { get; set; }

        public decimal Stock { get; set; }

        public bool IsDefault { get; set; }
    }
}

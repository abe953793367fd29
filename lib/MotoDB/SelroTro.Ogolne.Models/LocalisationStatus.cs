namespace SelroTro.Ogolne.Models
{
    /// <summary>
    /// Artykuł w magazynie: stan magazynowy i suma stanów na jego lokalizacjach tego magazynu.
    /// </summary>
    public class LocalisationStatus
    {
        public int ArticleId { get; set; }

        public string Prefix { get; set; }

        public string Index { get; set; }

        public string Name { get; set; }

        public int WarehouseId { get; set; }

        public decimal WarehouseStock { get; set; }

        public decimal LocalisationStock { get; set; }
    }
}

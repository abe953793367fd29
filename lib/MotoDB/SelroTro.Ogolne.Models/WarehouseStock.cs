/*
 * Holds one article's stock quantity in a single warehouse, with that warehouse's id and name.
 */
namespace SelroTro.Ogolne.Models
{
    /// <summary>
    /// Stan artykułu w magazynie.
    /// </summary>
    public class WarehouseStock
    {
        public int ArticleId { get; set; }

        public int WareHouseId { get; set; }

        public string WareHouseName { get; set; }

        /// <summary>
        /// Decimal, so the quantity can be fractional.
        /// </summary>
        public decimal Stock { get; set; }
    }
}

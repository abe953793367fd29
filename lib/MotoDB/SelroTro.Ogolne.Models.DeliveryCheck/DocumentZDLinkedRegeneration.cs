/*
 * Flat row pairing a ZD document position (number, article, prefix, index, quantity, price) with
 * the data of its linked regeneration position.
 */
namespace SelroTro.Ogolne.Models.DeliveryCheck
{
    /// <summary>
    /// Pozycja dokumentu ZD z powiązaną pozycją regeneracji (poz_id_reg), gdy jest.
    /// </summary>
    public class DocumentZDLinkedRegeneration
    {
        public string DocumentNumber { get; set; }

        public int PositionId { get; set; }

        public int ArticleId { get; set; }

        public string Prefix { get; set; }

        public string Index { get; set; }

        public decimal Quantity { get; set; }

        public decimal Price { get; set; }

        /// <summary>
        /// These three properties are nullable and hold null when the position has no linked
        /// regeneration.
        /// </summary>
        public int? RegenerationPositionId { get; set; }

        public int? RegenerationArticleId { get; set; }

        public decimal? RegenerationPrice { get; set; }
    }
}

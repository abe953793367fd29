namespace SelroTro.MotoDB.InboundManagement.Models
{
    /// <summary>
    /// Pozycja dostawy (PZD) przyjęta na stan: Quantity w dostawie, OnStock przyjęte na PZ.
    /// </summary>
    public class DocumentPosition
    {
        public int PositionId { get; set; }

        public int ArticleId { get; set; }

        public decimal Quantity { get; set; }

        public decimal OnStock { get; set; }
    }
}

namespace SelroTro.MotoDB.InboundManagement.Models
{
    /// <summary>
    /// Wpis historii przyjęcia pozycji dostawy (PositionId: pozycja PZD) z dokumentu DocumentNumber.
    /// </summary>
    public class InboundSupply
    {
        public int Id { get; set; }

        public string DocumentNumber { get; set; }

        public int PositionId { get; set; }

        public int ArticleId { get; set; }

        public decimal Quantity { get; set; }

        public bool Confirmed { get; set; }

        public int UserId { get; set; }
    }
}

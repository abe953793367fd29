namespace SelroTro.Ogolne.Dto.CenaBazowa
{
    /// <summary>
    /// Cena bazowa pozycji dostawy (dokmag_pozycja.cena_bazowa).
    /// </summary>
    public class DeliveryPositionBasePriceDto
    {
        public int PositionId { get; set; }

        public int ArticleId { get; set; }

        public decimal BasePrice { get; set; }
    }
}

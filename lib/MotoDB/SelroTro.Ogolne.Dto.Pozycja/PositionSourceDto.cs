namespace SelroTro.Ogolne.Dto.Pozycja
{
    /// <summary>
    /// Pozycja dokumentu sprzedaży i pozycja PZ, z której ją sprzedano (null: nieprzypisana).
    /// </summary>
    public class PositionSourceDto
    {
        public int PositionId { get; set; }

        public int DocumentId { get; set; }

        public int ArticleId { get; set; }

        public int? DeliveryPositionId { get; set; }
    }
}

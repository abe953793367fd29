namespace SelroTro.Ogolne.Dto.Pozycja
{
    /// <summary>
    /// Pozycja korekty: zmiana ilości (po cenie) albo zmiana ceny (na ilości po korekcie) i jej wartość.
    /// </summary>
    public class EntryCorrectionDto
    {
        public int EntryId { get; set; }

        public decimal Quantity { get; set; }

        public decimal Price { get; set; }

        public decimal Value { get; set; }
    }
}

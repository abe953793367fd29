namespace SelroTro.Ogolne.Dto.KsztaltowanieCeny
{
    /// <summary>
    /// Grupa rabatowa (baza_rabatowa).
    /// </summary>
    public class DiscountGroupDTO
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }
}

/*
 * Holds one contractor discount row. Rabat and MinMarza stay null when the database row holds no
 * value.
 */
namespace PBR.Discounts.Repository.Models
{
    /// <summary>
    /// Rabat kontrahenta w bazie rabatowej.
    /// </summary>
    public class DiscountDBO
    {
        public int Id { get; set; }

        public int Baza { get; set; }

        public string Nazwa { get; set; }

        public decimal? Rabat { get; set; }

        public int Priorytet { get; set; }

        public decimal? MinMarza { get; set; }
    }
}

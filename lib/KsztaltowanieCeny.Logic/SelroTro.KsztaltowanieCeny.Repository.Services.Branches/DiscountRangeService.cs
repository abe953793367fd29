/*
 * Maps zakres_rabatu onto DiscountRange through Galaz, and adds a lookup of the one range at a
 * dictionary position.
 */
using SelroTro.KsztaltowanieCeny.Repository.Models;
using System.Linq;
using SelroTro.MotoDB.Slowniki.GrupyRabatowe;
using SelroTro.Ogolne.Slowniki.Models.DiscoutGroupsUnit;

namespace SelroTro.KsztaltowanieCeny.Repository.Services.Branches
{
    public class DiscountRangeService : Galaz<DiscountRange>
    {
        public DiscountRangeService() : base("zakres_rabatu", "id", "nr_grupy", "nr_grupy id_podgrupy id_rotacji id_przedzialu rabat_od rabat_do", "DiscoutGroup SubGroup Rotation PriceInterval MinDiscount MaxDiscount") { }
        /// <summary>
        /// Filters on the position's four keys and returns null when no range exists; when several
        /// exist, it returns the one with the lowest key, since Wybierz orders by key.
        /// </summary>
        public DiscountRange GetPosition(DiscoutGroupPosition position) => Wybierz(DictionaryDiscoutGroupSource.Pozycja, DictionaryDiscoutGroupSource.Parametry(position)).FirstOrDefault();
        public void RemovePosition(int id) => RemovePositions(new[] { id });
    }
}

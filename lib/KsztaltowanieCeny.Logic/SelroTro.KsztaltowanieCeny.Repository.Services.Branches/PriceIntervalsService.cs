/*
 * Maps przedzial_cenowy onto PriceIntervals, whose parent is the rotation.
 */
using SelroTro.KsztaltowanieCeny.Repository.Models;

namespace SelroTro.KsztaltowanieCeny.Repository.Services.Branches
{
    public class PriceIntervalsService : Galaz<PriceIntervals>
    {
        /// <summary>
        /// Walks from the group to its subgroups (podgrupa_rabatowa.nr_grupy), then to their
        /// rotations (rotacja.id_podgrupy), then to those rotations' intervals; group 3 yields the
        /// intervals of every rotation in its subgroups.
        /// </summary>
        public PriceIntervalsService() : base("przedzial_cenowy", "id", "id_rotacji", "nazwa cena_od cena_do id_rotacji", "Name PriceFrom PriceTo ParentID") { }
        /// <summary>Przedziały grupy rabatowej; 0 - wszystkie.</summary>
        public PriceIntervals[] GetPositionsByDiscountGroup(int discountGroup) => Wybierz("@p0 = 0 or id_rotacji in (select rot_id from rotacja join podgrupa_rabatowa s on s.id = id_podgrupy where nr_grupy = @p0)", discountGroup);
    }
}

/*
 * Maps baza_rabatowa onto DiscountGroupDTO through Galaz, writing only the name.
 */
using System.Linq;
using SelroTro.KsztaltowanieCeny.Repository.Services.Branches;
using SelroTro.Ogolne.Dto.KsztaltowanieCeny;

namespace SelroTro.MotoDB.KsztaltowanieCeny.Services
{
    /// <summary>Grupy rabatowe; nowa z kolejnym numerem.</summary>
    public class DiscountGroupSource : Galaz<DiscountGroupDTO>
    {
        public DiscountGroupSource() : base("baza_rabatowa", "baza", "baza", "nazwa", "Name") { }
        /// <summary>
        /// When names repeat, returns the match with the lowest group number; returns null when
        /// none match.
        /// </summary>
        public DiscountGroupDTO GetPositionByGroupName(string groupName) => Wybierz("nazwa = @p0", groupName).FirstOrDefault();
    }
}

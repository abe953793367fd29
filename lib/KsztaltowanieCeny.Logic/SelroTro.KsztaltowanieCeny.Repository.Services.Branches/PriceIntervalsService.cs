using System.Linq;
using SelroTro.KsztaltowanieCeny.Repository.Models;
using SelroTro.MotoDB.Exports.Accounting.Jpk;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.KsztaltowanieCeny.Repository.Services.Branches
{
    /// <summary>
    /// Przedziały cenowe drzewa kształtowania cen (przedzial_cenowy; id_rotacji - rotacja nadrzędna).
    /// </summary>
    public class PriceIntervalsService
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();
        public void CreateNew(PriceIntervals p) => _polaczenie.WykonajPolecenie("insert into przedzial_cenowy (nazwa, cena_od, cena_do, id_rotacji) values (@p0, @p1, @p2, @p3)", p.Name, p.PriceFrom, p.PriceTo, p.ParentID);
        public void EditPosition(PriceIntervals p) => _polaczenie.WykonajPolecenie("update przedzial_cenowy set nazwa = @p0, cena_od = @p1, cena_do = @p2, id_rotacji = @p3 where id = @p4", p.Name, p.PriceFrom, p.PriceTo, p.ParentID, p.ID);
        public PriceIntervals[] GetAllPositions() => Wybierz("true");
        public PriceIntervals[] GetAllPositions(int idOfParent) => Wybierz("id_rotacji = @p0", idOfParent);
        /// <summary>
        /// Przedziały pod rotacjami podgrup danej grupy rabatowej; 0 - wszystkie.
        /// </summary>
        public PriceIntervals[] GetPositionsByDiscountGroup(int discountGroup) => Wybierz("@p0 = 0 or id_rotacji in (select rot_id from rotacja r join podgrupa_rabatowa s on s.id = r.id_podgrupy where s.nr_grupy = @p0)", discountGroup);
        public void RemovePositions(int[] ids) => _polaczenie.WykonajPolecenie("delete from przedzial_cenowy where id = any(@p0)", ids);
        private PriceIntervals[] Wybierz(string warunek, params object[] p) => MapowanieWierszy.Lista<PriceIntervals>(_polaczenie.ZwrocTabele(
            "select id, nazwa as name, cena_od as pricefrom, cena_do as priceto, id_rotacji as parentid from przedzial_cenowy where " + warunek + " order by id", p)).ToArray();
    }
}

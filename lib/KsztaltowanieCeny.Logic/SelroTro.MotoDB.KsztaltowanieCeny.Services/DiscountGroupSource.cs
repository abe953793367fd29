using System.Linq;
using SelroTro.MotoDB.Exports.Accounting.Jpk;
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.Ogolne.Dto.KsztaltowanieCeny;

namespace SelroTro.MotoDB.KsztaltowanieCeny.Services
{
    /// <summary>
    /// Grupy rabatowe (baza_rabatowa) jako najwyższy poziom drzewa kształtowania cen.
    /// </summary>
    public class DiscountGroupSource
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();
        /// <summary>
        /// Nowa grupa o numerze ID albo (ID 0) kolejnym; nic nie robi, gdy numer jest zajęty.
        /// </summary>
        public void CreateNew(DiscountGroupDTO p) => _polaczenie.WykonajPolecenie("insert into baza_rabatowa (baza, nazwa) select coalesce(nullif(@p0, 0), max(baza) + 1, 1), @p1 from baza_rabatowa on conflict do nothing", p.ID, p.Name);
        public void EditPosition(DiscountGroupDTO p) => _polaczenie.WykonajPolecenie("update baza_rabatowa set nazwa = @p1 where baza = @p0", p.ID, p.Name);
        public DiscountGroupDTO GetPositionByGroupName(string groupName) => Wybierz("nazwa = @p0", groupName).FirstOrDefault();
        public DiscountGroupDTO[] GetAllPositions() => Wybierz("true");
        public DiscountGroupDTO[] GetAllPositions(int id) => Wybierz("baza = @p0", id);
        public void RemovePositions(int[] id) => _polaczenie.WykonajPolecenie("delete from baza_rabatowa where baza = any(@p0)", id);
        private DiscountGroupDTO[] Wybierz(string warunek, params object[] p) => MapowanieWierszy.Lista<DiscountGroupDTO>(_polaczenie.ZwrocTabele("select baza as id, nazwa as name from baza_rabatowa where " + warunek + " order by baza", p)).ToArray();
    }
}

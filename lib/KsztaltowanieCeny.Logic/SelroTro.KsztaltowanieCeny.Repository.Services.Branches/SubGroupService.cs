using System.Linq;
using SelroTro.KsztaltowanieCeny.Repository.Models;
using SelroTro.MotoDB.Exports.Accounting.Jpk;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.KsztaltowanieCeny.Repository.Services.Branches
{
    /// <summary>
    /// Podgrupy rabatowe drzewa kształtowania cen (podgrupa_rabatowa; nr_grupy - grupa rabatowa nadrzędna).
    /// </summary>
    public class SubGroupService
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();
        public void CreateNew(SubGroup p) => _polaczenie.WykonajPolecenie("insert into podgrupa_rabatowa (nazwa, nr_grupy) values (@p0, @p1)", p.Name, p.ParentID);
        public void EditPosition(SubGroup p) => _polaczenie.WykonajPolecenie("update podgrupa_rabatowa set nazwa = @p0, nr_grupy = @p1 where id = @p2", p.Name, p.ParentID, p.ID);
        public SubGroup[] GetAllPositions() => Wybierz("true");
        public SubGroup[] GetAllPositions(int idOfParent) => Wybierz("nr_grupy = @p0", idOfParent);
        /// <summary>
        /// Podgrupy bez grupy nadrzędnej.
        /// </summary>
        public SubGroup[] GetParentPosition() => Wybierz("nr_grupy is null");
        public void RemovePositions(int[] ids) => _polaczenie.WykonajPolecenie("delete from podgrupa_rabatowa where id = any(@p0)", ids);
        private SubGroup[] Wybierz(string warunek, params object[] p) => MapowanieWierszy.Lista<SubGroup>(_polaczenie.ZwrocTabele(
            "select id, nazwa as name, nr_grupy as parentid from podgrupa_rabatowa where " + warunek + " order by id", p)).ToArray();
    }
}

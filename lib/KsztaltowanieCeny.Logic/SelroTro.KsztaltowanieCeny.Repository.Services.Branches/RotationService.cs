using System.Linq;
using SelroTro.KsztaltowanieCeny.Repository.Models;
using SelroTro.MotoDB.Exports.Accounting.Jpk;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.KsztaltowanieCeny.Repository.Services.Branches
{
    /// <summary>
    /// Rotacje drzewa kształtowania cen (rotacja; id_podgrupy - podgrupa nadrzędna).
    /// </summary>
    public class RotationService
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();
        public void CreateNew(Rotation p) => _polaczenie.WykonajPolecenie("insert into rotacja (nazwa, id_podgrupy) values (@p0, @p1)", p.Name, p.ParentID);
        public void EditPosition(Rotation p) => _polaczenie.WykonajPolecenie("update rotacja set nazwa = @p0, id_podgrupy = @p1 where rot_id = @p2", p.Name, p.ParentID, p.ID);
        public Rotation[] GetAllPositions() => Wybierz("true");
        public Rotation[] GetAllPositions(int idOfSubGroup) => Wybierz("id_podgrupy = @p0", idOfSubGroup);
        /// <summary>
        /// Rotacje bez podgrupy nadrzędnej.
        /// </summary>
        public Rotation[] GetParentPosition() => Wybierz("id_podgrupy is null");
        public void RemovePositions(int[] ids) => _polaczenie.WykonajPolecenie("delete from rotacja where rot_id = any(@p0)", ids);
        private Rotation[] Wybierz(string warunek, params object[] p) => MapowanieWierszy.Lista<Rotation>(_polaczenie.ZwrocTabele(
            "select rot_id as id, nazwa as name, id_podgrupy as parentid from rotacja where " + warunek + " order by rot_id", p)).ToArray();
    }
}

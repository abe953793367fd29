using System.Collections.Generic;
using System.Linq;
using SelroTro.KsztaltowanieCeny.Repository.Models;
using SelroTro.MotoDB.Exports.Accounting.Jpk;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.KsztaltowanieCeny.Repository.Services.Branches
{
    /// <summary>
    /// Grupy notowań (grupa_notowan): artykuł należy do co najwyżej jednej grupy.
    /// </summary>
    public class ArticleGroupService
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();
        /// <summary>
        /// Nic nie robi, gdy artykuł jest już w grupie.
        /// </summary>
        public void CreateNew(ArticleGroup p) => _polaczenie.WykonajPolecenie("insert into grupa_notowan (art_id, nazwa, nr_grupy) values (@p0, @p1, @p2) on conflict do nothing", p.ArticleID, p.Name, p.ParentID);
        public void CreateNew(List<ArticleGroup> p) => p.ForEach(CreateNew);
        public void EditPosition(ArticleGroup p) => _polaczenie.WykonajPolecenie("update grupa_notowan set art_id = @p0, nazwa = @p1, nr_grupy = @p2 where id = @p3", p.ArticleID, p.Name, p.ParentID, p.ID);
        public ArticleGroup[] GetAllPositions() => Wybierz("true");
        public ArticleGroup[] GetAllPositions(int idOfParent) => Wybierz("nr_grupy = @p0", idOfParent);
        public void RemovePositions(int[] ids) => _polaczenie.WykonajPolecenie("delete from grupa_notowan where id = any(@p0)", ids);
        /// <summary>
        /// Usuwa artykuły (art_id) z grupy o nazwie name.
        /// </summary>
        public void RemovePositions(int[] ids, string name) => _polaczenie.WykonajPolecenie("delete from grupa_notowan where art_id = any(@p0) and nazwa = @p1", ids, name);
        private ArticleGroup[] Wybierz(string warunek, params object[] p) => MapowanieWierszy.Lista<ArticleGroup>(_polaczenie.ZwrocTabele(
            "select id, art_id as articleid, nazwa as name, nr_grupy as parentid from grupa_notowan where " + warunek + " order by id", p)).ToArray();
    }
}

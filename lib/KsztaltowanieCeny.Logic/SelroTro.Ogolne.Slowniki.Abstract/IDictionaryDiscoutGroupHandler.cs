/*
 * Edits one named dictionary unit, and finds units by discount name, returning the matched type
 * through an out parameter.
 */
using System.Collections.Generic;
using SelroTro.MotoDB.Slowniki.GrupyRabatowe;
using SelroTro.Ogolne.Slowniki.Models;

namespace SelroTro.Ogolne.Slowniki.Abstract
{
    public interface IDictionaryDiscoutGroupHandler
    {
        void Edit(DiscoutGroupUnitName unit);

        List<DiscoutGroupsUnit> GetPositionByDiscoutName(string discoutName, out int type);
    }
}

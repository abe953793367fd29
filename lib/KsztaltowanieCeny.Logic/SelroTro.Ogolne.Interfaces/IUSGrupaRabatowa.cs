/*
 * Declares reads of article group lists and of an article's standard or full position, the latter
 * also taking a base price. Two overloads move an article to another group and report success: one
 * takes the full position dg, sg, rot, pi, the other only a new group number.
 */
using System.Collections.Generic;
using SelroTro.Ogolne.Models;
using SelroTro.Ogolne.Slowniki.Models.DiscoutGroupsUnit;

namespace SelroTro.Ogolne.Interfaces
{
    /// <summary>
    /// Grupa rabatowa artykułu: grupa standardowa i pozycja w drzewie kształtowania cen.
    /// </summary>
    public interface IUSGrupaRabatowa
    {
        List<USGrupaRabatowaOnView> GetArticleGroups();

        List<USGrupaRabatowaOnView> GetStandardArticleGroups();

        int GetStandardPositionForArticleById(int articleId);

        DiscoutGroupPosition GetPositionForArticleById(int articleId, decimal basePrice);

        bool ChangeArticleDiscoutGroup(int dg, int sg, int rot, int pi, int artId);

        bool ChangeArticleDiscoutGroup(int newDiscoutGroup, int art_id);
    }
}

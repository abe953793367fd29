using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.Ogolne.Interfaces;
using SelroTro.Ogolne.Models;
using SelroTro.Ogolne.Slowniki.Models.DiscoutGroupsUnit;
using static SelroTro.MotoDB.Slowniki.GrupyRabatowe.DictionaryDiscoutGroupSource;

namespace SelroTro.MotoDB.GrupyRabatowe.Services
{
    /// <summary>
    /// Grupy rabatowe artykułów: grupa standardowa (artykul.nr_grupy) i pozycja w drzewie kształtowania cen.
    /// </summary>
    public class ArticleGroupComboBoxServiceSource : IUSGrupaRabatowa
    {
        private readonly IConnectionHandler _polaczenie;

        public ArticleGroupComboBoxServiceSource(IConnectionHandler polaczenie)
        {
            _polaczenie = polaczenie;
        }

        /// <summary>
        /// Pozycje słownika kształtowania cen z nazwami.
        /// </summary>
        public List<USGrupaRabatowaOnView> GetArticleGroups()
        {
            return Grupy("select distinct nr_grupy, id_podgrupy, id_rotacji, id_przedzialu, " + Nazwa("s") + " from slowniki_grupy_rabatowe s order by 1, 2, 3, 4");
        }

        /// <summary>
        /// Grupy rabatowe standardowe (bazy rabatowe).
        /// </summary>
        public List<USGrupaRabatowaOnView> GetStandardArticleGroups()
        {
            return Grupy("select baza as nr_grupy, 0 as id_podgrupy, 0 as id_rotacji, 0 as id_przedzialu, nazwa from baza_rabatowa order by baza");
        }

        /// <summary>
        /// Grupa standardowa artykułu; 0 gdy jej nie ma.
        /// </summary>
        public int GetStandardPositionForArticleById(int articleId)
        {
            return _polaczenie.ZwrocWartosc("select nr_grupy from artykul where art_id = @p0", articleId) as int? ?? 0;
        }

        /// <summary>
        /// Pozycja artykułu w drzewie; przedział cenowy według ceny basePrice (ujemna - cena zbytu artykułu), a gdy cena
        /// nie trafia w żaden przedział, zapisany przy artykule. Null gdy artykułu nie ma.
        /// </summary>
        public DiscoutGroupPosition GetPositionForArticleById(int articleId, decimal basePrice)
        {
            return _polaczenie.ZwrocTabele(
                "select coalesce(nr_grupy, 0) as nr_grupy, id_podgrupy, id_rotacji, coalesce((select p.id from przedzial_cenowy p where " +
                "case when @p1 < 0 then a.cena_zbytu else @p1 end between p.cena_od and p.cena_do order by p.id limit 1), id_przedzialu) as id_przedzialu " +
                "from artykul a where art_id = @p0", articleId, basePrice).Rows.Cast<DataRow>().Select(PozycjaWiersza).FirstOrDefault();
        }

        public bool ChangeArticleDiscoutGroup(int dg, int sg, int rot, int pi, int artId)
        {
            return _polaczenie.WykonajPolecenie("update artykul set nr_grupy = @p0, id_podgrupy = @p1, id_rotacji = @p2, id_przedzialu = @p3 where art_id = @p4",
                dg, sg, rot, pi, artId) == 1;
        }

        /// <summary>
        /// Nowa grupa standardowa artykułu; pozycja w drzewie wraca do samej grupy.
        /// </summary>
        public bool ChangeArticleDiscoutGroup(int newDiscoutGroup, int art_id)
        {
            return ChangeArticleDiscoutGroup(newDiscoutGroup, 0, 0, 0, art_id);
        }

        private List<USGrupaRabatowaOnView> Grupy(string sql)
        {
            return _polaczenie.ZwrocTabele(sql).Rows.Cast<DataRow>().Select(w => new USGrupaRabatowaOnView { Position = PozycjaWiersza(w), Name = w["nazwa"] as string }).ToList();
        }
    }
}

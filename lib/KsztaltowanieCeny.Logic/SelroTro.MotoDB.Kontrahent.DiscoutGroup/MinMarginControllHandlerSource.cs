/*
 * Tracks which of a contractor's dictionary positions are under minimum margin control: a position
 * is controlled when his kontrahent_grupa_rabatowa row has min_marza set. It lists groups with no
 * controlled position, adds control with a margin taken from the dictionary or the group, and
 * removes control by clearing the margin.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelroTro.MotoDB.Kontrahent.Models;
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.Ogolne.Slowniki.Models.DiscoutGroupsUnit;
using static SelroTro.MotoDB.Slowniki.GrupyRabatowe.DictionaryDiscoutGroupSource;

namespace SelroTro.MotoDB.Kontrahent.DiscoutGroup
{
    /// <summary>
    /// Kontrola minimalnej marży kontrahenta: pozycje słownika z jego minimalną marżą (kontrahent_grupa_rabatowa.min_marza).
    /// </summary>
    public class MinMarginControllHandlerSource
    {
        private readonly IConnectionHandler _polaczenie;

        public MinMarginControllHandlerSource(IConnectionHandler polaczenie)
        {
            _polaczenie = polaczenie;
        }

        /// <summary>
        /// Grupy rabatowe bez kontroli marży kontrahenta, z minimalną marżą grupy i profilem kontrahenta.
        /// </summary>
        public List<ProfileMargin> GetGroupsWithoutMinMarginControl(int contractorId)
        {
            // A group is left out if any of its positions is controlled, so a margin on group 4,
            // subgroup 7 hides all of group 4. Only the group number is set in Position, and the
            // join to kontrahent returns nothing for an unknown contractor.
            return _polaczenie.ZwrocTabele(
                "select b.baza, b.nazwa, k.nr_profilu, b.min_marza from baza_rabatowa b join kontrahent k on k.kontr_id = @p0 where not exists " +
                "(select 1 from kontrahent_grupa_rabatowa g where g.kontr_id = @p0 and g.nr_grupy = b.baza and g.min_marza is not null) order by b.baza",
                contractorId).Rows.Cast<DataRow>().Select(w => new ProfileMargin
                {
                    Position = new DiscoutGroupPosition { DiscoutGroup = (int)w["baza"] }, Name = w["nazwa"] as string,
                    ProfileNo = w["nr_profilu"] as int?, MinMargin = w["min_marza"] as decimal? ?? 0
                }).ToList();
        }

        /// <summary>
        /// Obejmuje pozycję kontrolą marży z minimalną marżą pozycji w słowniku (albo grupy, albo 0).
        /// </summary>
        public bool InsertUpdateDiscoutPosition(int contractorId, DiscoutGroupPosition position)
        {
            // The row comes from baza_rabatowa, so an unknown group inserts nothing and gives
            // false. The dictionary margin is the highest one at the position across profiles, so
            // 2.5 and 4 give 4. An existing margin is overwritten.
            return _polaczenie.WykonajPolecenie(
                "insert into kontrahent_grupa_rabatowa (nr_grupy, id_podgrupy, id_rotacji, id_przedzialu, kontr_id, min_marza) select @p0, @p1, @p2, @p3, @p4, " +
                "coalesce((select max(min_marza) from slowniki_grupy_rabatowe where " + Pozycja + "), min_marza, 0) from baza_rabatowa where baza = @p0 " +
                "on conflict (kontr_id, nr_grupy, id_podgrupy, id_rotacji, id_przedzialu) do update set min_marza = excluded.min_marza",
                Parametry(position, contractorId)) == 1;
        }

        public bool RemovePosition(int contractorId, DiscoutGroupPosition position)
        {
            // Clears the margin but keeps the row, so the discount value and option stay; returns
            // false when no row matched.
            return _polaczenie.WykonajPolecenie("update kontrahent_grupa_rabatowa set min_marza = null where " + Pozycja + " and kontr_id = @p4",
                Parametry(position, contractorId)) == 1;
        }
    }
}

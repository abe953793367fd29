/*
 * Reads, sets and deletes a contractor's own discount values in kontrahent_grupa_rabatowa, one row
 * per contractor and dictionary position. Pozycje is shared with DiscoutGroupExtraOptionService
 * and turns any query with this table's columns plus nazwa into ContractorDiscout objects.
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
    /// Rabaty kontrahenta na pozycjach słownika kształtowania cen (kontrahent_grupa_rabatowa).
    /// </summary>
    public class DiscoutGroupHandler
    {
        private readonly IConnectionHandler _polaczenie;

        public DiscoutGroupHandler(IConnectionHandler polaczenie)
        {
            _polaczenie = polaczenie;
        }

        public List<ContractorDiscout> GetAllContractorDiscouts(int contractorId)
        {
            // Rows that carry only a margin or a "for all" option, with no value, are left out.
            return Pozycje(_polaczenie, "select g.*, " + Nazwa("g") + " from kontrahent_grupa_rabatowa g where kontr_id = @p0 and wartosc is not null " +
                "order by nr_grupy, id_podgrupy, id_rotacji, id_przedzialu", contractorId);
        }

        public bool EditContractorDiscoutValue(ContractorDiscout discout)
        {
            // Upserts on the contractor and the four position keys, writing only wartosc, so other
            // columns of an existing row stay. Returns true when exactly one row was written.
            return _polaczenie.WykonajPolecenie(
                "insert into kontrahent_grupa_rabatowa (nr_grupy, id_podgrupy, id_rotacji, id_przedzialu, kontr_id, wartosc) values (@p0, @p1, @p2, @p3, @p4, @p5) " +
                "on conflict (kontr_id, nr_grupy, id_podgrupy, id_rotacji, id_przedzialu) do update set wartosc = excluded.wartosc",
                Parametry(discout.Position, discout.ContractorId, discout.Value)) == 1;
        }

        public void RemoveContractorDiscoutGroup(int contractorId, DiscoutGroupPosition position)
        {
            // Deletes the whole row, so the position's minimum margin and "for all" option go with
            // the discount.
            _polaczenie.WykonajPolecenie("delete from kontrahent_grupa_rabatowa where " + Pozycja + " and kontr_id = @p4", Parametry(position, contractorId));
        }

        /// <summary>
        /// Pozycje kontrahenta z wierszy o kolumnach kontrahent_grupa_rabatowa i nazwie pozycji.
        /// </summary>
        internal static List<ContractorDiscout> Pozycje(IConnectionHandler polaczenie, string sql, params object[] parametry)
        {
            // kontr_id must be a non-null integer in every row. A null flag reads as not for all,
            // and a null name, value or profile maps to null.
            return polaczenie.ZwrocTabele(sql, parametry).Rows.Cast<DataRow>().Select(w => new ContractorDiscout
            {
                ContractorId = (int)w["kontr_id"], Position = PozycjaWiersza(w), Name = w["nazwa"] as string, Value = w["wartosc"] as decimal?,
                ForAll = w["dla_wszystkich"].ToString() == "T", ProfileNo = w["nr_profilu"] as int?
            }).ToList();
        }
    }
}

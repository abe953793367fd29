/*
 * Reads and writes discount values per profile in slowniki_grupy_rabatowe, and sets a contractor's
 * profile number in kontrahent. Every call goes through the connection handler passed to the
 * constructor, so all three operations share one connection source.
 */
using System.Collections.Generic;
using System.Linq;
using SelroTro.MotoDB.Slowniki.GrupyRabatowe.Abstract;
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.Ogolne.Slowniki.Models;

namespace SelroTro.MotoDB.Slowniki.GrupyRabatowe
{
    /// <summary>
    /// Profile rabatowe w słowniku kształtowania cen i profil kontrahenta.
    /// </summary>
    public class DiscoutProfilesHandler : IDiscoutProfilesHandler
    {
        private readonly IConnectionHandler _polaczenie;

        public DiscoutProfilesHandler(IConnectionHandler polaczenie)
        {
            _polaczenie = polaczenie;
        }

        /// <summary>
        /// Wartości słownika w profilu, który mają kontrahenci tego profilu.
        /// </summary>
        public List<DiscoutGroupUnitName> GetAllContractorProfilesValues(int profileNo)
        {
            // A new DictionaryDiscoutGroupHandler is built on every call over the same connection
            // handler; none is kept between calls.
            return new DictionaryDiscoutGroupHandler(_polaczenie).GetValuesFrom_slowniki_grupy_rabatowe(profileNo);
        }

        /// <summary>
        /// Zapisuje wartości pozycji w profilach (minimalne marże zostają).
        /// </summary>
        public void SaveDiscoutsIntoProfiles(List<DiscoutGroupsUnit> units)
        {
            // Each unit is upserted on the five-column key, so an existing position only gets its
            // wartosc replaced and its other columns stay. All statements run in one transaction.
            // If the list repeats a position, the later unit wins. An empty list runs no
            // statement.
            _polaczenie.WykonajWTransakcji(polaczenie => units.Sum(u => polaczenie.WykonajPolecenie(
                "insert into slowniki_grupy_rabatowe (nr_grupy, id_podgrupy, id_rotacji, id_przedzialu, nr_profilu, wartosc) values (@p0, @p1, @p2, @p3, @p4, @p5) " +
                "on conflict (nr_grupy, id_podgrupy, id_rotacji, id_przedzialu, nr_profilu) do update set wartosc = excluded.wartosc",
                DictionaryDiscoutGroupSource.Parametry(u.Position, u.ProfileNo, u.Value))));
        }

        public void EditContractorProfile(int profileNo, int contractorId)
        {
            // An unknown contractorId matches no row, so the statement changes nothing.
            _polaczenie.WykonajPolecenie("update kontrahent set nr_profilu = @p0 where kontr_id = @p1", profileNo, contractorId);
        }
    }
}

/*
 * Manages the contractor's "for all" option, stored in kontrahent_grupa_rabatowa.dla_wszystkich
 * and nr_profilu. It lists every dictionary position with the option's state, sets the option on
 * one position, and moves all flagged positions to another profile. Reads go through
 * DiscoutGroupHandler.Pozycje, so the selected columns must match what it reads.
 */
using System.Collections.Generic;
using SelroTro.MotoDB.Kontrahent.DiscoutGroup;
using SelroTro.MotoDB.Kontrahent.Models;
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.Ogolne.Slowniki.Models.DiscoutGroupsUnit;
using static SelroTro.MotoDB.Slowniki.GrupyRabatowe.DictionaryDiscoutGroupSource;

namespace SelroTro.MotoDB.GrupyRabatowe.Services
{
    /// <summary>
    /// Opcja "dla wszystkich" kontrahenta: pozycja słownika, na której kontrahent dostaje wartość wskazanego profilu.
    /// </summary>
    public class DiscoutGroupExtraOptionService : IDiscoutGroupExtraOptions
    {
        private readonly IConnectionHandler _polaczenie;

        public DiscoutGroupExtraOptionService(IConnectionHandler polaczenie)
        {
            _polaczenie = polaczenie;
        }

        /// <summary>
        /// Wszystkie pozycje słownika z opcją kontrahenta (ForAll, ProfileNo) i jego rabatem.
        /// </summary>
        public List<ContractorDiscout> GetAllPositionsWithMarkedForAllOption(int contractorId)
        {
            // distinct removes repeated rows, such as one position listed under several profiles.
            // @p0 as kontr_id fills in the contractor for positions where he has no row, an absent
            // flag reads 'N', and Nazwa("s") supplies the nazwa column that Pozycje reads.
            return DiscoutGroupHandler.Pozycje(_polaczenie,
                "select distinct s.nr_grupy, s.id_podgrupy, s.id_rotacji, s.id_przedzialu, @p0 as kontr_id, g.wartosc, coalesce(g.dla_wszystkich, 'N') as dla_wszystkich, " +
                "g.nr_profilu, " + Nazwa("s") + " from slowniki_grupy_rabatowe s left join kontrahent_grupa_rabatowa g on g.kontr_id = @p0 and g.nr_grupy = s.nr_grupy " +
                "and g.id_podgrupy = s.id_podgrupy and g.id_rotacji = s.id_rotacji and g.id_przedzialu = s.id_przedzialu order by 1, 2, 3, 4", contractorId);
        }

        public bool UpdateContractorForAllField(int contractorId, DiscoutGroupPosition position, int profileNo, bool isOn)
        {
            // Upserts on the five-column key; an existing row keeps its wartosc and min_marza and
            // gets only the new profile and flag. Turning the option off still stores profileNo.
            // Returns true only when exactly one row was written.
            return _polaczenie.WykonajPolecenie(
                "insert into kontrahent_grupa_rabatowa (nr_grupy, id_podgrupy, id_rotacji, id_przedzialu, kontr_id, nr_profilu, dla_wszystkich) " +
                "values (@p0, @p1, @p2, @p3, @p4, @p5, case when @p6 then 'T' else 'N' end) " +
                "on conflict (kontr_id, nr_grupy, id_podgrupy, id_rotacji, id_przedzialu) do update set nr_profilu = excluded.nr_profilu, dla_wszystkich = excluded.dla_wszystkich",
                Parametry(position, contractorId, profileNo, isOn)) == 1;
        }

        /// <summary>
        /// Ustawia profil na wszystkich pozycjach kontrahenta z opcją "dla wszystkich".
        /// </summary>
        public void UpdateProfileNoForAllFields(int contractorId, int profileNo)
        {
            // Touches only rows flagged 'T'; unflagged positions keep their own profile.
            _polaczenie.WykonajPolecenie("update kontrahent_grupa_rabatowa set nr_profilu = @p1 where kontr_id = @p0 and dla_wszystkich = 'T'", contractorId, profileNo);
        }
    }
}

/*
 * Lists and sets a contractor's minimum margins stored in kontrahent_grupa_rabatowa.min_marza,
 * naming each row after its discount group from DiscoutGroupSource.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelroTro.MotoDB.Kontrahent.Models;
using SelroTro.MotoDB.KsztaltowanieCeny.Services.Helpers;
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using static SelroTro.MotoDB.Slowniki.GrupyRabatowe.DictionaryDiscoutGroupSource;

namespace SelroTro.MotoDB.Kontrahent.DiscoutGroup
{
    /// <summary>
    /// Minimalne marże kontrahenta na pozycjach słownika, w profilu pozycji (albo kontrahenta), z nazwą grupy.
    /// </summary>
    public class ContractorMinMarginSource
    {
        private readonly IConnectionHandler _polaczenie;
        private readonly DiscoutGroupSource _grupy;

        public ContractorMinMarginSource(IConnectionHandler polaczenie, DiscoutGroupSource grupy)
        {
            _polaczenie = polaczenie;
            _grupy = grupy;
        }

        public List<ProfileMargin> GetAllProfileMargins(int contractorId)
        {
            // Group names load first; every nr_grupy in the contractor's rows must exist in
            // baza_rabatowa, or the dictionary lookup throws.
            Dictionary<int, string> nazwy = _grupy.GetAll();
            // Only rows with a margin are read, ordered by the four position keys. The inner join
            // to kontrahent supplies the contractor's profile when the row has none: a null row
            // profile with contractor profile 3 gives ProfileNo 3.
            return _polaczenie.ZwrocTabele(
                "select g.*, coalesce(g.nr_profilu, k.nr_profilu) as profil from kontrahent_grupa_rabatowa g join kontrahent k on k.kontr_id = g.kontr_id " +
                "where g.kontr_id = @p0 and g.min_marza is not null order by nr_grupy, id_podgrupy, id_rotacji, id_przedzialu", contractorId).Rows.Cast<DataRow>()
                .Select(w => new ProfileMargin { Position = PozycjaWiersza(w), Name = nazwy[(int)w["nr_grupy"]], ProfileNo = w["profil"] as int?, MinMargin = (decimal)w["min_marza"] })
                .ToList();
        }

        public bool Edit(ProfileMargin margin, int contractorId)
        {
            // This upsert writes only min_marza, so an existing row keeps its discount value, flag
            // and profile; returns true when exactly one row was written.
            return _polaczenie.WykonajPolecenie(
                "insert into kontrahent_grupa_rabatowa (nr_grupy, id_podgrupy, id_rotacji, id_przedzialu, kontr_id, min_marza) values (@p0, @p1, @p2, @p3, @p4, @p5) " +
                "on conflict (kontr_id, nr_grupy, id_podgrupy, id_rotacji, id_przedzialu) do update set min_marza = excluded.min_marza",
                Parametry(margin.Position, contractorId, margin.MinMargin)) == 1;
        }
    }
}

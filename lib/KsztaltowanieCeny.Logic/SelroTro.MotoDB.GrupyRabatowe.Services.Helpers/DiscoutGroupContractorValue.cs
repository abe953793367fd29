/*
 * Reads one contractor's discount data at a single dictionary position, parsed from JSON. One
 * query combines the contractor, his kontrahent_grupa_rabatowa row and the matching
 * slowniki_grupy_rabatowe row, and the result is returned as ContractorDiscouts.
 */
using System.Data;
using System.Linq;
using Newtonsoft.Json;
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.Ogolne.Slowniki.Models.DiscoutGroupsUnit;
using static SelroTro.MotoDB.Slowniki.GrupyRabatowe.DictionaryDiscoutGroupSource;

namespace SelroTro.MotoDB.GrupyRabatowe.Services.Helpers
{
    /// <summary>
    /// Rabat kontrahenta na pozycji artykułu: jego własna wartość, profil (przy opcji "dla wszystkich" - profil tej opcji,
    /// inaczej podany, a przy 0 - profil kontrahenta) z wartością profilu w słowniku i minimalna marża.
    /// </summary>
    public class DiscoutGroupContractorValue
    {
        private readonly IConnectionHandler _polaczenie;

        public DiscoutGroupContractorValue(IConnectionHandler polaczenie)
        {
            _polaczenie = polaczenie;
        }

        /// <summary>
        /// jsondgp - pozycja artykułu (JSON DiscoutGroupPosition); null gdy kontrahenta nie ma.
        /// </summary>
        public ContractorDiscouts GetContractorDiscoutByArticleId(int contractorId, int profile, string jsondgp)
        {
            DiscoutGroupPosition pozycja = JsonConvert.DeserializeObject<DiscoutGroupPosition>(jsondgp);
            // The query starts from kontrahent and left-joins the rest, so a contractor with no
            // row or no dictionary entry still yields one row with nulls. Pozycja's conditions get
            // a g. or s. prefix by replacing " and " and prefixing the first condition; here the
            // position binds @p0–@p3, the contractor @p4 and the profile @p5. The lateral subquery
            // fixes the profile once so the dictionary join can use it: with dla_wszystkich 'N',
            // profile 0 and contractor profile 2, it joins the dictionary row for profile 2.
            return _polaczenie.ZwrocTabele(
                "select g.wartosc, p.nr_profilu, s.wartosc as wartosc_profilu, coalesce(g.min_marza, s.min_marza) as min_marza from kontrahent k " +
                "left join kontrahent_grupa_rabatowa g on g.kontr_id = k.kontr_id and g." + Pozycja.Replace(" and ", " and g.") + " " +
                "cross join lateral (select coalesce(case when g.dla_wszystkich = 'T' then g.nr_profilu end, nullif(@p5, 0), k.nr_profilu) as nr_profilu) p " +
                "left join slowniki_grupy_rabatowe s on s." + Pozycja.Replace(" and ", " and s.") + " and s.nr_profilu = p.nr_profilu where k.kontr_id = @p4",
                Parametry(pozycja, contractorId, profile)).Rows.Cast<DataRow>().Select(w => new ContractorDiscouts
                {
                    Position = pozycja, Value = w["wartosc"] as decimal?, ProfileNo = w["nr_profilu"] as int?,
                    ProfileValue = w["wartosc_profilu"] as decimal?, MinMargin = w["min_marza"] as decimal?
                }).FirstOrDefault();
        }

        public class ContractorDiscouts
        {
            public DiscoutGroupPosition Position { get; set; }

            public decimal? Value { get; set; }

            public int? ProfileNo { get; set; }

            public decimal? ProfileValue { get; set; }

            public decimal? MinMargin { get; set; }
        }
    }
}

/*
 * Supplies warehouse lists and, for one article, a stock JSON keyed by the ids of the given
 * warehouses. All list queries share Wczytaj, which expects id and name as the first two selected
 * columns and sorts by the first.
 */
using System.Linq;
using PBR.Integrations.BaseLinker.Common.Entities;

namespace PBR.Integrations.BaseLinker.DB.Cmd
{
    /// <summary>Magazyny własne (mp 'N') i SelroTro (mp 'T') z wolnym stanem, dostawcy alternatywni (dostawca_online 'S') ze stanem MP; GetStocks: JSON {"id": stan}.</summary>
    public class StocksDBCommands
    {
        private readonly SelroTro.MotoDB.Utilities.ConnectionHandler.SimpleConnectionHandler _polaczenie = new SelroTro.MotoDB.Utilities.ConnectionHandler.SimpleConnectionHandler();

        /// <summary>
        /// Each id maps to free stock, stan minus reservations floored at 0 (10 and 3 give 7, 10
        /// and 12 give 0), or for alternative providers to the same stan_mp value under every key;
        /// a missing row gives 0 and an empty list gives {}.
        /// </summary>
        public string GetStocks(System.Collections.Generic.List<Warehouse> magazyny, string art_id, Common.Enums.StoreType t) => (string)_polaczenie.ZwrocWartosc("select coalesce(json_object_agg(w, " +
            "coalesce(case when @p2 then (select stan from stan_mp where art_id = @p0) else (select greatest(stan - stan_rezerwacji, 0) from stan_magazynowy where art_id = @p0 and nr_mag = w) end, 0)), " +
            "'{}')::text from unnest(@p1) w", int.Parse(art_id), magazyny.Select(m => m.Id).ToArray(), t == Common.Enums.StoreType.AlternativeProviders);
        public Warehouse[] GetAlternativeProvidersWarehouses() => Wczytaj("distinct kontr_id, skrot from dostawca_online join kontrahent using (kontr_id) where rodzaj = 'S'");
        public Warehouse[] GetLocalWarehouses() => Wczytaj("nr_mag, nazwa from magazyn where aktywny = 'T' and mp = 'N'");
        public Warehouse[] GetSelroTroWarehouses() => Wczytaj("nr_mag, nazwa from magazyn where aktywny = 'T' and mp = 'T'");

        private Warehouse[] Wczytaj(string sql) => _polaczenie.ZwrocTabele("select " + sql + " order by 1").Select().Select(w => new Warehouse { Id = (int)w[0], Name = w[1] as string }).ToArray();
    }
}

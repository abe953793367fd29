/*
 * Reads and writes route templates across three tables: a template, its routes, and the deliveries
 * assigned to each route within that template. Reading flattens everything into one row per
 * template and route pair and regroups it in memory. Writing inserts each whole template with a
 * single statement, and all templates share one transaction. The delete methods remove one level
 * each, keyed by the same ids.
 */
using System.Data;
using System.Linq;
using PBR.Dostawy.Repository.Dbos;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace PBR.Dostawy.Repository.Repositories
{
    /// <summary>
    /// Szablony tras z dostawami (szablon_trasy → szablon_trasa → szablon_dostawa).
    /// </summary>
    public class RouteDeliveryTemplateRepository
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        public RouteWithDeliveriesTemplateDBO[] GetAllRouteWithDeliveriesTemplates()
        {
            // The left join keeps a template without routes as one row with a null tr_id, which
            // the is int filter drops, giving an empty Routes array; a route without deliveries
            // gets a null array_agg and so an empty DeliveryIds.
            return _polaczenie.ZwrocTabele("select s.szablon_id, s.nazwa, r.tr_id, (select array_agg(dost_id order by dost_id) from szablon_dostawa d " +
                "where d.szablon_id = r.szablon_id and d.tr_id = r.tr_id) from szablon_trasy s left join szablon_trasa r on r.szablon_id = s.szablon_id order by 1, 3")
                .Rows.Cast<DataRow>().GroupBy(r => (int)r[0]).Select(g => new RouteWithDeliveriesTemplateDBO
                {
                    Id = g.Key,
                    Name = g.First()[1] as string,
                    Routes = g.Where(r => r[2] is int).Select(r => new TemplateRouteDBO { RouteId = (int)r[2], DeliveryIds = r[3] as int[] ?? new int[0] }).ToArray(),
                }).ToArray();
        }

        /// <summary>
        /// Każdy szablon zapisuje jako nowy (Id pomijane), wszystkie w jednej transakcji.
        /// </summary>
        public void AddRouteWithDeliveriesTemplate(RouteWithDeliveriesTemplateDBO[] templates)
        {
            _polaczenie.WykonajWTransakcji(p =>
            {
                foreach (RouteWithDeliveriesTemplateDBO t in templates)
                {
                    TemplateRouteDBO[] trasy = t.Routes ?? new TemplateRouteDBO[0];
                    // Flattens routes into parallel route-id and delivery-id arrays: routes 4 with
                    // deliveries 1 and 2, and 5 with none, give route ids [4, 5] and pairs [4, 4]
                    // and [1, 2], so route 5 is stored without deliveries; null Routes or
                    // DeliveryIds count as empty.
                    var dostawy = trasy.SelectMany(r => (r.DeliveryIds ?? new int[0]).Select(d => new { r.RouteId, d })).ToArray();
                    p.WykonajPolecenie("with s as (insert into szablon_trasy (nazwa) values (@p0) returning szablon_id), " +
                        "r as (insert into szablon_trasa (szablon_id, tr_id) select szablon_id, unnest(@p1::int[]) from s) " +
                        "insert into szablon_dostawa (szablon_id, tr_id, dost_id) select szablon_id, a, b from s, unnest(@p2::int[], @p3::int[]) x(a, b)",
                        t.Name, trasy.Select(r => r.RouteId).ToArray(), dostawy.Select(x => x.RouteId).ToArray(), dostawy.Select(x => x.d).ToArray());
                }
                return 0;
            });
        }

        public void DeleteRouteWithDeliveriesTemplate(int[] templateIds)
        {
            _polaczenie.WykonajPolecenie("delete from szablon_trasy where szablon_id = any(@p0)", templateIds);
        }

        public void DeleteRouteFromTemplate(int routeId, int templateId)
        {
            _polaczenie.WykonajPolecenie("delete from szablon_trasa where tr_id = @p0 and szablon_id = @p1", routeId, templateId);
        }

        public void DeleteDeliveryFromTemplate(int deliveryId, int routeId, int templateId)
        {
            _polaczenie.WykonajPolecenie("delete from szablon_dostawa where dost_id = @p0 and tr_id = @p1 and szablon_id = @p2", deliveryId, routeId, templateId);
        }
    }
}

/*
 * Lists contractor delivery assignments, each with its delivery and an optional route, for every
 * contractor or for one. The parameterless overload passes null.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB.DeliveryRoutes
{
    public class DeliveryRoutesRepo
    {
        public List<ContractorDeliveryRoute> GetDeliveryRoutes()
        {
            return GetDeliveryRoutes(null);
        }

        /// <summary>
        /// Dostawy z trasami kontrahenta (null: wszystkich).
        /// </summary>
        public List<ContractorDeliveryRoute> GetDeliveryRoutes(int? contractorId)
        {
            // "@p0::int is null or ..." lets one query serve both cases: null matches every row,
            // and a value filters to that contractor. The left join keeps deliveries that have no
            // route, and then "as int?" yields null, so RouteId becomes 0. Rows are sorted by
            // contractor, then by delivery day and hour.
            return new SimpleConnectionHandler().ZwrocTabele("select k.kontr_id, k.tr_id, t.nazwa, k.dost_id, d.nazwa from kontrahent_dostawa k " +
                "join dostawa d on d.dost_id = k.dost_id left join trasa t on t.tr_id = k.tr_id where @p0::int is null or k.kontr_id = @p0 " +
                "order by k.kontr_id, d.dzien, d.godzina", contractorId).Rows.Cast<DataRow>().Select(r => new ContractorDeliveryRoute
                {
                    ContractorId = (int)r[0],
                    RouteId = r[1] as int? ?? 0,
                    RouteName = r[2] as string,
                    DeliveryId = (int)r[3],
                    DeliveryName = r[4] as string,
                }).ToList();
        }
    }
}

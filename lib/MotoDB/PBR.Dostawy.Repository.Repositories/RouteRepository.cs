/*
 * Loads every route in one query, ordered by priority then symbol; a row with no priority gets a
 * null Priority and, under PostgreSQL's ascending order, comes after all prioritized routes.
 */
using System.Data;
using System.Linq;
using PBR.Dostawy.Repository.Dbos;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace PBR.Dostawy.Repository.Repositories
{
    public class RouteRepository
    {
        public RouteDBO[] GetAllRoutes()
        {
            return new SimpleConnectionHandler().ZwrocTabele("select tr_id, symbol, nazwa, opis, priorytet, przewoznik from trasa order by priorytet, symbol")
                .Rows.Cast<DataRow>().Select(r => new RouteDBO
                {
                    Id = (int)r[0],
                    Symbol = r[1] as string,
                    Name = r[2] as string,
                    Description = r[3] as string,
                    Priority = r[4] as int?,
                    Carrier = r[5] as string,
                }).ToArray();
        }
    }
}

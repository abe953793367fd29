/*
 * Reads the whole dostawa table in one query into DeliveryDBO objects, ordered by day, then hour,
 * then id, so daily deliveries with day 0 come first.
 */
using System.Data;
using System.Linq;
using PBR.Dostawy.Repository.Dbos;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace PBR.Dostawy.Repository.Repositories
{
    public class DeliveryRepository
    {
        public DeliveryDBO[] GetAllDeliveries()
        {
            // Nullable text columns map through as string; Id, Hour and Day use hard casts and
            // throw on a null value.
            return new SimpleConnectionHandler().ZwrocTabele("select dost_id, symbol, nazwa, to_char(godzina, 'HH24:MI'), dzien, opis, rodzaj from dostawa " +
                "order by dzien, godzina, dost_id").Rows.Cast<DataRow>().Select(r => new DeliveryDBO
                {
                    Id = (int)r[0],
                    Symbol = r[1] as string,
                    Name = r[2] as string,
                    Hour = (string)r[3],
                    Day = (int)r[4],
                    Description = r[5] as string,
                    Kind = r[6] as string,
                }).ToArray();
        }
    }
}

/*
 * Reads a contractor's discounts from kontrahent_rabat together with their base names, ordered by
 * base. Each row is mapped by hand onto DiscountDBO.
 */
using System.Data;
using System.Linq;
using PBR.Discounts.Repository.Models;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace PBR.Discounts.Repository.Repositories
{
    public class DiscountRepository
    {
        /// <summary>
        /// Rabaty kontrahenta w bazie baza (0 - we wszystkich), ujemne jako 0 gdy zerowac_ujemne.
        /// </summary>
        public DiscountDBO[] GetDiscountsForContrahent(int kontr_id, int baza, bool zerowac_ujemne)
        {
            // The left join keeps discounts whose base has no baza_rabatowa row, and ToString then
            // turns the missing nazwa into an empty string. For example, rabat -2.5 with
            // zerowac_ujemne becomes 0.00, while a null rabat stays null, because null < 0 is not
            // true.
            return new SimpleConnectionHandler().ZwrocTabele(
                "select r.id, r.baza, b.nazwa, case when @p2 and r.rabat < 0 then 0.00 else r.rabat end as rabat, r.priorytet, r.min_marza " +
                "from kontrahent_rabat r left join baza_rabatowa b on b.baza = r.baza where r.kontr_id = @p0 and (@p1 = 0 or r.baza = @p1) order by r.baza",
                kontr_id, baza, zerowac_ujemne).Rows.Cast<DataRow>().Select(r => new DiscountDBO
                {
                    Id = (int)r["id"],
                    Baza = (int)r["baza"],
                    Nazwa = r["nazwa"].ToString(),
                    Rabat = r["rabat"] as decimal?,
                    Priorytet = (int)r["priorytet"],
                    MinMarza = r["min_marza"] as decimal?,
                }).ToArray();
        }
    }
}

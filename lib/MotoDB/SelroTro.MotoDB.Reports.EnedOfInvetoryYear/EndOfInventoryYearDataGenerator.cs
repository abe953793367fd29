/*
 * Builds year-end inventory figures for one branch from the input given at construction. These are
 * the values of closed +R and -R documents in the year, plus the stock value at average purchase
 * price.
 */
using System.Data;
using SelroTro.MotoDB.Reports.EndOfInvetoryYear.Models;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB.Reports.EnedOfInvetoryYear
{
    /// <summary>Dane raportu remanentu na koniec roku.</summary>
    public class EndOfInventoryYearDataGenerator
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();
        private readonly InputEOIYReportData _d;

        public EndOfInventoryYearDataGenerator(InputEOIYReportData d)
        {
            _d = d;
        }

        /// <summary>Wartości zamkniętych +R i -R roku i wartość stanu po średniej cenie zakupu.</summary>
        public ResultReportData GetDataForReport()
        {
            // Warehouse id 0 means every warehouse of the branch, through "@p2 in (0, nr_mag)".
            // Filtered aggregates sum both kinds in one pass, and coalesce gives 0 when no rows
            // exist. The stock subquery reads stan_magazynowy as it is now, whatever the year.
            DataRow w = _polaczenie.ZwrocTabele("select coalesce(sum(ilosc * cena) filter (where rodzaj = '+R'), 0), coalesce(sum(ilosc * cena) filter (where rodzaj = '-R'), 0), " +
                "(select coalesce(sum(stan * cena_zak_srednia), 0) from stan_magazynowy s join magazyn m on m.nr_mag = s.nr_mag where filia_id = @p1 and @p2 in (0, s.nr_mag)) " +
                "from dokument_magazynowy d join dokmag_pozycja p on p.dokmag_id = d.dokmag_id where rodzaj in ('+R', '-R') and d.status = 'Z' and extract(year from d.data) = @p0 " +
                "and d.filia_id = @p1 and @p2 in (0, d.nr_mag)", _d.Year, _d.BranchId, _d.WarehouseId).Rows[0];
            // An aggregate without group by always yields exactly one row, so Rows[0] exists.
            return new ResultReportData { PlusValue = (decimal)w[0], MinusValue = (decimal)w[1], StockValue = (decimal)w[2] };
        }
    }
}

/*
 * Limits the shared depot query to WZ documents; the base class builds the SQL and uses Rodzaje as
 * its type filter.
 */
using System.Data;

namespace SelroTro.MotoDB.Exports.Accounting.Jpk.JpkDepot
{
    /// <summary>
    /// Wydania zewnętrzne (WZ) do JPK_MAG.
    /// </summary>
    public class JpkDepotGoodsIssueRepository : JpkDepotRepository
    {
        public JpkDepotGoodsIssueRepository(IDbConnection polaczenie) : base(polaczenie)
        {
        }

        protected override string[] Rodzaje => new[] { "WZ" };
    }
}

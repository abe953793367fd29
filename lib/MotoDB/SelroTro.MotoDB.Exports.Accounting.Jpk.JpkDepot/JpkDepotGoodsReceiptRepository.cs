/*
 * Identical to the issue repository except that PZ is the only document type.
 */
using System.Data;

namespace SelroTro.MotoDB.Exports.Accounting.Jpk.JpkDepot
{
    /// <summary>
    /// Przyjęcia (PZ) do JPK_MAG.
    /// </summary>
    public class JpkDepotGoodsReceiptRepository : JpkDepotRepository
    {
        public JpkDepotGoodsReceiptRepository(IDbConnection polaczenie) : base(polaczenie)
        {
        }

        protected override string[] Rodzaje => new[] { "PZ" };
    }
}

using System.Data;

namespace SelroTro.MotoDB.Exports.Accounting.Jpk.JpkDepot
{
    /// <summary>
    /// Rozchody wewnętrzne (RW i minus z remanentu -R) do JPK_MAG.
    /// </summary>
    public class JpkDepotReleaseRepository : JpkDepotRepository
    {
        public JpkDepotReleaseRepository(IDbConnection polaczenie) : base(polaczenie)
        {
        }

        protected override string[] Rodzaje => new[] { "RW", "-R" };
    }
}

using System.Data;

namespace SelroTro.MotoDB.Exports.Accounting.Xpertis.Repositories
{
    /// <summary>
    /// Eksport Xpertis wersji 6: jak poprzednia; dokłada uwagi dokumentu.
    /// </summary>
    public class XpertisDtoRepository_v6 : XpertisDtoRepository_v5
    {
        public XpertisDtoRepository_v6(IDbConnection polaczenie) : base(polaczenie)
        {
        }

        protected override string Kolumny => base.Kolumny + ", d.uwagi";
    }
}

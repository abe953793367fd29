using System.Data;

namespace SelroTro.MotoDB.Exports.Accounting.Xpertis.Repositories
{
    /// <summary>
    /// Eksport Xpertis wersji 5: jak poprzednia; dokłada termin i sposób płatności.
    /// </summary>
    public class XpertisDtoRepository_v5 : XpertisDtoRepository_v4
    {
        public XpertisDtoRepository_v5(IDbConnection polaczenie) : base(polaczenie)
        {
        }

        protected override string Kolumny => base.Kolumny + ", d.termin_platnosci, d.sposob_plat_id";
    }
}

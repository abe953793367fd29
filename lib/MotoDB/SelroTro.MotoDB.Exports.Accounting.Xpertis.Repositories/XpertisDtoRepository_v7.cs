using System.Data;

namespace SelroTro.MotoDB.Exports.Accounting.Xpertis.Repositories
{
    /// <summary>
    /// Eksport Xpertis wersji 7: jak poprzednia; dokłada filię i magazyn.
    /// </summary>
    public class XpertisDtoRepository_v7 : XpertisDtoRepository_v6
    {
        public XpertisDtoRepository_v7(IDbConnection polaczenie) : base(polaczenie)
        {
        }

        protected override string Kolumny => base.Kolumny + ", d.filia_id, d.nr_mag";
    }
}

using System.Data;

namespace SelroTro.MotoDB.Exports.Accounting.Xpertis.Repositories
{
    /// <summary>
    /// Eksport Xpertis wersji 4: jak poprzednia; dokłada walutę i kurs.
    /// </summary>
    public class XpertisDtoRepository_v4 : XpertisDtoRepository_v2
    {
        public XpertisDtoRepository_v4(IDbConnection polaczenie) : base(polaczenie)
        {
        }

        protected override string Kolumny => base.Kolumny + ", (select symbol from waluta w where w.nr_waluty = d.nr_waluty) waluta, d.kurs";
    }
}

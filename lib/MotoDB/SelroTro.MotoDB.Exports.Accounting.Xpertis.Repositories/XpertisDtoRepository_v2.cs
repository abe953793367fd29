using System.Data;

namespace SelroTro.MotoDB.Exports.Accounting.Xpertis.Repositories
{
    /// <summary>
    /// Eksport Xpertis wersji 2: jak poprzednia; dokłada kraj i NIP kontrahenta.
    /// </summary>
    public class XpertisDtoRepository_v2 : XpertisDtoRepository
    {
        public XpertisDtoRepository_v2(IDbConnection polaczenie) : base(polaczenie)
        {
        }

        protected override string Kolumny => base.Kolumny + ", k.nip, k.panstwo";
    }
}

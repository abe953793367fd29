using System.Data;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB.AutoWzd
{
    /// <summary>
    /// Automatyczne WZD: dokumenty WZD kontrahenta utworzone automatycznie (dokument_magazynowy.automatyczny 'T').
    /// </summary>
    public class AutoWzdRepository
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        /// <summary>
        /// Nagłówek najnowszego otwartego (status 'N') automatycznego WZD kontrahenta; pusta tabela, gdy go nie ma.
        /// </summary>
        public DataTable ZaladujNaglowek(int kontrId)
        {
            return _polaczenie.ZwrocTabele(SVDokument.NaglowekMag + "where d.kontr_id = @p0 and d.rodzaj = 'WZD' and d.automatyczny = 'T' and d.status = 'N' " +
                "order by d.dokmag_id desc limit 1", kontrId);
        }
    }
}

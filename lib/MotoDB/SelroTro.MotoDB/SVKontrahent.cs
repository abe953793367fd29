using System.Data;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB
{
    public class SVKontrahent
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        /// <summary>
        /// Kontrahent o podanym FIKS-ie i numerze Motonet; null gdy go nie ma.
        /// </summary>
        public DataRow ZwrocKontrahenta(string fiks, string nr)
        {
            DataTable kontrahent = ZaladujKontrahentaAktywny(fiks, nr);
            return kontrahent.Rows.Count == 0 ? null : kontrahent.Rows[0];
        }

        /// <summary>
        /// Kontrahenci o podanym FIKS-ie i numerze Motonet, z flagami aktywności, MotoProfit,
        /// PIN-em i prawem pobierania faktur (aktywność sprawdza wywołujący).
        /// </summary>
        public DataTable ZaladujKontrahentaAktywny(string fiks, string motonet)
        {
            return _polaczenie.ZwrocTabele("select * from kontrahent where fiks = @p0 and nr_motonet = @p1 order by kontr_id", fiks, motonet);
        }
    }
}

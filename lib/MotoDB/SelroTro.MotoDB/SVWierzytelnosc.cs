using System.Data;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB
{
    public class SVWierzytelnosc
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        /// <summary>
        /// Niezapłacone wierzytelności kontrahentów; obsluga_id i sposob_plat zawężają wynik, gdy są dodatnie.
        /// </summary>
        public DataTable ZwrocWierzytelnosciKontrahenta(int[] kontr_id, int obsluga_id, int sposob_plat)
        {
            return _polaczenie.ZwrocTabele(
                "select w.*, w.kwota - w.zaplacono as pozostalo, current_date - w.termin_platnosci as dni_po_terminie, k.skrot " +
                "from wierzytelnosc w join kontrahent k on k.kontr_id = w.kontr_id where w.kontr_id = any(@p0) and w.kwota > w.zaplacono " +
                "and (@p1 <= 0 or k.obsluga_id = @p1) and (@p2 <= 0 or w.sposob_plat_id = @p2) order by w.termin_platnosci",
                kontr_id, obsluga_id, sposob_plat);
        }
    }
}

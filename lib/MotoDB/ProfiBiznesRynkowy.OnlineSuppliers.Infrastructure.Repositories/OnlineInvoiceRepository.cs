/*
 * Filters supplier invoice numbers down to those without a warehouse document of the given
 * contractor. unnest turns the array into rows, and not exists drops every number already stored
 * in nr_fak_dostawcy.
 */
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace ProfiBiznesRynkowy.OnlineSuppliers.Infrastructure.Repositories
{
    public class OnlineInvoiceRepository
    {
        /// <summary>Faktury bez dokumentu magazynowego kontrahenta o tym nr_fak_dostawcy.</summary>
        public string[] GetInvoicesNotExistingInDatabase(string[] importedInvoices, int kontr_id) => new SimpleConnectionHandler().ZwrocWiersze(
            "select f from unnest(@p0::text[]) f where not exists (select from dokument_magazynowy where kontr_id = @p1 and nr_fak_dostawcy = f)", importedInvoices, kontr_id);
    }
}

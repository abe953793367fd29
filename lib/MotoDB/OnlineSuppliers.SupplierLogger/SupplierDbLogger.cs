/*
 * Writes a supplier error into dostawca_komunikat with the interface number, method and message. A
 * new connection handler is created on every call.
 */
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace OnlineSuppliers.SupplierLogger
{
    public class SupplierDbLogger
    {
        public void LogError(int supplier, string method, string exceptionMessage) => new SimpleConnectionHandler().WykonajPolecenie(
            "insert into dostawca_komunikat (nr_interfejsu, metoda, blad) values (@p0, @p1, @p2)", supplier, method, exceptionMessage);
    }
}

/*
 * Records supplier traffic in dostawca_komunikat. LogRequest inserts the request and returns the
 * new row id. That id must later be passed to LogResponse, which writes the reply onto the same
 * row.
 */
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace OnlineSuppliers.Infrastructure.Loggers
{
    public class SupplierMessageLogger
    {
        IConnectionHandler _polaczenie = new SimpleConnectionHandler();
        public int LogRequest(int method, int supplierInterfaceId, string request, string guid, int pbrId) => (int)_polaczenie.ZwrocWartosc(
            "insert into dostawca_komunikat (metoda, nr_interfejsu, zadanie, guid, pbr_id) values (@p0, @p1, @p2, @p3, @p4) returning id", method, supplierInterfaceId, request, guid, pbrId);
        public void LogResponse(int requestId, string requestResponse) => _polaczenie.WykonajPolecenie("update dostawca_komunikat set odpowiedz = @p1 where id = @p0", requestId, requestResponse);
    }
}

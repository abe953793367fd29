using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB.WSAPI.Services
{
    /// <summary>
    /// Potwierdzenia pobrań dokumentów przez klientów WSAPI (pobranie_dokumentu).
    /// </summary>
    public class DownloadLogService
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        /// <summary>Kończy pobrania dokumentu docId przez kontrahenta (każdego rodzaju), z adresem ip potwierdzenia.</summary>
        public void SetDownloadStatusDone(int docId, string ip, int kontrId)
        {
            _polaczenie.WykonajPolecenie("update pobranie_dokumentu set zakonczone = 'T', ip = @p1 where dok_id = @p0 and kontr_id = @p2", docId, ip, kontrId);
        }
    }
}

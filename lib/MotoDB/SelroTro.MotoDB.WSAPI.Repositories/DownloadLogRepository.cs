using System;
using System.Data;
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.MotoDB.WSAPI.Models;

namespace SelroTro.MotoDB.WSAPI.Repositories
{
    /// <summary>
    /// Log pobrań dokumentów jednego rodzaju (docType) przez klientów WSAPI (tabela pobranie_dokumentu).
    /// </summary>
    public class DownloadLogRepository
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();
        private readonly string _docType;

        public DownloadLogRepository(string docType)
        {
            _docType = docType;
        }

        /// <summary>
        /// Ostatnie pobranie dokumentu; null, gdy go nie pobierano.
        /// </summary>
        public DownloadStatusLog GetDownloadStatusInfo(int docId)
        {
            DataTable t = _polaczenie.ZwrocTabele("select * from pobranie_dokumentu where dok_id = @p0 and rodzaj = @p1 order by data desc, pobranie_id desc limit 1", docId, _docType);
            if (t.Rows.Count == 0)
                return null;
            DataRow w = t.Rows[0];
            return new DownloadStatusLog
            {
                DocId = docId, DocType = _docType, ContractorId = w["kontr_id"] as int? ?? 0, Ip = w["ip"] as string, DownloadDate = (DateTime)w["data"],
                Done = (string)w["zakonczone"] == "T"
            };
        }

        /// <summary>
        /// Usuwa pobrania dokumentu z logu, żeby klient pobrał go ponownie.
        /// </summary>
        public void RemoveDownloadInfo(int docId)
        {
            _polaczenie.WykonajPolecenie("delete from pobranie_dokumentu where dok_id = @p0 and rodzaj = @p1", docId, _docType);
        }
    }
}

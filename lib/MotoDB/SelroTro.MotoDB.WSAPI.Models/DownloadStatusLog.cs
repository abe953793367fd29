using System;

namespace SelroTro.MotoDB.WSAPI.Models
{
    /// <summary>
    /// Pobranie dokumentu przez klienta WSAPI: kto (kontrahent, adres IP), kiedy i czy klient potwierdził pobranie (Done).
    /// </summary>
    public class DownloadStatusLog
    {
        public int DocId { get; set; }
        public string DocType { get; set; }
        public int ContractorId { get; set; }
        public string Ip { get; set; }
        public DateTime DownloadDate { get; set; }
        public bool Done { get; set; }
    }
}

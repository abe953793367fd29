using System.Collections.Generic;
using System.Web;
using SelroTro.MotoDB;
using SelroTro.MotoDB.Cls;
using SelroTro.MotoDB.Online;

namespace SelroTro.ProfiBiznesWS
{
    /// <summary>
    /// Thin wrapper over SVLog that adds the caller's address, resolved through the injected
    /// provider, to each request log entry.
    /// </summary>
    public class WebServiceLogger : IWebServiceLogger
    {
        private readonly IInternetProtocolProvider _protocolProvider;
        private readonly SVLog _log;

        public WebServiceLogger(IInternetProtocolProvider protocolProvider)
        {
            this._protocolProvider = protocolProvider;
            // One SVLog per logger instance; every call goes through it.
            this._log = new SVLog();
        }

        public void ZapiszPytanieWsLog(List<CLZamowienie> lista_zam, int kontr_id, string metoda, string nr_przekierowanego, string guid, string zrodlo, string userHost)
        {
            // An explicit userHost is used as given; otherwise the address comes from the current
            // request.
            string userHostAddress = "";
            if (string.IsNullOrEmpty(userHost))
                userHostAddress = _protocolProvider.GetAddress(HttpContext.Current.Request.UserHostAddress);
            else userHostAddress = userHost;
            // Order lists are logged with empty request and response text.
            _log.ZapiszPytanieWsLog(lista_zam, "", "", metoda, kontr_id, userHostAddress, nr_przekierowanego, guid, "", zrodlo);
        }

        public void ZapiszPytanieWsLog(List<CLZamowienie> lista_zam, int kontr_id, string metoda, string nr_przekierowanego, string guid, string zrodlo)
        {
            // Always reads the current request, so it cannot be used off the request thread.
            string userHostAddress = _protocolProvider.GetAddress(HttpContext.Current.Request.UserHostAddress);
            _log.ZapiszPytanieWsLog(lista_zam, "", "", metoda, kontr_id, userHostAddress, nr_przekierowanego, guid, "", zrodlo);
        }

        // -----------------------------------------------|
        //               LOG zapytan WS					 |
        // -----------------------------------------------|

        /// <summary>
        /// ZapiszPytanieWsLog
        /// </summary>
        /// <param name="pytanie">
        /// The pytanie.
        /// </param>
        /// <param name="odpowiedz">
        /// The odpowiedz.
        /// </param>
        /// <param name="kontr_id">
        /// The kontr_id.
        /// </param>
        /// <param name="metoda">
        /// The metoda.
        /// </param>
        /// <param name="nr_przekierowanego">
        /// The nr_przekierowanego.
        /// </param>
        /// <param name="guid">
        /// The guid.
        /// </param>
        public void ZapiszPytanieWsLog(string pytanie, string odpowiedz, int kontr_id, string metoda, string nr_przekierowanego, string guid)
        {
            string userHostAddress = _protocolProvider.GetAddress(HttpContext.Current.Request.UserHostAddress);
            // Text request and response are logged without an order list and without a source
            // argument.
            _log.ZapiszPytanieWsLog(null, pytanie, odpowiedz, metoda, kontr_id, userHostAddress, nr_przekierowanego, guid, "");
        }

        /// <summary>
        /// ZapiszOdpowiedzWsLog
        /// </summary>
        /// <param name="lista_zam">
        /// The lista_zam.
        /// </param>
        public void ZapiszOdpowiedzWsLog(List<CLZamowienie> lista_zam)
        {
            _log.ZapiszOdpowiedzWsLog(lista_zam);
        }

        public void ZapiszPytOdpWsLog(List<string> pytanie, List<string> odpowiedz, int kontr_id, string metoda, string nr_przekierowanego, string guid)
        {
            string userHostAddress = _protocolProvider.GetAddress(HttpContext.Current.Request.UserHostAddress);
            // Lists of request and response lines are handed to SVLog, tagged with the resolved
            // caller address.
            _log.ZapiszPytOdpWsLog(pytanie, odpowiedz, metoda, kontr_id, userHostAddress, nr_przekierowanego, guid, "");
        }

        /// <summary>
        /// Zapisz blad w Logu
        /// </summary>
        /// <param name="funkcja">
        /// nazwa funckji w ktorej wystapil blad
        /// </param>
        /// <param name="opis">
        /// nazwa miejsca/wyjasnienie tego co w tedy sie dzialo
        /// </param>
        /// <param name="ex">
        /// The .Net exception
        /// </param>
        public void ZapiszWLoguBlad(string funkcja, string opis, System.Exception ex)
        {
            _log.ZapiszBlad(funkcja, opis, ex);
        }
    }
}

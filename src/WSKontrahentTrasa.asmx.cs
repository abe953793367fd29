/*
 * Declares the WSKontrahentTrasa web service on the shared WSBazowy base; it exposes no web
 * methods and only holds a protected helper that writes an exception to the log.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using SelroTro.MotoDB;
using SelroTro.MotoCls;

namespace SelroTro.ProfiBiznesWS
{
    /// <summary>
    /// Summary description for WSKontrahentTrasa
    /// </summary>
    [WebService(Namespace = "http://partswholesale.example/")]
    public class WSKontrahentTrasa : WSBazowy
    {
        #region Autoryzacja

        /// <summary>
        /// Zapisuje wyjątek w logu.
        /// </summary>
        /// <param name="funkcja">Nazwa funkcji z kodem bezpośrędniego generowania wyjątku</param>
        /// <param name="opis">Opis wyjątku z tego miejsca</param>
        /// <param name="ex">Przechwycony i przekazany obiektu wyjątku.</param>
        protected void ZapiszWLoguBlad(string funkcja, string opis, Exception ex)
        {
            // A new SVLog is created per call, and the function name, description and exception
            // are forwarded to ZapiszBlad unchanged.
            SVLog s = new SVLog();
            s.ZapiszBlad(funkcja, opis, ex);
        }

        #endregion Autoryzacja
    }
}

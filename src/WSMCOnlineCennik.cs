/*
 * Offers two authorized web operations, one returning a currency number and symbol, the other a
 * price list or offer as strings. Each checks SprawdzAutoryzacje first, then hands the call to a
 * new SVMCOnlineCennik and passes its out values straight back.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Net.Sockets;
using System.Web.Services;
using System.Security.Cryptography;

using SelroTro.MotoDB;
namespace SelroTro.ProfiBiznesWS
{
    [WebService(Namespace = "http://pbws.example/")]
    public class WSMCOnlineCennik : WSBazowy
    {
        [WebMethod]
        public int ZwrocNrWaluty(int nrWaluryKontrMp, out string symbol)
        {
            // An out parameter must be set on every path, so symbol is cleared before the early
            // return of 0 for an unauthorized caller.
            symbol = null;
            if (!SprawdzAutoryzacje())
                return 0;
            return new SVMCOnlineCennik().ZwrocNrWaluty(nrWaluryKontrMp, out symbol);
        }

        [WebMethod]
        public string[] ZwrocCennikOferte(int nrWalutyKontr, string walutaKontr, bool czyCennik, out string[] listaBledow)
        {
            // An unauthorized caller gets null both as the result and in listaBledow.
            listaBledow = null;
            if (!SprawdzAutoryzacje())
                return null;
            return new SVMCOnlineCennik().ZwrocCennikOferte(nrWalutyKontr, walutaKontr, czyCennik, out listaBledow);
        }

        protected void ZapiszWLoguBlad(string funkcja, string opis, Exception ex)
        {
            SVLog logowanie = new SVLog();
            logowanie.ZapiszBlad(funkcja, opis, ex);
        }
    }
}

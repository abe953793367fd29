/*
 * Web service methods that first run SprawdzAutoryzacje, return null if it fails, and otherwise
 * pass their arguments unchanged to a new SVKomis instance and return its result; a protected
 * helper sends errors to SVLog.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.Services;
using SelroTro.MotoDB;
using SelroTro.MotoCls;
using System.Web.Configuration;
using System.Web.UI.WebControls;

namespace SelroTro.ProfiBiznesWS {
    [WebService(Namespace = "http://vendor.example/")]
    public class WSKomis : WSBazowy {
     
        #region ZaladujRaportKomisowy
        [WebMethod]
        public DataTable ZaladujRaportKomisowy(int filtr, int filia_id) {
            // A failed check yields null rather than an exception, so clients must treat null as
            // refusal.
            if (!SprawdzAutoryzacje()) return null;

            SVKomis svKomis = new SVKomis();

            return svKomis.ZaladujRaportKomisowy(filtr, filia_id);
        }
        #endregion
        #region ZwrocWartoscKomisu
        [WebMethod]
        public string ZwrocWartoscKomisu(string fiks, string motonet, string pin, string adres) {
            if (!SprawdzAutoryzacje()) return null;

            SVKomis svKomis = new SVKomis();

            return svKomis.ZwrocWartoscKomisu(fiks, motonet, pin, adres);
        }
        #endregion

        #region ZapiszWLoguBlad
        /// <summary>
        /// Each call creates its own SVLog, so no logger state is shared between calls.
        /// </summary>
        protected void ZapiszWLoguBlad(String funkcja, String opis, Exception ex) {
            SVLog svLog = new SVLog();
            svLog.ZapiszBlad(funkcja, opis, ex);
        }
        #endregion
    }
}

/*
 * Exposes print-log and print-queue operations as ASMX web methods. Each method first calls
 * SprawdzAutoryzacje, inherited from WSBazowy, and stops at once when it returns false. Otherwise
 * it creates a new SVKontrolaWydruku for that one call and passes its arguments through unchanged.
 * No state is shared between calls.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Data;
using SelroTro.MotoDB;

namespace SelroTro.ProfiBiznesWS
{
    [WebService(Namespace = "http://parts-distributor.example/")]
    public class WSKontrolaWydruku : WSBazowy
    {
        #region WebMethods
        [WebMethod]
        public DataTable ZwrocLogiWydruku(DateTime dataOd, DateTime dataDo)
        {
            // A rejected call returns null rather than throwing, so a client gets the same null
            // result whether access was refused or the service produced none.
            if (!SprawdzAutoryzacje()) return null;

            return (new SVKontrolaWydruku()).ZwrocLogiWydruku(dataOd, dataDo);
        }

        /// <summary>
        /// Zwraca log błędów wydruku pod kątem podanego dnia i filii
        /// </summary>
        /// <param name="dataOd">Błędy od podanego dnia</param>
        /// <param name="dataDo">Błędy do podanego dnia</param>
        /// <param name="coPobrac">BledneDrukowanie: Pobiera logi nie wydrukowane, BledyPrinterow: pobiera logi błędów widoczne w drukarce. Wszystko: pobiera wszystko co kolwiek nie wydrukowane</param>
        /// <param name="filiaId">Identyfikator filii</param>
        /// <returns>DataTable z logami błędów wydruków</returns>
        [WebMethod]
        public DataTable ZwrocBledyWydruku(DateTime dataOd, DateTime dataDo, string coPobrac, int filiaId)
        {
            if (!SprawdzAutoryzacje()) return null;

            return (new SVKontrolaWydruku()).ZwrocBledyWydruku(dataOd, dataDo, coPobrac, filiaId);
        }

        [WebMethod]
        public void PrzeniesDoDruku(string sql, int uzyt_id)
        {
            // The void methods end silently when authorization fails, so the caller gets no sign
            // that nothing was done.
            if (!SprawdzAutoryzacje()) return;

            (new SVKontrolaWydruku()).PrzeniesDoDruku(sql, uzyt_id);
        }

        [WebMethod]
        public void PonownieDrukuj(int druk_id, int uzyt_id, string status, bool czyLogowac, string drukarka)
        {
            if (!SprawdzAutoryzacje()) return;

            (new SVKontrolaWydruku()).PonownieDrukuj(druk_id, uzyt_id, status, czyLogowac, drukarka);
        }

        [WebMethod]
        public void UsunZKolejki(int druk_id, int uzyt_id)
        {
            if (!SprawdzAutoryzacje()) return;

            (new SVKontrolaWydruku()).UsunZKolejki(druk_id, uzyt_id);
        }

        [WebMethod]
        public bool ZwrocMinMaxID(DateTime dataOd, DateTime dataDo, out Int32 Min_ID, out Int32 Max_ID)
        {
            // Out parameters must be assigned before the early return, so a rejected call hands
            // back -1 for both IDs along with false.
            Max_ID = -1;
            Min_ID = -1;
            if (!SprawdzAutoryzacje()) return false;
            // On an authorized call the service call overwrites both out values and supplies the
            // return value.
            return (new SVKontrolaWydruku()).ZwrocMinMaxID(dataOd, dataDo, out Min_ID, out Max_ID);
        }

        /// <summary>
        /// Takes an ID range, such as the one ZwrocMinMaxID returns, together with the date range
        /// and branch, and guards it with the same authorization check.
        /// </summary>
        [WebMethod]
        public DataTable PobierzDaneFragment(Int32 Min_ID, Int32 Max_ID, string PrawoDoDok, DateTime dataOd, DateTime dataDo, int filiaId)
        {
            if (!SprawdzAutoryzacje()) return null;
            return (new SVKontrolaWydruku()).PobierzDaneFragment(Min_ID, Max_ID, PrawoDoDok, dataOd, dataDo, filiaId);
        }
        #endregion

        #region MethodsProtected
        /// <summary>
        /// Creates a new SVLog for each call and passes the function name, description and
        /// exception straight to ZapiszBlad.
        /// </summary>
        protected void ZapiszWLoguBlad(string funkcja, string opis, Exception ex)
        {
            SVLog log = new SVLog();

            log.ZapiszBlad(funkcja, opis, ex);
        }
        #endregion
    }
}

/*
 * Serves change-history lookups through web methods. Each is guarded by SprawdzAutoryzacje, so a
 * failed check yields null instead of data. Each passes its arguments unchanged to a new
 * SVHistoria or HistoriaLokalizacji, and nothing is shared between calls.
 */
using SelroTro.MotoDB;
using SelroTro.Ogolne;
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Services;

namespace SelroTro.ProfiBiznesWS
{
    [WebService(Namespace = "http://selrotro.pl/")]
    public class WSHistoria : WSBazowy
    {
        #region Historia

        /// <summary>
        /// The nr_tabeli and klucz pair goes straight to SVHistoria; ZaladujHistoriaSzczegoly takes
        /// the same pair plus h_tabela.
        /// </summary>
        [WebMethod()]
        public DataTable ZaladujHistorie(int nr_tabeli, int klucz)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return new SVHistoria().ZaladujHistorie(nr_tabeli, klucz);
        }

        [WebMethod()]
        public List<string> ZaladujSlownikHistoriaTabele()
        {
            if (!SprawdzAutoryzacje())
                return null;

            return new SVHistoria().ZaladujSlownikHistoriaTabele();
        }

        [WebMethod()]
        public DataTable ZaladujHistoriaSzczegoly(int nr_tabeli, int klucz, string h_tabela)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return new SVHistoria().ZaladujHistoriaSzczegoly(nr_tabeli, klucz, h_tabela);
        }

        [WebMethod()]
        public List<HistoryofArticleLocalization> ListOfArticleHistory(int artId)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return new HistoriaLokalizacji().ListOfArticleHistory(artId);
        }

        /// <summary>
        /// Narrows the count changes by magazynId as well as artId.
        /// </summary>
        [WebMethod()]
        public List<HistoryChangesInArticleCount> ListOfArticleCountHistory(int artId, int magazynId)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return new HistoriaLokalizacji().GetListOfArticleCountChanges(artId, magazynId);
        }

        #endregion
        /// <summary>
        /// Logs through a fresh SVLog on each call, like the same method in WSGenerowanieOferty.
        /// </summary>
        protected void ZapiszWLoguBlad(string funkcja, string opis, Exception ex)
        {
            SVLog log = new SVLog();
            log.ZapiszBlad(funkcja, opis, ex);
        }
    }
}

/*
 * Serves contractor and warehouse documents from the enova export as raw JSON over ASMX. Each web
 * method creates a fresh EnovaService, asks it for one document by number (or a contractor by
 * fiks), and writes the returned string straight into the current HTTP response. That is why every
 * method is void instead of returning a SOAP value. A null or empty result becomes a plain-text
 * 404. Wz and WzK numbers have their leading prefix translated before the lookup, while the other
 * document types are passed through unchanged.
 */
using System;
using System.Web;
using System.Web.Services;
using PBR.Enova.Export;

namespace SelroTro.ProfiBiznesWS
{
    /// <summary>
    /// Opis podsumowujący dla elementu WSEnova
    /// </summary>
    [WebService(Namespace = "http://services.example/")]
    public class WSEnova : WSBazowy
    {
        /// <summary>
        /// Writes the contractor found for fiks directly to the response body; no value is returned
        /// through SOAP.
        /// </summary>
        [WebMethod(Description = "Funkcja zwraca kontrahenta na podstawie otrzymanego numeru fiks")]
        public void ReturnContractor(string fiks)
        {
            EnovaService enovaService = new EnovaService();
            string document = enovaService.GetEnovaContractor(fiks);

            // Null and empty are both treated as not found; any other text is sent as the
            // document.
            if (string.IsNullOrEmpty(document))
            {
                // Clear discards anything already buffered, so the 404 body holds only the message
                // text.
                HttpContext.Current.Response.Clear();
                HttpContext.Current.Response.StatusCode = 404;
                HttpContext.Current.Response.StatusDescription = "Not Found";
                HttpContext.Current.Response.Write("Contractor not found");
                // End finishes the response, and the return leaves the method so the JSON branch
                // below never runs on this path.
                HttpContext.Current.Response.End();
                return;
            }

            // The content type is set only on this branch, so the 404 path keeps the response's
            // default type.
            HttpContext.Current.Response.ContentType = "application/json";
            HttpContext.Current.Response.Write(document);
            // Ending the response here keeps anything else from being written after the JSON.
            HttpContext.Current.Response.End();
        }

        /// <summary>
        /// Translates the sales-side Wz prefixes into the numbering used by EnovaWarehouseDocument
        /// before looking the document up.
        /// </summary>
        [WebMethod(Description = "Funkcja zwraca dokument Wz na podstawie otrzymanego numeru dokumentu")]
        public void ReturnWz(string docNumber)
        {
            EnovaService enovaService = new EnovaService();

            // Only the first space-separated token is compared, exactly and case-sensitively; for
            // example, "WzF 12/A" becomes "FA 12/A" and "WzP 7" becomes "PG 7". docNumber must not
            // be null, because Split is called on it directly.
            string[] splitString = docNumber.Split(' ');
            if (splitString[0] == "WzF")
            {
                // Replace changes every occurrence of "WzF" in the number, not only the leading
                // one.
                docNumber = docNumber.Replace("WzF", "FA");
            }

            // splitString still holds the original tokens, so at most one of the two mappings can
            // apply.
            if (splitString[0] == "WzP")
            {
                docNumber = docNumber.Replace("WzP", "PG");
            }

            // The second argument is false here, as for Zd, Rw, PlusR and MM; only ReturnMinR
            // passes true.
            string document = enovaService.EnovaWarehouseDocument(docNumber, false);

            if (string.IsNullOrEmpty(document))
            {
                HttpContext.Current.Response.Clear();
                HttpContext.Current.Response.StatusCode = 404;
                HttpContext.Current.Response.StatusDescription = "Not Found";
                HttpContext.Current.Response.Write("Document not found");
                HttpContext.Current.Response.End();
                return;
            }

            HttpContext.Current.Response.ContentType = "application/json";
            HttpContext.Current.Response.Write(document);
            HttpContext.Current.Response.End();
        }

        /// <summary>
        /// The correction counterpart of ReturnWz: it maps WzKF to FK and WzKP to CS, then queries
        /// EnovaWarehouseCorrectionDocument instead.
        /// </summary>
        [WebMethod(Description = "Funkcja zwraca dokument WzK na podstawie otrzymanego numeru dokumentu")]
        public void ReturnWzK(string docNumber)
        {
            EnovaService enovaService = new EnovaService();

            string[] splitString = docNumber.Split(' ');
            // Example: "WzKF 3/B" becomes "FK 3/B". Any other first token, including "WzF" or
            // "WzK", is sent on unchanged.
            if (splitString[0] == "WzKF")
            {
                docNumber = docNumber.Replace("WzKF", "FK");
            }

            if (splitString[0] == "WzKP")
            {
                docNumber = docNumber.Replace("WzKP", "CS");
            }

            string document = enovaService.EnovaWarehouseCorrectionDocument(docNumber);

            if (string.IsNullOrEmpty(document))
            {
                HttpContext.Current.Response.Clear();
                HttpContext.Current.Response.StatusCode = 404;
                HttpContext.Current.Response.StatusDescription = "Not Found";
                HttpContext.Current.Response.Write("Document not found");
                HttpContext.Current.Response.End();
                return;
            }

            HttpContext.Current.Response.ContentType = "application/json";
            HttpContext.Current.Response.Write(document);
            HttpContext.Current.Response.End();
        }


        /// <summary>
        /// Pz numbers get no prefix translation and go to EnovaPZ, a separate lookup from the other
        /// warehouse documents.
        /// </summary>
        [WebMethod(Description = "Funkcja zwraca dokument Pz na podstawie otrzymanego numeru dokumentu")]
        public void ReturnPz(string docNumber)
        {
            EnovaService enovaService = new EnovaService();

            string document = enovaService.EnovaPZ(docNumber);

            if (string.IsNullOrEmpty(document))
            {
                HttpContext.Current.Response.Clear();
                HttpContext.Current.Response.StatusCode = 404;
                HttpContext.Current.Response.StatusDescription = "Not Found";
                HttpContext.Current.Response.Write("Document not found");
                HttpContext.Current.Response.End();
                return;
            }

            HttpContext.Current.Response.ContentType = "application/json";
            HttpContext.Current.Response.Write(document);
            HttpContext.Current.Response.End();
        }

        /// <summary>
        /// Zd, Rw, PlusR and MM share this body: the number goes to EnovaWarehouseDocument exactly
        /// as received, without any prefix mapping.
        /// </summary>
        [WebMethod(Description = "Funkcja zwraca dokument Zd na podstawie otrzymanego numeru dokumentu")]
        public void ReturnZd(string docNumber)
        {
            EnovaService enovaService = new EnovaService();

            string document = enovaService.EnovaWarehouseDocument(docNumber, false);

            if (string.IsNullOrEmpty(document))
            {
                HttpContext.Current.Response.Clear();
                HttpContext.Current.Response.StatusCode = 404;
                HttpContext.Current.Response.StatusDescription = "Not Found";
                HttpContext.Current.Response.Write("Document not found");
                HttpContext.Current.Response.End();
                return;
            }

            HttpContext.Current.Response.ContentType = "application/json";
            HttpContext.Current.Response.Write(document);
            HttpContext.Current.Response.End();
        }

        [WebMethod(Description = "Funkcja zwraca dokument Rw na podstawie otrzymanego numeru dokumentu")]
        public void ReturnRw(string docNumber)
        {
            EnovaService enovaService = new EnovaService();

            string document = enovaService.EnovaWarehouseDocument(docNumber, false);

            if (string.IsNullOrEmpty(document))
            {
                HttpContext.Current.Response.Clear();
                HttpContext.Current.Response.StatusCode = 404;
                HttpContext.Current.Response.StatusDescription = "Not Found";
                HttpContext.Current.Response.Write("Document not found");
                HttpContext.Current.Response.End();
                return;
            }

            HttpContext.Current.Response.ContentType = "application/json";
            HttpContext.Current.Response.Write(document);
            HttpContext.Current.Response.End();
        }

        [WebMethod(Description = "Funkcja zwraca dokument PlusR na podstawie otrzymanego numeru dokumentu")]
        public void ReturnPlusR(string docNumber)
        {
            EnovaService enovaService = new EnovaService();

            string document = enovaService.EnovaWarehouseDocument(docNumber, false);

            if (string.IsNullOrEmpty(document))
            {
                HttpContext.Current.Response.Clear();
                HttpContext.Current.Response.StatusCode = 404;
                HttpContext.Current.Response.StatusDescription = "Not Found";
                HttpContext.Current.Response.Write("Document not found");
                HttpContext.Current.Response.End();
                return;
            }

            HttpContext.Current.Response.ContentType = "application/json";
            HttpContext.Current.Response.Write(document);
            HttpContext.Current.Response.End();
        }

        /// <summary>
        /// Identical to the other warehouse lookups except that EnovaWarehouseDocument receives
        /// true as its second argument.
        /// </summary>
        [WebMethod(Description = "Funkcja zwraca dokument MinR na podstawie otrzymanego numeru dokumentu")]
        public void ReturnMinR(string docNumber)
        {
            EnovaService enovaService = new EnovaService();

            string document = enovaService.EnovaWarehouseDocument(docNumber, true);

            if (string.IsNullOrEmpty(document))
            {
                HttpContext.Current.Response.Clear();
                HttpContext.Current.Response.StatusCode = 404;
                HttpContext.Current.Response.StatusDescription = "Not Found";
                HttpContext.Current.Response.Write("Document not found");
                HttpContext.Current.Response.End();
                return;
            }

            HttpContext.Current.Response.ContentType = "application/json";
            HttpContext.Current.Response.Write(document);
            HttpContext.Current.Response.End();
        }

        [WebMethod(Description = "Funkcja zwraca dokument MM na podstawie otrzymanego numeru dokumentu")]
        public void ReturnMM(string docNumber)
        {
            EnovaService enovaService = new EnovaService();

            string document = enovaService.EnovaWarehouseDocument(docNumber, false);

            if (string.IsNullOrEmpty(document))
            {
                HttpContext.Current.Response.Clear();
                HttpContext.Current.Response.StatusCode = 404;
                HttpContext.Current.Response.StatusDescription = "Not Found";
                HttpContext.Current.Response.Write("Document not found");
                HttpContext.Current.Response.End();
                return;
            }

            HttpContext.Current.Response.ContentType = "application/json";
            HttpContext.Current.Response.Write(document);
            HttpContext.Current.Response.End();
        }
    }
}

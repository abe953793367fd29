/*
 * Result of a print request: an overall status plus a list of int values for articles that were
 * not printed.
 */
using System.Collections.Generic;
using System.Web;

namespace SelroTro.ProfiBiznesWS.Responses
{
    public class ExternalPrintingResponse
    {
        public PrintingResponse ResponseStatus { get; set; }
        public List<int> NotPrintedArticles { get; set; }

    }

    public enum PrintingResponse
    {
        /// <summary>
        /// Error is the first member, so an unset PrintingResponse reads as Error.
        /// </summary>
        Error,
        PrintedAll,
        PartlyPrinted,
        NotPrintedAny
    }

}

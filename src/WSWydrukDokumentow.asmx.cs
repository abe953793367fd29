/*
 * Declares a web service class with a namespace and an empty constructor; it adds no web methods
 * of its own to WSBazowy.
 */
using SelroTro.MotoDB;
using System.Web.Services;

namespace SelroTro.ProfiBiznesWS
{
    /// <summary>
    /// Summary description for WSWydrukDokumentow
    /// </summary>
    [WebService(Namespace = "http://services.example/")]
    public class WSWydrukDokumentow : WSBazowy
    {

        public WSWydrukDokumentow()
        {
        }
    }
}

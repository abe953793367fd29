/*
 * Declares a web service class with only an empty constructor and no web methods of its own.
 */
using System.Web.Services;

namespace SelroTro.ProfiBiznesWS
{
    /// <summary>
    /// Summary description for WSZwroty
    /// </summary>
    [WebService(Namespace = "http://services.example/")]
    public class WSZwroty : WSBazowy
    {
        public WSZwroty()
        {
        }
    }
}

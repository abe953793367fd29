/*
 * Declares a web service class that inherits everything from WSBazowy and adds no methods.
 */
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using System.Data.SqlClient;
using System.Transactions;
using SelroTro.MotoDB;


namespace SelroTro.ProfiBiznesWS
{
    [WebService(Namespace = "http://selrotro.pl/")]
    public class WSPotwierdzanie : SelroTro.ProfiBiznesWS.WSBazowy
    {
    }
}

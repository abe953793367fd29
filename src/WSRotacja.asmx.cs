/*
 * Exposes stock-rotation data as a SOAP web method that checks the inherited SprawdzAutoryzacje,
 * returns null if it fails, and otherwise passes every filter unchanged to SVRotacja.
 */
using System.Web;
using System.Web.Services;
using SelroTro.MotoCls;
using SelroTro.MotoDB;

namespace SelroTro.ProfiBiznesWS
{
    /// <summary>
    /// Serwis udostępniający metody do rotacji.
    /// </summary>
    [System.Web.Services.WebService(Namespace = "http://inventory-services.example/")]
    public class WSRotacja : WSBazowy
    {
        [WebMethod]
        public CLRotacja[] PobierzRotacje(string prefiks, int okres, int nrMag, int dostawa, int zapas, string rotacjiOgranicz, int idProductManag, int idDostawca, string filtr, int wyprzedaz, bool filtrEmptyRotation)
        {
            if (!SprawdzAutoryzacje())
                return null;
            // The eleven arguments are positional and keep SVRotacja's order, so the signatures
            // must change together.
            return new SVRotacja().PobierzRotacje(prefiks, okres, nrMag, dostawa, zapas, rotacjiOgranicz, idProductManag, idDostawca, filtr, wyprzedaz, filtrEmptyRotation);
        }
    }
}

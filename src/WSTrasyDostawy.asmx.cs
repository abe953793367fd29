/*
 * Each web method first calls the inherited SprawdzAutoryzacje and, when it returns false, exits
 * at once with a fixed value for its return type: null for tables, arrays and lists, false for
 * bool, -1 for int, or a bare return for void. When the check passes, the method builds a new
 * data-access object for that one call and hands its arguments straight through, returning the
 * result unchanged. The older table- and array-based calls use SVTrasyDostawy, and the typed calls
 * use DeliveryRoutesRepo, RouteRepository, DeliveryRepository or RouteDeliveryTemplateRepository.
 * The class keeps no fields, so calls share no state here and need no set order.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.Services;
using System.Data;

using ProfiBiznesRynkowy.Dostawy.DTO;
using SelroTro.MotoDB;
using SelroTro.MotoDB.DeliveryRoutes;
using PBR.Dostawy.Repository.Repositories;
using PBR.Dostawy.Repository.Dbos;

namespace SelroTro.ProfiBiznesWS
{
    /// <summary>
    /// The namespace in this attribute becomes the XML namespace of the SOAP messages and the WSDL,
    /// so changing it breaks clients built against the current contract.
    /// </summary>
    [WebService(Namespace = "http://selrotro.example/")]
    public class WSTrasyDostawy : WSBazowy
    {

        /// <summary>
        /// The DataTable travels to the client with its schema, so column changes in the data layer
        /// reach callers directly.
        /// </summary>
        [WebMethod]
        public DataTable ZwrocSlownikDostaw()
        {
            if (!SprawdzAutoryzacje())
                return null;
            SelroTro.MotoDB.SVTrasyDostawy mdb = new SelroTro.MotoDB.SVTrasyDostawy();
            return mdb.ZwrocSlownikDostaw();
        }

        /// <summary>
        /// Zwraca słownik tras dostaw
        /// </summary>
        /// <returns>tr_id, tr_name, tr_sign</returns>
        [WebMethod]
        public DataTable ZwrocSlownikTras()
        {
            if (!SprawdzAutoryzacje())
                return null;
            SelroTro.MotoDB.SVTrasyDostawy mdb = new SelroTro.MotoDB.SVTrasyDostawy();
            return mdb.ZwrocSlownikTras();
        }

        /// <summary>
        /// Zwraca informacje o dostawach kontrahenta 
        /// </summary>
        /// <param name="kontr_id">Id kontrahenta</param>
        /// <returns>dost_id, tr_id, tr_name, dost_name, kontrdost_paymentdays, kontrdost_specadd, kontrdost_default</returns>
        [WebMethod]
        public DataTable ZwrocDostawyKontrahenta(int kontr_id)
        {
            // kontr_id is forwarded without any range check, so zero or negative ids reach the
            // query as they are.
            if (!SprawdzAutoryzacje())
                return null;
            SelroTro.MotoDB.SVTrasyDostawy mdb = new SelroTro.MotoDB.SVTrasyDostawy();
            return mdb.ZwrocDostawyKontrahenta(kontr_id);
        }

        /// <summary>
        /// Zwraca dostawy kontrahe5ntów dla trasy
        /// </summary>
        /// <param name="trId">Identyfikator trasy</param>
        /// <returns>trasdost_id, tr_name, dost_id, dost_name, trasdost_name, kontrdost_paymentdays, trasdost_specadd</returns>
        [WebMethod]
        public DataTable ZwrocDostawyKontrahentowDlaTrasy(int trId)
        {
            if (!SprawdzAutoryzacje())
                return null;
            SelroTro.MotoDB.SVTrasyDostawy mdb = new SelroTro.MotoDB.SVTrasyDostawy();
            return mdb.ZwrocDostawyKontrahentowDlaTrasy(trId);
        }


        /// <summary>
        /// lista and uzytId go on as received; a null or empty array is not rejected here, and
        /// false means either a failed check or a false result from AktualizujTrasaKodKontrahenci.
        /// </summary>
        [WebMethod]
        public bool AktualizujTrasaKodKontrahenci(string[] lista, int uzytId)
        {
            if (!SprawdzAutoryzacje())
                return false;
            SelroTro.MotoDB.SVTrasyDostawy mdb = new SelroTro.MotoDB.SVTrasyDostawy();
            return mdb.AktualizujTrasaKodKontrahenci(lista, uzytId);
        }


        /// <summary>
        /// This and AktualizujDostaweKontrahenta take the same four arguments and differ only in
        /// which SVTrasyDostawy method they call, so the client picks insert or update by choosing
        /// the web method.
        /// </summary>
        [WebMethod]           
        public bool ZapiszDostaweKontrahenta(int kontr_id, int tr_id, int dost_id, string komentarz)
        {
            if (!SprawdzAutoryzacje())
                return false;
            SelroTro.MotoDB.SVTrasyDostawy mdb = new SelroTro.MotoDB.SVTrasyDostawy();
            return mdb.ZapiszDostaweKontrahenta(kontr_id, tr_id, dost_id, komentarz);
        }


        [WebMethod]
        public bool AktualizujDostaweKontrahenta(int kontr_id, int tr_id, int dost_id, string komentarz)
        {
            if (!SprawdzAutoryzacje())
                return false;
            SelroTro.MotoDB.SVTrasyDostawy mdb = new SelroTro.MotoDB.SVTrasyDostawy();
            return mdb.AktualizujDostaweKontrahenta(kontr_id, tr_id, dost_id, komentarz);
        }


        /// <summary>
        /// The delete is keyed by kontr_id and dost_id together; tr_id takes no part in it.
        /// </summary>
        [WebMethod]
        public bool UsunDostaweKontrahenta(int kontr_id, int dost_id)
        {
            if (!SprawdzAutoryzacje())
                return false;
            SelroTro.MotoDB.SVTrasyDostawy mdb = new SelroTro.MotoDB.SVTrasyDostawy();
            return mdb.UsunDostaweKontrahenta(kontr_id, dost_id);
        }


        [WebMethod]
        public DataTable ZwrocTabeleTrasa()
        {
            if (!SprawdzAutoryzacje())
                return null;
            SelroTro.MotoDB.SVTrasyDostawy mdb = new SelroTro.MotoDB.SVTrasyDostawy();
            return mdb.ZwrocTabeleTrasa();
        }

        /// <summary>
        /// priorytet arrives as a string and is passed on without parsing; no format check happens
        /// in this method.
        /// </summary>
        [WebMethod]
        public bool ZapiszTrasa(string symbol, string nazwa, string opis, string priorytet, string przewoznik)
        {
            if (!SprawdzAutoryzacje())
                return false;
            SelroTro.MotoDB.SVTrasyDostawy mdb = new SelroTro.MotoDB.SVTrasyDostawy();
            return mdb.ZapiszTrasa(symbol, nazwa, opis, priorytet, przewoznik);
        }

        [WebMethod]
        public bool EdytujTrasa(int idTrasa, string symbol, string nazwa, string opis, string priorytet, string przewoznik)
        {
            if (!SprawdzAutoryzacje())
                return false;
            SelroTro.MotoDB.SVTrasyDostawy mdb = new SelroTro.MotoDB.SVTrasyDostawy();
            return mdb.EdytujTrasa(idTrasa, symbol, nazwa, opis, priorytet, przewoznik);
        }


        [WebMethod]
        public DataTable ZwrocTabelaDostawa()
        {
            if (!SprawdzAutoryzacje())
                return null;
            SelroTro.MotoDB.SVTrasyDostawy mdb = new SelroTro.MotoDB.SVTrasyDostawy();
            return mdb.ZwrocTabelaDostawa();
        }


        /// <summary>
        /// Unlike the other writes this returns int, with -1 used when the check fails; every other
        /// value comes from ZapiszDostawa in SVTrasyDostawy.
        /// </summary>
        [WebMethod]
        public int ZapiszDostawa(string nazwa, string godzina, int dzien, string opis, char rodzaj, string symbol)
        {
            if (!SprawdzAutoryzacje())
                return -1;
            SelroTro.MotoDB.SVTrasyDostawy mdb = new SelroTro.MotoDB.SVTrasyDostawy();
            return mdb.ZapiszDostawa(nazwa, godzina, dzien, opis, rodzaj, symbol);
        }


        /// <summary>
        /// godzina stays a string and dzien an int; neither is range-checked before EdytujDostawa.
        /// </summary>
        [WebMethod]
        public bool EdytujDostawa(int idDostawa, string nazwa, string godzina, int dzien, string opis, char rodzaj, string symbol)
        {
            if (!SprawdzAutoryzacje())
                return false;
            SelroTro.MotoDB.SVTrasyDostawy mdb = new SelroTro.MotoDB.SVTrasyDostawy();
            return mdb.EdytujDostawa(idDostawa, nazwa, godzina, dzien, opis, rodzaj, symbol);
        }


        /// <summary>
        /// -1 is the failed-check value; if UsunDostawe can also return -1, a caller cannot tell
        /// the two cases apart from the value alone.
        /// </summary>
        [WebMethod]
        public int UsunDostawe(int dost_id)
        {
            if (!SprawdzAutoryzacje())
                return -1;
            SelroTro.MotoDB.SVTrasyDostawy mdb = new SelroTro.MotoDB.SVTrasyDostawy();
            return mdb.UsunDostawe(dost_id);
        }


        [WebMethod]
        public int UsunTrase(int tr_id)
        {
            if (!SprawdzAutoryzacje())
                return -1;
            SelroTro.MotoDB.SVTrasyDostawy mdb = new SelroTro.MotoDB.SVTrasyDostawy();
            return mdb.UsunTrase(tr_id);
        }


        /// <summary>
        /// Zwraca listę kodów kontrahentów dla trasy, zawierającą tylko kontrahentów z niepustym kodem
        /// </summary>
        /// <param name="tr_id">id trasy</param>
        /// <returns>Lista kodów kontrahentów</returns>
        [WebMethod]
        public string[] ZaladujKontrahentowDlaTrasy(int tr_id)
        {
            if (!SprawdzAutoryzacje())
                return null;
            SelroTro.MotoDB.SVTrasyDostawy mdb = new SelroTro.MotoDB.SVTrasyDostawy();
            return mdb.ZaladujKontrahentowDlaTrasy(tr_id);
        }


        /// <summary>
        /// The same null on a failed check and the same string array from SVTrasyDostawy as
        /// ZaladujKontrahentowDlaTrasy, here keyed by dost_id.
        /// </summary>
        [WebMethod]
        public string[] ZaladujKontrahentowDlaDostawy(int dost_id)
        {
            if (!SprawdzAutoryzacje())
                return null;
            SelroTro.MotoDB.SVTrasyDostawy mdb = new SelroTro.MotoDB.SVTrasyDostawy();
            return mdb.ZaladujKontrahentowDlaDostawy(dost_id);
        }

        /// <summary>
        /// SOAP clients see the List&lt;DeliveryDTO&gt; as an array in the WSDL.
        /// </summary>
        [WebMethod]
        public List<DeliveryDTO> ZwrocTrasyKontrahenta(int kontrahentId)
        {
            if (!SprawdzAutoryzacje())
                return null;
            SelroTro.MotoDB.SVTrasyDostawy mdb = new SelroTro.MotoDB.SVTrasyDostawy();
            return mdb.ZwrocTrasyKontrahenta(kontrahentId);
        }


        /// <summary>
        /// The methods from here on create a repository per call instead of SVTrasyDostawy; this
        /// one uses the parameterless GetDeliveryRoutes.
        /// </summary>
        [WebMethod]
        public List<ContractorDeliveryRoute> GetDeliveryRoutes()
        {
            if (!SprawdzAutoryzacje())
                return null;
            var handler = new DeliveryRoutesRepo();
            return handler.GetDeliveryRoutes();
        }


        /// <summary>
        /// ASMX web methods need distinct names unless MessageName is set, so the contractorId
        /// overload of GetDeliveryRoutes is exposed under its own name.
        /// </summary>
        [WebMethod]
        public List<ContractorDeliveryRoute> GetContractorDeliveryRoutes(int contractorId)
        {
            if (!SprawdzAutoryzacje())
                return null;
            var handler = new DeliveryRoutesRepo();
            return handler.GetDeliveryRoutes(contractorId);
        }


        [WebMethod]
        public RouteDBO[] GetAllRoutes()
        {
            if (!SprawdzAutoryzacje())
                return null;

            var handler = new RouteRepository();
            return handler.GetAllRoutes();
        }


        [WebMethod]
        public DeliveryDBO[] GetAllDeliveries()
        {
            if (!SprawdzAutoryzacje())
                return null;

            var handler = new DeliveryRepository();
            return handler.GetAllDeliveries();
        }


        /// <summary>
        /// The Add and Delete methods below use the same RouteDeliveryTemplateRepository as this
        /// read.
        /// </summary>
        [WebMethod]
        public RouteWithDeliveriesTemplateDBO[] GetAllRouteWithDeliveriesTemplates()
        {
            if (!SprawdzAutoryzacje())
                return null;

            var handler = new RouteDeliveryTemplateRepository();
            return handler.GetAllRouteWithDeliveriesTemplates();
        }


        /// <summary>
        /// The result is void, so a client gets an empty reply whether the check failed or the add
        /// ran; reading GetAllRouteWithDeliveriesTemplates again shows what was stored.
        /// </summary>
        [WebMethod]
        public void AddRouteWithDeliveriesTemplate(RouteWithDeliveriesTemplateDBO[] templates)
        {
            if (!SprawdzAutoryzacje())
                return;

            var handler = new RouteDeliveryTemplateRepository();
            handler.AddRouteWithDeliveriesTemplate(templates);
        }


        /// <summary>
        /// A null or empty templateIds array is handed to the repository unchecked.
        /// </summary>
        [WebMethod]
        public void DeleteRouteWithDeliveriesTemplate(int[] templateIds)
        {
            if (!SprawdzAutoryzacje())
                return;

            var handler = new RouteDeliveryTemplateRepository();
            handler.DeleteRouteWithDeliveriesTemplate(templateIds);
        }


        /// <summary>
        /// routeId comes before templateId; both are int, so swapped arguments at a call site still
        /// compile.
        /// </summary>
        [WebMethod]
        public void DeleteRouteFromTemplate(int routeId, int templateId)
        {
            if (!SprawdzAutoryzacje())
                return;

            var handler = new RouteDeliveryTemplateRepository();
            handler.DeleteRouteFromTemplate(routeId, templateId);
        }


        /// <summary>
        /// Three int keys go in the order deliveryId, routeId, templateId, and the compiler cannot
        /// catch a mix-up among them.
        /// </summary>
        [WebMethod]
        public void DeleteDeliveryFromTemplate(int deliveryId, int routeId, int templateId)
        {
            if (!SprawdzAutoryzacje())
                return;

            var handler = new RouteDeliveryTemplateRepository();
            handler.DeleteDeliveryFromTemplate(deliveryId, routeId, templateId);
        }
    }
}

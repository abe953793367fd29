/*
 * SOAP client for a remote WSMotoKlient service built on SoapHttpClientProtocol. Each method
 * invokes the operation by name, passing its arguments in order, and casts the first returned
 * value to the declared type. The constructor sets the endpoint URL and a 15000 ms timeout per
 * call.
 */
using System.Web.Services;
using System.Web.Services.Protocols;

namespace SelroTro.UslugiZewnetrzne
{
    /// <summary>Klient SOAP usługi WSMotoKlient innej instalacji (magazyn partnera, filia nadrzędna).</summary>
    [WebServiceBinding(Name = "WSMotoKlientSoap", Namespace = N)]
    public class KlientWSMotoKlient : SoapHttpClientProtocol
    {
        /// <summary>
        /// A single namespace serves the binding, every SOAPAction and both message namespaces, so
        /// it must match the remote service.
        /// </summary>
        const string N = "http://selrotro.example/";

        public KlientWSMotoKlient(string adres) { Url = adres; Timeout = 15000; }

        [SoapDocumentMethod(N + "CzyDziala", RequestNamespace = N, ResponseNamespace = N)]
        public bool CzyDziala() => (bool)Invoke("CzyDziala", new object[0])[0];

        [SoapDocumentMethod(N + "ZwrocStanCenyPH", RequestNamespace = N, ResponseNamespace = N)]
        public string[] ZwrocStanCenyPH(string fiks, string nr_kontrahenta_motonet, string[] lista_nr_motonet) =>
            (string[])Invoke("ZwrocStanCenyPH", new object[] { fiks, nr_kontrahenta_motonet, lista_nr_motonet })[0];

        [SoapDocumentMethod(N + "ZamowTowaryPB", RequestNamespace = N, ResponseNamespace = N)]
        public string[] ZamowTowaryPB(string fiks, string nr_kontrahenta_motonet, string[] lista_nr_motonet_ilosc) =>
            (string[])Invoke("ZamowTowaryPB", new object[] { fiks, nr_kontrahenta_motonet, lista_nr_motonet_ilosc })[0];
    }
}

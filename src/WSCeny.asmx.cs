/*
 * Exposes currency rates, VAT rate tables and retail price changes as web methods. Each method
 * first runs the inherited SprawdzAutoryzacje, and only then creates a new SVCeny and passes its
 * arguments through unchanged. On failed authorization, methods returning arrays or tables give
 * null and those returning bool give false; no exception is raised.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Web.SessionState;
using System.Web.UI;
using System.Data;
using SelroTro.MotoDB;

namespace SelroTro.ProfiBiznesWS
{
    /// <summary>
    /// Opis podsumowujący dla WSCeny
    /// </summary>
    [WebService(Namespace = "http://uslugi.example/")]
    public class WSCeny : WSBazowy
    {
        [WebMethod]
        public string[] ZwrocKursyExportoweDlaWaluty(DateTime data)
        {
            // A null here means the request was not authorized and SVCeny is never called.
            if (!SprawdzAutoryzacje()) return null;
            SVCeny ceny = new SVCeny();
            return ceny.ZwrocKursyExportoweDlaWaluty(data);
        }
        [WebMethod]
        public string[] ZwrocKursyDetaliczneDlaWaluty(DateTime data)
        {
            if (!SprawdzAutoryzacje()) return null;
            SVCeny ceny = new SVCeny();
            return ceny.ZwrocKursyDetaliczneDlaWaluty(data);
        }
        [WebMethod]
        public string[] ZwrocKursySpecjalneDlaWaluty(DateTime data)
        {
            if (!SprawdzAutoryzacje()) return null;
            SVCeny ceny = new SVCeny();
            return ceny.ZwrocKursySpecjalneDlaWaluty(data);
        }
        [WebMethod]
        public string[] ZwrocKursyNBPDlaWaluty(DateTime data)
        {
            if (!SprawdzAutoryzacje()) return null;
            SVCeny ceny = new SVCeny();
            return ceny.ZwrocKursyNBPDlaWaluty(data);
        }
        [WebMethod]
        public DataTable ZaladujTabeleStawkiVAT()
        {
            if (!SprawdzAutoryzacje()) return null;
            SVCeny ceny = new SVCeny();
            return ceny.ZaladujTabeleStawkiVAT();
        }
        [WebMethod]
        public bool EdytujStawkeVat(int nr_stawki, string domyslna, string aktywna, string oznaczenie, string fisk_char, string fisk_int)
        {
            // The same false comes back when authorization fails and when SVCeny reports that the
            // edit did not succeed, so the result alone does not tell the two apart.
            if (!SprawdzAutoryzacje()) return false;
            SVCeny ceny = new SVCeny();
            return ceny.EdytujStawkeVat(nr_stawki, domyslna, aktywna, oznaczenie, fisk_char, fisk_int);
        }
        [WebMethod]
        public bool ZapiszStawkeVat(string domyslna, string aktywna, string oznaczenie, int procent, string fisk_char, string fisk_int)
        {
            if (!SprawdzAutoryzacje()) return false;
            SVCeny ceny = new SVCeny();
            return ceny.ZapiszStawkeVat(domyslna, aktywna, oznaczenie, procent, fisk_char, fisk_int);
        }
        [WebMethod]
        public bool ModyfikacjaCenDetalicznych(int nr_grupy, string prefiks,int ktora_cena_zak,decimal procent,int uzyt_id,int nr_magazynu, int parametr,bool bezREG)
        {
            if (!SprawdzAutoryzacje()) return false;
            SVCeny ceny = new SVCeny();
            // Arguments reach SVCeny in the order they arrive; how procent, parametr and bezREG
            // change the prices is decided there.
            return ceny.ModyfikacjaCenDetalicznych(nr_grupy,prefiks,ktora_cena_zak,procent,uzyt_id,nr_magazynu,parametr,bezREG);
        }
        [WebMethod]
        public int[] ZaladujGrupyBezKontroliMarzy(int kontr_id)
        {
            if (!SprawdzAutoryzacje()) return null;
            SVCeny ceny = new SVCeny();
            return ceny.ZaladujGrupyBezKontroliMarzy(kontr_id);
        }
    }
}

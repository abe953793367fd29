/*
 * Exposes cash-register operations as ASMX web methods: cash reports, cash documents and their
 * items, internal cash registers and transfer protocols. Each method is a thin pass-through to a
 * service object. It first calls the inherited SprawdzAutoryzacje. When that returns false, it
 * stops at once with a fixed fallback (null for tables and arrays, false for bools, nothing for
 * void methods) and never reaches the service. Otherwise it creates a fresh SVKasa, or SVDokument
 * for one lookup, and returns that object's result unchanged, so this class keeps no state between
 * requests.
 */
using SelroTro.MotoDB;
using SelroTro.MotoDB.Uzytkownik;
using SelroTro.MotoDB.Kasa.Models;
using System;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;

namespace SelroTro.ProfiBiznesWS
{
    /// <summary>
    /// WSKasa gets SprawdzAutoryzacje from WSBazowy. The attribute sets the XML namespace of the
    /// SOAP contract, so changing it changes the contract that generated clients are bound to.
    /// </summary>
    [WebService(Namespace = "http://ws.example/")]
    public class WSKasa : WSBazowy
    {

        /// <summary>
        /// Funkcja zwraca tblice raportow 
        /// </summary>
        /// <param name="stan">ZAMKNIETY_OTWARTY (O-otwarty, Z-zamkniety, null - jako wszystkie)</param>
        /// <param name="nr_kasy">ID kasy (RAP_ID), dla null brak filtrowania (wszystkie kasy)</param>
        [WebMethod]
        public DataTable ZwrocRaportyKasowe(Char stan, int nr_kasy)
        {
            // A failed check returns null rather than an empty DataTable, so clients must test for
            // null before reading rows.
            if (!SprawdzAutoryzacje())
                return null;

            // A new SVKasa is built for every request and dropped afterwards, so nothing done in
            // one web method call is visible through this class in another.
            SVKasa kasa = new SVKasa();

            // stan is a char and nr_kasy an int, so neither can arrive as null over SOAP. Both are
            // forwarded unchanged, and any "all" convention for them is decided inside SVKasa.
            return kasa.ZwrocRaportyKasowe(stan, nr_kasy);
        }

        [WebMethod]
        public DataTable ZwrocDokumentyKasowe(int rap_id, int kasawew_id, int rapwew_id, int[] wystawil_ids, int[] kasa_ids)
        {
            // Same guard as above: the rejected caller gets null and no filter is evaluated.
            if (!SprawdzAutoryzacje())
                return null;

            SVKasa kasa = new SVKasa();

            // wystawil_ids and kasa_ids are passed through as received, so a client may send null
            // or empty arrays; how those filter the result is up to SVKasa.
            return kasa.ZwrocDokumentyKasowe(rap_id, kasawew_id, rapwew_id, wystawil_ids, kasa_ids);

        }

        /// <summary>
        /// Returns a typed UserDBO array, which ASMX serializes itself. A failed authorization
        /// yields null, not an empty array.
        /// </summary>
        [WebMethod]
        public UserDBO[] GetUsersForGivenCashDocument(int reportId, int internalCashRegisterId, int internalReportId)
        {
            if (!SprawdzAutoryzacje())
                return null;

            SVKasa service = new SVKasa();

            return service.GetUsersForGivenCashDocument(reportId, internalCashRegisterId, internalReportId);
        }

        /// <summary>
        /// Takes the same three identifiers as GetUsersForGivenCashDocument but returns the cash
        /// registers involved instead of the users.
        /// </summary>
        [WebMethod]
        public CashRegisterDBO[] GetCashRegistersForGivenCashDocument(int reportId, int internalCashRegisterId, int internalReportId)
        {
            if (!SprawdzAutoryzacje())
                return null;

            SVKasa service = new SVKasa();

            return service.GetCashRegistersForGivenCashDocument(reportId, internalCashRegisterId, internalReportId);
        }

        /// <summary>
        /// Zamkniecie aktualnie otwartego raportu obslugi klienta
        /// </summary>
        [WebMethod]
        public bool ZamknijRaportKasowy (int Rap_id, int uzyt_id)
        {
            // Returning false here looks identical to a close that SVKasa rejected, so a client
            // cannot tell missing authorization from a failed operation.
            if (!SprawdzAutoryzacje())
                return false;

            SVKasa kasa = new SVKasa();

            return kasa.ZamknijRaportKasowy(Rap_id, uzyt_id);
        }

        [WebMethod]        
        public bool DrukujRaportKasowy(int rap_id, int uzyt_id, int filia_id, string stacja)
        {
            // The station name and branch id are forwarded as given. Authorization failure again
            // surfaces only as false.
            if (!SprawdzAutoryzacje()) 
                return false;

            SVKasa kasa = new SVKasa();

            return kasa.DrukujRaportKasowy(rap_id, uzyt_id, filia_id, stacja);
        }

        /// <summary>
        /// The otworz_nowy flag is forwarded untouched, so choosing between reusing the open report
        /// and opening a new one is left to SVKasa.
        /// </summary>
        [WebMethod]
        public DataTable ZwrocOtwartyLubNowyRaport(int nr_kasy, int filia_id, int uzyt_id, bool otworz_nowy)
        {
            if (!SprawdzAutoryzacje())
                return null;

            SVKasa kasa = new SVKasa();

            return kasa.ZwrocOtwartyLubNowyRaport(nr_kasy, filia_id, uzyt_id, otworz_nowy);
        }

        /// <summary>
        /// Metoda zapisuje nowy nowy dokument do aktualnie otwartego raportu obslugi klienta
        /// </summary>
        [WebMethod]
        public bool ZapiszDokumentKasowy (int rap_id, DateTime dataWystawienia, int kontr_id, int uzyt_id, char rodzaj, int filia_id, bool przygotowanie, int dokid_old, int rapwew_id, char status, string uwagi, out int dok_id, out string dok_nr)
        {
            // Both out values are set before the authorization check because C# requires every out
            // parameter to be assigned on all paths. A rejected call therefore still serializes
            // dok_id = -1 and an empty dok_nr.
            dok_id = -1;
            dok_nr = "";

            // On rejection the caller receives false together with the sentinel values set just
            // above.
            if (!SprawdzAutoryzacje())
                return false;

            SVKasa kasa = new SVKasa();
            
            // dok_id and dok_nr go to the service by ref, so SVKasa starts from -1 and "" and may
            // overwrite them. Whatever it leaves in them is what the client gets back.
            return kasa.ZapiszDokumentKasowy (rap_id, dataWystawienia, kontr_id, uzyt_id, rodzaj, filia_id, przygotowanie, dokid_old, rapwew_id,status, uwagi, ref dok_id, ref dok_nr);
        }

        /// <summary>
        ///Metoda zapisze pozycje dokumentu. Jesli pozycji nie ma, do wytworzy dokument KS_ROZBUDOWA
        /// </summary>
        /// <param name="dokspid">skarospis.id</param>
        [WebMethod]
        public bool ZapiszPozycjeDokumenuKasowego (int dok_id, int dokspid, string Opis, decimal Wartosc, int uzyt_id, out int poz_id, out int poz_nr)
        {
            // Same pattern with -1 for both position id and position number. Here they are only
            // sentinels for the rejected path, because the service call below takes them as out
            // and must assign them itself.
            poz_id = -1;
            poz_nr = -1;

            if (!SprawdzAutoryzacje())
                return false;

            SVKasa kasa = new SVKasa();

            // Unlike ZapiszDokumentKasowy, this call uses out rather than ref, so the -1 defaults
            // never reach SVKasa.
            return kasa.ZapiszPozycjeDokumenuKasowego (dok_id, dokspid, Opis, Wartosc, uzyt_id, out poz_id, out poz_nr);
        }

        /// <summary>
        /// Metoda zaktualizuje kontrahenta dla wszyskich poyzcji dokumentu
        /// </summary>
        [WebMethod]
        public void AktualizujKontrahentaKasa (int Dok_id, int Kontr_id, int uzyt_id)
        {
            // A void web method has nothing to return, so an unauthorized call ends silently and
            // the client sees the same empty response as a successful update.
            if (!SprawdzAutoryzacje())
                return;

            SVKasa kasa = new SVKasa();

            // The public name AktualizujKontrahentaKasa maps to the service method
            // AktualizujKontrahenta.
            kasa.AktualizujKontrahenta (Dok_id, Kontr_id, uzyt_id);
        }

        /// <summary>
        /// Metoda zwraca pozycje z dokumentu kasowego o id=dok_id
        /// </summary>
        [WebMethod]
        public DataTable ZwrocPozycjeDokumentuKasowego (int dok_id)
        {
            if (!SprawdzAutoryzacje())
                return null;

            SVKasa kasa = new SVKasa();

            // The public name maps to the shorter service method ZwrocPozycjeDokumentu. The result
            // passes through as is, or null if the guard fails.
            return kasa.ZwrocPozycjeDokumentu (dok_id);        
        }

        /// <summary>
        /// Metoda edytuje wybrana pozycje dokumentu
        /// </summary>
        [WebMethod]
        public bool EdytujPozycjeDokumentuKasowego (int did, int pid, string opis, decimal wartosc, int uzyt_id, int doksp_id)
        {
            if (!SprawdzAutoryzacje())
                return false;

            SVKasa kasa = new SVKasa();

            // Argument order is document id first, then position id. The delete method below takes
            // them in the opposite order.
            return kasa.EdytujPozycjeDokumentuKasowego (did, pid, opis, wartosc, uzyt_id, doksp_id);
        }

        /// <summary>
        /// Metoda usuwa/przywraca pozycje dokumentu kasowego
        /// </summary>
        [WebMethod]
        public bool UsunPozycjeDokumentuKasowego (int pid, int did, int uzyt_id, bool usun)
        {
            if (!SprawdzAutoryzacje())
                return false;

            SVKasa kasa = new SVKasa();

            // Here the position id comes before the document id, the reverse of
            // EdytujPozycjeDokumentuKasowego. Swapping them at a call site compiles without error
            // because both are int.
            return kasa.UsunPozycjeDokumentuKasowego (pid, did, uzyt_id, usun);        
        }

        /// <summary>
        /// Metoda usuwa wszystkie pozycje danego dokumentu i sam dokument - gdy dok jest pusty
        /// </summary>
        [WebMethod]
        public void UsunDokumentIWszystkiePozycje (int dokId)
        {
            // The silent return means a client gets no indication that the document and its items
            // were left in place.
            if (!SprawdzAutoryzacje())
                return;

            SVKasa kasa = new SVKasa();

            kasa.UsunDokumentIWszystkiePozycje (dokId);
        }

        /// <summary>
        /// Metoda usuwa dokument o zadanym id
        /// </summary>
        [WebMethod]
        public bool UsunDokumentKasowy (int dok_id, int uzyt_id, string uwagi)
        {
            if (!SprawdzAutoryzacje())
                return false;

            SVKasa kasa = new SVKasa();

            return kasa.UsunDokumentKasowy (dok_id, uzyt_id, uwagi);
        }

        /// <summary>
        /// Metoda wydrukuj dokument kasowy o zadanym id
        /// </summary>
        [WebMethod]
        public bool WydrukujDokumentKasowy (int dok_id, char rodzaj, int uzyt_id, string stacja, int filia_id, bool pdf)
        {
            // A rejected print request returns false before any printing or PDF work starts.
            if (!SprawdzAutoryzacje())
                return false;

            SVKasa kasa = new SVKasa();

            // rodzaj, stacja, filia_id and the pdf flag are forwarded unchanged; SVKasa chooses
            // the output form.
            return kasa.WydrukujDokumentKasowy (dok_id,rodzaj,uzyt_id, stacja, filia_id, pdf);
        }

        /// <summary>
        /// Funkcja zwraca listę raportów kasowych. Dajesz id kasy oraz daty od-do
        /// </summary>
        [WebMethod]
        public DataTable ZwrocRaportyKasoweEksport(int rap_id, int kasa_id, DateTime dataOd, DateTime dataDo)
        {
            if (!SprawdzAutoryzacje())
                return null;

            SVKasa kasa = new SVKasa();

            // The dates are forwarded exactly as deserialized, with no normalization or range
            // check here.
            return kasa.ZwrocRaportyKasoweEksport(rap_id, kasa_id, dataOd, dataDo);
        }

        /// <summary>
        /// Metoda zwraca tabele raportow kasowych wlasnosci uzytkownika
        /// </summary>
        [WebMethod]
        public DataTable ZwrocOtwartyRaportKasowyUzytkownika(int uzyt_id)
        {
            if (!SprawdzAutoryzacje())
                return null;

            SVKasa kasa = new SVKasa();

            return kasa.ZwrocOtwartyRaportKasowyUzytkownika (uzyt_id);
        }

        /// <summary>
        /// Metoda zwraca raporty wewnetrzne kasowe dla kasy kasa_id i raportu rapGL_id
        /// </summary>
        /// <param name="tylko_otwarte">True - tylko otwarte raporty</param>
        [WebMethod]
        public DataTable ZwrocRaportKasowyWew (int kasa_id, int raporgGl_id, bool tylko_otwarte)
        {
            // Only tylko_otwarte narrows the result; its handling, like that of the two ids,
            // belongs to SVKasa.
            if (!SprawdzAutoryzacje())
                return null;

            SVKasa kasa = new SVKasa ();

            return kasa.ZwrocRaportKasowyWew (kasa_id, raporgGl_id, tylko_otwarte);
        }

        /// <summary>
        /// Metoda otworz nowy raport wewnetrzny dla kasy kasawew_id i raportu rapGL_id
        /// </summary>
        [WebMethod]
        public DataTable OtworzNowyRaportKasowy (int rapWew_id, int uzyt_id, int kasawew_id, int rapGl_id)
        {
            // Returns the table SVKasa produces for the newly opened internal report, or null when
            // authorization fails.
            if (!SprawdzAutoryzacje())
                return null;

            SVKasa kasa = new SVKasa();

            return kasa.OtworzNowyRaportKasowy(rapWew_id, uzyt_id, kasawew_id, rapGl_id);
        }

        [WebMethod]
        public DataTable ZwrocKaseDlaPC(String pc_id)
        {
            if (!SprawdzAutoryzacje())
                return null;

            SVKasa kasa = new SVKasa();

            // pc_id is a free-form string passed straight through to look up the cash register
            // assigned to that workstation.
            return kasa.ZwrocKaseDlaPC(pc_id);
        }

        /// <summary>
        /// Metoda zwraca otwarty raport kasowy dla kasy o id=kasa_id, lub jesli nie istnieje lub jest zamkniety tworzy nowy i zwraca
        /// </summary>
        [WebMethod]
        public DataTable ZwrocOtwartyRaportKasowyWew (int kasa_id)
        {
            if (!SprawdzAutoryzacje())
                return null;

            SVKasa kasa = new SVKasa();

            // Per the summary, the service may create a report as a side effect, so repeated calls
            // are not necessarily read-only.
            return kasa.ZwrocOtwartyRaportKasowyWew (kasa_id);
        }

        [WebMethod]
        public DataTable ZwrocDostepneKasyWew ()
        {
            if (!SprawdzAutoryzacje())
                return null;

            SVKasa kasa = new SVKasa ();

            // Takes no filter, so every internal cash register SVKasa considers available is
            // returned.
            return kasa.ZwrocDostepneKasyWew();
        }

        [WebMethod]
        public DataTable ZwrocDostepneKasyWewFilii(int filia_id)
        {
            if (!SprawdzAutoryzacje())
                return null;
            SVKasa kasa = new SVKasa();

            // Branch-scoped variant of ZwrocDostepneKasyWew; filia_id is passed through unchecked.
            return kasa.ZwrocDostepneKasyWewFilii(filia_id);
        }

        /// <summary>
        /// Metoda zwraca ostatni dowolny dokument kasowy
        /// </summary>
        [WebMethod]
        public DataTable ZwrocOstatniDokumentKasowy (int rap_id, int kontr_id, int uzyt_id, char rodzaj_dok, int rap_wew_id, char status)
        {
            if (!SprawdzAutoryzacje())
                return null;

            SVKasa kasa = new SVKasa();

            // Both char filters, rodzaj_dok and status, are forwarded unchanged together with the
            // ids.
            return kasa.ZwrocOstatniDokumentKasowy (rap_id, kontr_id, uzyt_id, rodzaj_dok, rap_wew_id, status);
        }

        /// <summary>
        /// Metoda zapisuje protokol wymiany srodkow raportowych tylko w przypadku zmiany kontrahenta
        /// </summary>
        [WebMethod]
        public void ZapiszProtokolRaportowy (int rap_zrodlo_id, int rap_docelowo_id, int uzyt_id, decimal wartosc, int filia_id, string pc)
        {
            // Void again, so an unauthorized call leaves no protocol record and sends no error
            // back.
            if (!SprawdzAutoryzacje())
                return;

            SVKasa kasa = new SVKasa();

            kasa.ZapiszProtokolRaportowy (rap_zrodlo_id, rap_docelowo_id, uzyt_id, wartosc, filia_id, pc);
        }

        /// <summary>
        /// Metoda zwraca pozycje dokumentu WZ laczajac wewnetrznie tabele SERWIS.FZ, ZS lub WZ w poszukiwani dokumentu w kolejnosci czytania przez system, zwraca pozycje (nazwa,ilosc,cena), numer faktury ORAZ cene ogolem dokumnetu
        /// </summary>
        /// <param name="numerDok">numer dokumentu</param>
        [WebMethod]
        public DataTable ZaladujPozycjeDokumentuWzNumer(string numerDok)
        {
            if (!SprawdzAutoryzacje())
                return null;

            // This is the only method that uses SVDokument instead of SVKasa, because the lookup
            // works on warehouse documents found by their number.
            SVDokument dokument = new SVDokument();

            return dokument.ZaladujPozycjeDokumentuWzNumer(numerDok);
        }

        /// <summary>
        /// Metoda opakowana przez dekorator tworzy dokument kasowy w obrebie raportu kasowego w jednej transakcji. Zwraca tablice z komunikatem bledu w pierwszej pozycji. Druga pozycja to identyfikator utworzonego dokumentu
        /// </summary>
        [WebMethod]
        public string[] StworzDokumentPrzesunieciaKasowego(int rap_id, int uzyt_id, int filia_id, int rapwew_id_zr, int rapwew_id_doc, string opis, decimal wartosc, string pc)
        {
            // On rejection this returns null, not the documented array with an error message at
            // index 0, so clients must check for null before reading index 0 or 1.
            if (!SprawdzAutoryzacje())
                return null;

            SVKasa kasa = new SVKasa();

            // The source and target internal report ids are forwarded in the order given, so
            // swapping them reverses the direction of the transfer.
            return kasa.StworzDokumentPrzesunieciaKasowego(rap_id, uzyt_id, filia_id, rapwew_id_zr, rapwew_id_doc, opis, wartosc,pc);
        }

        /// <summary>
        /// dodaje kase wewnetrzna ROWNIEZ NA K+ WOKOL SPECJALNEJ KASY WEWNETRZNEJ SERVICE_DESK (else ktora ma specjalny id ze nigdy nie wyswietli nam sie na ekranie)
        /// </summary>
        [WebMethod]
        public bool DodajKaseWewnetrzna(string nazwa, string pc_id, int filia_id, int kasa_gl_id)
        {
            if (!SprawdzAutoryzacje())
                return false;

            SVKasa kasa = new SVKasa();

            // The name, workstation id, branch and main cash register id are forwarded as
            // received; the result is false on authorization failure.
            return kasa.DodajKaseWewnetrzna(nazwa, pc_id, filia_id, kasa_gl_id);
        }

        /// <summary>
        /// Metoda usuwa kase wewnetrzna ROWNIEZ Z K+ WOKOL KASY WEWNETRZNEJ "SERVICE_DESK"
        /// </summary>        
        [WebMethod]
        public bool UsunKaseWewnetrzna(int kasa_id)
        {
            if (!SprawdzAutoryzacje())
                return false;

            SVKasa kasa = new SVKasa();

            // Removal is by id only; the guard returns false without contacting SVKasa.
            return kasa.UsunKaseWewnetrzna(kasa_id);
        }

        /// <summary>
        /// Metoda edytuje kase wewnetrzna ROWNIEZ Z K+ WOKOL KASY WEWNETRZNEJ "SERVICE_DESK"
        /// </summary> 
        [WebMethod]
        public bool EdytujKaseWewnetrzna(int kasa_id, string nazwa, string PC_ID)
        {
            if (!SprawdzAutoryzacje())
                return false;

            SVKasa kasa = new SVKasa();

            // The public PC_ID parameter is passed as the third argument, after the new name.
            return kasa.EdytujKaseWewnetrzna (kasa_id, nazwa, PC_ID);        
        }

        [WebMethod]
        public bool AktualizujUwagiDokKasowy (int dok_id, string uwagi, int uzyt_id)
        {
            if (!SprawdzAutoryzacje())
                return false;

            SVKasa kasa = new SVKasa();

            // The remarks text is forwarded unchanged along with the user id, presumably recorded
            // as the author of the change.
            return kasa.AktualizujUwagiDokKasowy(dok_id, uwagi, uzyt_id);
        }

        [WebMethod]
        public DataTable RaportSkasowaneSplaty(DateTime data_od, DateTime data_do, int filia_id)
        {
            if (!SprawdzAutoryzacje())
                return null;

            SVKasa kasa = new SVKasa();

            // The date range and branch are forwarded untouched; null means the authorization
            // check failed.
            return kasa.RaportSkasowaneSplaty (data_od, data_do, filia_id);
        }

        // Zapisz blad do loga

        protected void ZapiszWLoguBlad(String funkcja, String opis, Exception ex)
        {
            // A protected helper that forwards the function name, a description and the exception
            // to a new SVLog on every call, so derived services can log errors without holding a
            // logger instance.
            SVLog log = new SVLog();

            log.ZapiszBlad(funkcja, opis, ex);
        }


    }
}

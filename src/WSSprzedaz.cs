/*
 * Publishes sales, reservation, stock-document, correction, pro forma and note operations as SOAP
 * web methods. Each method first runs the inherited SprawdzAutoryzacje check, and only if it
 * passes does it create a new SVSprzedaz (SVKoszyk in one case) and forward its arguments
 * unchanged. The class has no fields, so nothing is shared between calls and every request builds
 * its own service object. A refused call never reaches a service and returns a fixed value
 * instead: null for arrays, strings and tables, false for flags, -1 for integers, a space for the
 * char result, and nothing for void methods. Two methods differ: PobierzIndentWydrZb reads an XML
 * file itself, and WystawDokumentSpWydrukDoPdf wraps its result and any exception in a Result
 * object.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Data;
using SelroTro.MotoDB;
using SelroTro.Ogolne.Interfaces;

namespace SelroTro.ProfiBiznesWS
{
    /// <summary>
    /// Every public method below carries WebMethod, so ASP.NET exposes it as a SOAP operation. Out
    /// and ref parameters come back to the client as extra response values, and DataTable results
    /// are serialized into the response.
    /// </summary>
    [WebService(Namespace = "http://erp-service.example/")]
    public class WSSprzedaz : WSBazowy
    {
        /// <summary>
        /// The two trailing optional parameters default to -1 and false. A C# caller that leaves
        /// them out passes those values through, so the service receives purchasePrice -1 rather
        /// than no value. Several neighbouring arguments share a type (cena, cena_pln, rabat,
        /// cena_bez_wyp are all decimal), so swapping two of them in the forwarding call would
        /// still compile.
        /// </summary>
        [WebMethod]
        public string[] RezerwacjaArtykuluNaMagazynie(int art_id, int nr_magazynu, decimal ilosc, bool sprzedaz_utracona, bool rezerwacja_oczekujaca, int kontr_id, decimal cena, decimal cena_pln, int rez_id, int nr_waluty_rez, decimal rabat, char sztywna_cena, int uzyt_id, char docelowo, string zmieniona_nazwa, int filia_id, string uwagi, int sposob_podsumowania, bool odblokowanie_czasowe, bool uzupelniaj_do_sprzedaznej, decimal cena_bez_wyp, bool lada, decimal purchasePrice = -1m, bool drukujKodGTU = false)
        {
            // A refused call returns null before any service object exists, so any caller that
            // indexes into the result array has to check for null first.
            if (!SprawdzAutoryzacje())
                return null;
            SVSprzedaz sv = new SVSprzedaz();
            // The 24 arguments are passed positionally in the service's order, including both
            // optional ones, so the service always receives an explicit value for every parameter.
            return sv.RezerwacjaArtykuluNaMagazynie(art_id,
                nr_magazynu,
                ilosc,
                sprzedaz_utracona,
                rezerwacja_oczekujaca,
                kontr_id,
                cena,
                cena_pln,
                rez_id,
                nr_waluty_rez,
                rabat,
                sztywna_cena,
                uzyt_id,
                docelowo,
                zmieniona_nazwa,
                filia_id,
                uwagi,
                sposob_podsumowania,
                odblokowanie_czasowe,
                uzupelniaj_do_sprzedaznej,
                cena_bez_wyp,
                lada,
                purchasePrice,
                drukujKodGTU);
        }

        /// <summary>
        /// lista_artykulow is forwarded as the same array reference with no check here, so a null
        /// or empty array reaches the service as sent. A refused call and a false answer from the
        /// service both come back as false.
        /// </summary>
        [WebMethod]
        public bool UsunRezerwacjeArtykuluNaMagazynie(string[] lista_artykulow, int uzyt_id, int sposob_podsumowania, int filia_id, bool aktualizuj_oczekujace)
        {
            if (!SprawdzAutoryzacje())
                return false;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.UsunRezerwacjeArtykuluNaMagazynie(lista_artykulow, uzyt_id, sposob_podsumowania, filia_id, aktualizuj_oczekujace);
        }

        /// <summary>
        /// Both quantities, ilosc_przed and ilosc_po, are passed through without being compared, so
        /// the service handles the difference between them and the case where they are equal. The
        /// argument order differs from RezerwacjaArtykuluNaMagazynie (poz_id and prefiks are added
        /// and uzyt_id moves), so a call copied between the two needs every position checked again.
        /// </summary>
        [WebMethod]
        public string[] AktualizujRezerwacjeArtykuluNaMagazynie(int art_id,
            int poz_id,
            int nr_magazynu,
            decimal ilosc_przed,
            decimal ilosc_po,
            int kontr_id,
            decimal cena,
            decimal cena_pln,
            string prefiks,
            int uzyt_id,
            int sposob_podsumowania,
            int filia_id,
            int rez_id,
            int nr_waluty_rez,
            decimal rabat,
            char sztywna_cena,
            char docelowo,
            string zmieniona_nazwa,
            string uwagi,
            bool  zaloz_oczekujacy,
            bool sprzedaz_utracona,
            bool odblokowanie_czasowe,
            bool uzupelniaj_do_sprzedaznej,
            bool lada)
        {
            if (!SprawdzAutoryzacje())
                return null;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.AktualizujRezerwacjeArtykuluNaMagazynie(
                art_id,
                poz_id,
                nr_magazynu,
                ilosc_przed,
                ilosc_po,
                kontr_id,
                cena,
                cena_pln,
                prefiks,
                uzyt_id,
                sposob_podsumowania,
                filia_id,
                rez_id,
                nr_waluty_rez,
                rabat,
                sztywna_cena,
                docelowo,
                zmieniona_nazwa,
                uwagi,
                zaloz_oczekujacy,
                sprzedaz_utracona,
                odblokowanie_czasowe,
                uzupelniaj_do_sprzedaznej,
                lada);
        }

        /// <summary>
        /// The check and the forwarding are a single conditional expression. SVSprzedaz is created
        /// only on the true branch, so a refused call allocates nothing and returns null, like the
        /// other array-returning methods.
        /// </summary>
        [WebMethod]
        public string[] UpdateStockTakingDocumentEntryStocks(
            int articleId,
            int entryId,
            int depotId,
            decimal quantityBefore,
            decimal quantityAfter,
            decimal unitPrice,
            int userId,
            int summaryType,
            int branchId,
            int bookingId,
            int currencyId,
            char isFixedPrice,
            string name)
        {
            return this.SprawdzAutoryzacje()
                ? new SVSprzedaz().UpdateStockTakingDocumentEntryStocks(articleId, entryId, depotId, quantityBefore, quantityAfter, unitPrice, userId,
                    summaryType, branchId, bookingId, currencyId, isFixedPrice, name)
                : null;
        }

        /// <summary>
        /// -1 is the refusal value. A caller that treats the result as a new document id has to
        /// reject -1 before using it. The two DateTime parameters and the three char flags are
        /// positional neighbours of the same type, so a swap would not be caught when compiling.
        /// </summary>
        [WebMethod]
        public int UtworzDokumentSpPrzygot(char rodzaj, int kontr_id ,int nr_waluty, decimal kurs, int id_tabeli_kursu, decimal skonto, int nr_sposobu_platnosci, DateTime termin_platnosci, char elektroniczny ,string uwagi, char drukowanie_uwag, string dok_dostawcy, DateTime data_transakcji, int uzyt_id, int nr_faktora, int sposob_podsumowania, int filia_id, string numer_przewozowy)
        {
            if (!SprawdzAutoryzacje())
                return -1;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.UtworzDokumentSpPrzygot(rodzaj,
                kontr_id,
                nr_waluty,
                kurs,
                id_tabeli_kursu,
                skonto,
                nr_sposobu_platnosci,
                termin_platnosci,
                elektroniczny,
                uwagi,
                drukowanie_uwag,
                dok_dostawcy,
                data_transakcji,
                uzyt_id,
                nr_faktora,
                sposob_podsumowania,
                filia_id,
                numer_przewozowy);
        }

        /// <summary>
        /// Here uzyt_id comes before sposob_podsumowania. SkasujWZ below uses the opposite order,
        /// and because both are int a mix-up compiles without warning.
        /// </summary>
        [WebMethod]
        public bool SkasujRezerwacje(int dokmag_id, int uzyt_id, int sposob_podsumowania, int filia_id, bool oczekujace)
        {
            if (!SprawdzAutoryzacje())
                return false;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.SkasujRezerwacje(dokmag_id, uzyt_id, sposob_podsumowania, filia_id, oczekujace);
        }

        [WebMethod]
        public bool SkasujWZ(int dokmag_id, int sposob_podsumowania, int uzyt_id, int filia_id, out MotoCls.LokalizacjaZwroty[] listaLokalizacjaZwrot)
        {
            // The out list is set before the check because C# requires every out parameter to be
            // assigned on each return path. A refused call therefore returns false with a null
            // list. On success the client gets whatever list the service assigned.
            listaLokalizacjaZwrot = null;
            if (!SprawdzAutoryzacje())
                return false;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.SkasujWZ(dokmag_id, sposob_podsumowania, uzyt_id, filia_id, out listaLokalizacjaZwrot);
        }

        /// <summary>
        /// Behaves like SkasujWZ, with one more string argument, powod, forwarded to the service.
        /// The out list is set to null first for the same reason.
        /// </summary>
        [WebMethod]
        public bool SkasujWZKontrolaSkanu(int dokmag_id, int sposob_podsumowania, int uzyt_id, int filia_id, string powod, out MotoCls.LokalizacjaZwroty[] listaLokalizacjaZwrot)
        {
            listaLokalizacjaZwrot = null;
            if (!SprawdzAutoryzacje())
                return false;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.SkasujWZKontrolaSkanu(dokmag_id, sposob_podsumowania, uzyt_id, filia_id, powod, out listaLokalizacjaZwrot);
        }

        /// <summary>
        /// skasowac_pozycje and mm are adjacent bool arguments matched only by position, so their
        /// order in the call must follow the service signature.
        /// </summary>
        [WebMethod]
        public bool SkasujDokumentSpPrzygotowanie(int doksp_id, bool skasowac_pozycje, bool mm, int uzyt_id, int sposob_podsumowania, int filia_id)
        {
            if (!SprawdzAutoryzacje())
                return false;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.SkasujDokumentSpPrzygotowanie(doksp_id, skasowac_pozycje, mm, uzyt_id, sposob_podsumowania, filia_id);
        }

        /// <summary>
        /// Unlike the single-article reservation, drukujKodGTU is required here, and there are no
        /// cena_pln, currency or lost-sale arguments. The sixteen arguments go across in the order
        /// shown.
        /// </summary>
        [WebMethod]
        public string[] RezerwacjaZestawuNaMagazynie(int art_id, int nr_magazynu, decimal ilosc, int kontr_id, decimal cena, int rez_id, decimal rabat, char sztywna_cena, int uzyt_id, char docelowo, string zmieniona_nazwa, string uwagi, int sposob_podsumowania, bool odblokowanie_czasowe, int filia_id, bool drukujKodGTU)
        {
            if (!SprawdzAutoryzacje())
                return null;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.RezerwacjaZestawuNaMagazynie(art_id, nr_magazynu, ilosc, kontr_id, cena,
                rez_id, rabat, sztywna_cena, uzyt_id, docelowo, zmieniona_nazwa, uwagi, sposob_podsumowania, odblokowanie_czasowe, filia_id, drukujKodGTU);
        }

        /// <summary>
        /// cena_zbytu takes the place that cena has in the single-article update. This variant has
        /// no nr_waluty_rez, zaloz_oczekujacy, sprzedaz_utracona or uzupelniaj flags.
        /// </summary>
        [WebMethod]
        public string[] AktualizujRezerwacjeZestawuNaMagazynie(int zest_id, int poz_id, int nr_magazynu, decimal ilosc_przed, decimal ilosc_po, int kontr_id, decimal cena_zbytu, string prefiks, int uzyt_id, int sposob_podsumowania, int filia_id, int rez_id, decimal rabat, char sztywna_cena, char docelowo, string zmieniona_nazwa, string uwagi, bool odblokowanie_czasowe, bool lada)
        {
            if (!SprawdzAutoryzacje())
                return null;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.AktualizujRezerwacjeZestawuNaMagazynie(zest_id, poz_id, nr_magazynu, ilosc_przed, ilosc_po, kontr_id, cena_zbytu, prefiks,
            uzyt_id, sposob_podsumowania, filia_id, rez_id, rabat, sztywna_cena, docelowo, zmieniona_nazwa, uwagi, odblokowanie_czasowe, lada);
        }

        /// <summary>
        /// The id array and zdejmij_ze_stanu go to the service unchanged. A null array is not
        /// rejected here.
        /// </summary>
        [WebMethod]
        public bool PodepnijPozycjeDokMagDoSp(int[] dokmag_id_lista, int doksp_id, string rodzaj, int sposob_podsumowania, bool zdejmij_ze_stanu, int uzyt_id)
        {
            if (!SprawdzAutoryzacje())
                return false;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.PodepnijPozycjeDokMagDoSp(dokmag_id_lista, doksp_id, rodzaj, sposob_podsumowania, zdejmij_ze_stanu, uzyt_id);
        }

        /// <summary>
        /// In this method sposob_podsumowania comes before rodzaj. PodepnijPozycjeDokMagDoSp uses
        /// rodzaj first. The two have different types, so swapping them fails to compile instead of
        /// failing silently.
        /// </summary>
        [WebMethod]
        public bool UsunPozycjeZDokSp(int[] poz_lista, int doksp_id, int sposob_podsumowania, string rodzaj, int uzyt_id)
        {
            if (!SprawdzAutoryzacje())
                return false;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.UsunPozycjeZDokSp(poz_lista, doksp_id, sposob_podsumowania, rodzaj, uzyt_id);
        }

        [WebMethod]
        public int SkasujPozycjeWZ(int[] poz_lista, int[] doksp_id_lista, int dokmag_id, int sposob_podsumowania, int uzyt_id, int filia_id, bool automat, out MotoCls.LokalizacjaZwroty[] listaLokalizacjaZwrot)
        {
            // The out list is set to null before the check. A refused call returns -1 together
            // with that null list.
            listaLokalizacjaZwrot = null;
            if (!SprawdzAutoryzacje())
                return -1;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.SkasujPozycjeWZ(poz_lista, doksp_id_lista, dokmag_id, sposob_podsumowania, uzyt_id, filia_id, automat, out listaLokalizacjaZwrot);
        }

        /// <summary>
        /// The operation is published as PodepnijPozycjeDoSp but calls
        /// SVSprzedaz.PodepnijPozycjeDoSpKlient. Anyone tracing or renaming it has to follow that
        /// mapping, not the matching name.
        /// </summary>
        [WebMethod]
        public bool PodepnijPozycjeDoSp(int[] poz_id_lista, int[] dokmag_id_lista, int doksp_id, string rodzaj, int sposob_podsumowania, bool zdejmij_ze_stanu, int uzyt_id)
        {
            if (!SprawdzAutoryzacje())
                return false;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.PodepnijPozycjeDoSpKlient(poz_id_lista, dokmag_id_lista, doksp_id, rodzaj, sposob_podsumowania, zdejmij_ze_stanu, uzyt_id);
        }

        /// <summary>
        /// The new document id comes back inside Result&lt;int&gt;, not as a bare int. Failures
        /// arrive as HasError with a message rather than as SOAP faults or sentinel numbers.
        /// </summary>
        [WebMethod]
        public Ogolne.Dto.Generics.Result<int> WystawDokumentSpWydrukDoPdf(int doksp_id_przyg, decimal kurs, int id_tabeli_kursu, int sposob_podsumowania, int uzyt_id, string stacja, string wydruk_zf, string drukPdf, DateTime data_sprzedazy, int kontrId)
        {
            // A refused call sets HasError but leaves Error unset, so a client that shows Error
            // displays no text in this case.
            if (!SprawdzAutoryzacje())
                return new Ogolne.Dto.Generics.Result<int>() { HasError = true };

            try
            {
                // The service object is created inside the try block, so an exception thrown while
                // constructing it is also turned into an error result.
                SVSprzedaz sv = new SVSprzedaz();
                int docSpId = sv.WystawDokumentSp(doksp_id_przyg, kurs, id_tabeli_kursu, sposob_podsumowania, uzyt_id, stacja, wydruk_zf, drukPdf, data_sprzedazy, kontrId);
                return new Ogolne.Dto.Generics.Result<int>
                {
                    Data = docSpId
                };
            }
            catch (Ogolne.Exceptions.BusinessLogicException e)
            {
                // A BusinessLogicException passes its message to the client unchanged. This catch
                // has to stay above the general one, because C# rejects a catch clause placed
                // after a more general catch that already covers its type.
                return new Ogolne.Dto.Generics.Result<int>
                {
                    Error = e.Message,
                    HasError = true
                };
            }
            catch (Exception e)
            {
                // Any other exception gets a fixed prefix in front of its message. For example, an
                // exception whose message is "Timeout" gives Error equal to the prefix followed by
                // "Timeout", with HasError true.
                return new Ogolne.Dto.Generics.Result<int>
                {
                    Error = $"Wystąpił błąd. Skontaktuj się z administratorem! {e.Message}",
                    HasError = true
                };
            }
        }

        /// <summary>
        /// The operation name is used exactly as spelled, and clients bind to that spelling. A
        /// refused call returns -1.
        /// </summary>
        [WebMethod]
        public int SprawszCzyDokumentJestJuzWystawiony(int doksp_id_przyg)
        {
            if (!SprawdzAutoryzacje())
                return -1;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.SprawszCzyDokumentJestJuzWystawiony(doksp_id_przyg);
        }

        /// <summary>
        /// rodzaj is a string here, while UtworzDokumentSpPrzygot takes it as a char.
        /// tytul_korekty_id and tytul_korekty are forwarded as separate id and text values.
        /// </summary>
        [WebMethod]
        public int UtworzDokumentKorektaPrzygot(string rodzaj, int doksp_id_koryg, int kontr_id, int nr_waluty, decimal kurs, int id_tabeli_kursu, string uwagi, char drukowanie_uwag, int uzyt_id, int nr_faktora, int tytul_korekty_id, int nr_sposobu_plat, DateTime termin_plat, int sposob_podsumowania, string tytul_korekty, string pochodzenie, string numer_fakt_dost, DateTime data_fakt_dost)
        {
            if (!SprawdzAutoryzacje())
                return -1;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.UtworzDokumentKorektaPrzygot(rodzaj, doksp_id_koryg, kontr_id, nr_waluty, kurs, id_tabeli_kursu,
                uwagi, drukowanie_uwag, uzyt_id, nr_faktora, tytul_korekty_id, nr_sposobu_plat, termin_plat, sposob_podsumowania, tytul_korekty, pochodzenie, numer_fakt_dost, data_fakt_dost);
        }

        [WebMethod]
        public string WystawKorekte(int doksp_id_przyg, int sposob_podsumowania, int uzyt_id, string stacja, bool korektyZbiorcze, out int doksp_id_new, out MotoCls.LokalizacjaZwroty[] listaLokalizacjaZwrot)
        {
            // Both out values are assigned before the check. A refused call returns null, with
            // doksp_id_new set to -1 and a null list.
            listaLokalizacjaZwrot = null;
            doksp_id_new = -1;
            if (!SprawdzAutoryzacje())
                return null;

            SVSprzedaz sv = new SVSprzedaz();
            return sv.WystawKorekte(doksp_id_przyg, sposob_podsumowania, uzyt_id, stacja, korektyZbiorcze, out doksp_id_new, out listaLokalizacjaZwrot);
        }

        /// <summary>
        /// The id array is forwarded without any check here. A refused call returns null.
        /// </summary>
        [WebMethod]
        public string SprawdzDokSpDoUtworzenia(int[] lista)
        {
            if (!SprawdzAutoryzacje())
                return null;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.SprawdzDokSpDoUtworzenia(lista);
        }

        /// <summary>
        /// A refused call returns false, which is the same value as a negative result from the
        /// service.
        /// </summary>
        [WebMethod]
        public bool SprawdzWszystkieCzerwoneWZ(int[] lista)
        {
            if (!SprawdzAutoryzacje())
                return false;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.SprawdzWszystkieCzerwoneWZ(lista);
        }

        /// <summary>
        /// A refused call returns false and leaves the reservation untouched.
        /// </summary>
        [WebMethod]
        public bool ZamknijRezerwacjeInternetowa(int dokmag_id, int uzyt_id)
        {
            if (!SprawdzAutoryzacje())
                return false;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.ZamknijRezerwacjeInternetowa(dokmag_id, uzyt_id);
        }

        /// <summary>
        /// Only filia_id is passed to the service. A refused call returns false.
        /// </summary>
        [WebMethod]
        public bool AnalizujStatusOczekujacych(int filia_id)
        {
            if (!SprawdzAutoryzacje())
                return false;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.AnalizujStatusOczekujacych(filia_id);
        }

        /// <summary>
        /// This works like SprawdzDokSpDoUtworzenia but takes position ids instead of document ids.
        /// It returns null when refused.
        /// </summary>
        [WebMethod]
        public string SprawdzDokSpDoUtworzeniaZPozycji(int[] lista_pozycji)
        {
            if (!SprawdzAutoryzacje())
                return null;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.SprawdzDokSpDoUtworzeniaZPozycji(lista_pozycji);
        }

        /// <summary>
        /// Both document ids are forwarded positionally and are the same type, so their order
        /// matters. A refused call returns false.
        /// </summary>
        [WebMethod]
        public bool SprawdzCzyMoznaWystawicKorekte(int doksp_id, int doksp_id_koryg)
        {
            if (!SprawdzAutoryzacje())
                return false;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.SprawdzCzyMoznaWystawicKorekte(doksp_id, doksp_id_koryg);
        }

        [WebMethod]
        public int[] AnulujDokumentSp(int doksp_id_anul, string numer, int kontr_id, string uwagi, int sposob_podsumowania, int filia_id, int uzyt_id, bool utworz_rezerwacje, bool faktura_paragonowa, out MotoCls.LokalizacjaZwroty[] lokalizacjaZwroty)
        {
            // The out list is assigned first, as the language requires. A refused call returns a
            // null id array and a null list.
            lokalizacjaZwroty = null;
            if (!SprawdzAutoryzacje())
                return null;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.AnulujDokumentSp(doksp_id_anul, numer, kontr_id, uwagi, sposob_podsumowania, filia_id, uzyt_id, utworz_rezerwacje, faktura_paragonowa, out lokalizacjaZwroty);
        }

        /// <summary>
        /// A refused call returns -1. UtworzNowaRezerwacjeWKoszyku further down takes these same
        /// arguments plus route and delivery arguments and uses a different service class.
        /// </summary>
        [WebMethod]
        public int UtworzNowaRezerwacje(int filia_id, int kontr_id ,char drukowanie_uwag, int uzyt_id, decimal kurs, int nr_waluty, int nr_magazynu, int id_tabeli_kursu, char docelowo, bool odbiorOsobisty)
        {
            if (!SprawdzAutoryzacje())
                return -1;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.UtworzNowaRezerwacje(filia_id, kontr_id, drukowanie_uwag, uzyt_id, kurs, nr_waluty, nr_magazynu, id_tabeli_kursu, docelowo, odbiorOsobisty);
        }

        /// <summary>
        /// Compared with the set variant below, this method adds poz_id_reg and takes art_id
        /// instead of zest_id. Every other argument is forwarded in the same order.
        /// </summary>
        [WebMethod]
        public bool UsunPozycjeZRezerwacji(int art_id, int poz_id, int nr_magazynu, decimal ilosc, int uzyt_id, int sposob_podsumowania, int rez_id, int filia_id, int poz_id_reg)
        {
            if (!SprawdzAutoryzacje())
                return false;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.UsunPozycjeZRezerwacji(art_id, poz_id, nr_magazynu, ilosc, uzyt_id, sposob_podsumowania, rez_id, filia_id, poz_id_reg);
        }

        [WebMethod]
        public bool UsunPozycjeZestawZRezerwacji(int zest_id, int poz_id, int nr_magazynu, decimal ilosc, int uzyt_id, int sposob_podsumowania, int rez_id, int filia_id)
        {
            if (!SprawdzAutoryzacje())
                return false;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.UsunPozycjeZestawZRezerwacji(zest_id, poz_id, nr_magazynu, ilosc, uzyt_id, sposob_podsumowania, rez_id, filia_id);
        }

        /// <summary>
        /// priorytetId is forwarded as the last argument. A refused call returns null.
        /// </summary>
        [WebMethod]
        public string[] RozdzielRezerwacje(int rez_id, int uzyt_id, int sposob_podsumowania, int priorytetId)
        {
            if (!SprawdzAutoryzacje())
                return null;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.RozdzielRezerwacje(rez_id, uzyt_id, sposob_podsumowania, priorytetId);
        }

        /// <summary>
        /// A refused call returns false, which cannot be told apart from a false answer given by
        /// the service.
        /// </summary>
        [WebMethod]
        public bool SprawdzOczekujace(int kontr_id, int art_id)
        {
            if (!SprawdzAutoryzacje())
                return false;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.SprawdzOczekujace(kontr_id, art_id);
        }

        /// <summary>
        /// The uwagi text and the specjalna flag apply to every id in lista_pozid. The list is
        /// passed through without checks.
        /// </summary>
        [WebMethod]
        public bool PrzypiszUwagiDoOczekujacych(int[] lista_pozid, string uwagi, bool specjalna)
        {
            if (!SprawdzAutoryzacje())
                return false;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.PrzypiszUwagiDoOczekujacych(lista_pozid, uwagi, specjalna);
        }

        /// <summary>
        /// rez_id is a ref parameter here, but the service receives it as out. The default values
        /// of uzupelniajDoIlosciSprzedaznej and uwagi are forwarded like any other value.
        /// </summary>
        [WebMethod]
        public string[] ImportujArtykulDoKoszyka(string prefiks, string indeks, decimal ilosc, string nazwa, decimal cena, decimal rabat, string docel, int uzyt_id, int kontr_id, int kontr_id_cena, int filia_id, decimal kurs, int nr_waluty, int nr_magazynu, int id_tabeli_kursu, int sposob_podsumowania, bool rezerwacja_oczekujaca, bool sprzedaz_utracona, bool odblokowanie_czasowe, ref int rez_id, bool uzupelniajDoIlosciSprzedaznej = true, string uwagi = "")
        {
            if (!SprawdzAutoryzacje())
                return null;
            SVSprzedaz sv = new SVSprzedaz();
            // Because rez_id is passed as out, the service cannot read the value the client sent
            // and has to assign a new one. The incoming value only survives on the refusal path,
            // where rez_id returns unchanged alongside null.
            return sv.ImportujArtykulDoKoszyka(prefiks, indeks, ilosc, nazwa, cena, rabat, docel, uzyt_id, kontr_id, kontr_id_cena, filia_id, kurs, nr_waluty, nr_magazynu, id_tabeli_kursu,
                sposob_podsumowania, rezerwacja_oczekujaca, sprzedaz_utracona, odblokowanie_czasowe, out rez_id, uzupelniajDoIlosciSprzedaznej, uwagi);
        }

        /// <summary>
        /// A refused call returns -1. Callers using the result as the new document id have to
        /// exclude that value.
        /// </summary>
        [WebMethod]
        public int UtworzNowaProforme(int filia_id, int kontr_id, int uzyt_id, decimal kurs, int nr_waluty, int id_tabeli_kursu)
        {
            if (!SprawdzAutoryzacje())
                return -1;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.UtworzNowaProforme(filia_id, kontr_id, uzyt_id, kurs, nr_waluty, id_tabeli_kursu);
        }

        /// <summary>
        /// The proforma flag and the docelowo char are forwarded positionally, together with the
        /// rest of the fifteen arguments.
        /// </summary>
        [WebMethod]
        public int NowaPozycjaProformyPlus(int doksp_id, int art_id, int kontr_id, int uzyt_id, decimal ilosc, decimal cena, decimal rabat, int nr_stawki_vat, int nr_waluty, int nr_magazynu, string zmieniona_nazwa, int sposob_podsumowania, char sztywna_cena, bool proforma, char docelowo)
        {
            if (!SprawdzAutoryzacje())
                return -1;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.NowaPozycjaProformyPlus(doksp_id, art_id, kontr_id, uzyt_id, ilosc, cena, rabat, nr_stawki_vat, nr_waluty, nr_magazynu, zmieniona_nazwa, sposob_podsumowania, sztywna_cena, proforma, docelowo);
        }

        /// <summary>
        /// Positions arrive as a string array here, while UsunPozycjeZDokSp takes them as int[].
        /// </summary>
        [WebMethod]
        public bool SkasujPozycjeProformyPlus(string[] poz_lista, int doksp_id, int sposob_podsumowania, int uzyt_id)
        {
            if (!SprawdzAutoryzacje())
                return false;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.SkasujPozycjeProformyPlus(poz_lista, doksp_id, sposob_podsumowania, uzyt_id);
        }

        /// <summary>
        /// dok_id is forwarded where the reservation variant passes rez_id. A refused call returns
        /// false.
        /// </summary>
        [WebMethod]
        public bool UsunPozycjeZMinusR(int art_id, int poz_id, int nr_magazynu, decimal ilosc, int uzyt_id, int sposob_podsumowania, int dok_id, int filia_id)
        {
            if (!SprawdzAutoryzacje())
                return false;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.UsunPozycjeZMinusR(art_id, poz_id, nr_magazynu, ilosc, uzyt_id, sposob_podsumowania, dok_id, filia_id);
        }

        /// <summary>
        /// A refused call returns false, and no service object is created.
        /// </summary>
        [WebMethod]
        public bool SkasujMinusR(int dokmag_id, int uzyt_id)
        {
            if (!SprawdzAutoryzacje())
                return false;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.SkasujMinusR(dokmag_id, uzyt_id);
        }

        /// <summary>
        /// The id list is passed straight through. A refused call returns false.
        /// </summary>
        [WebMethod]
        public bool ZwrocPozycjeNotyKaucyjnej(int[] lista_nota_poz_id)
        {
            if (!SprawdzAutoryzacje())
                return false;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.ZwrocPozycjeNotyKaucyjnej(lista_nota_poz_id);
        }

        /// <summary>
        /// A refused call returns null instead of an empty table, so callers have to null-check
        /// before reading rows.
        /// </summary>
        [WebMethod]
        public DataTable ZaladujNotyKaucyjne(string rodzaj_in, int filia_id)
        {
            if (!SprawdzAutoryzacje())
                return null;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.ZaladujNotyKaucyjne(rodzaj_in, filia_id);
        }

        /// <summary>
        /// The eight arguments are forwarded in order, including the payment number and the payment
        /// due date.
        /// </summary>
        [WebMethod]
        public bool UtworzNoteUznaniowa(int[] lista_nota_poz_id, int filia_id, string stacja, int nr_platnosci, DateTime termin_platnosci, int uzyt_id, string nr_dostawcy, string rodzaj)
        {
            if (!SprawdzAutoryzacje())
                return false;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.UtworzNoteUznaniowa(lista_nota_poz_id, filia_id, stacja, nr_platnosci, termin_platnosci, uzyt_id, nr_dostawcy, rodzaj);
        }

        /// <summary>
        /// nko_nku is a bool that goes to the service as it is. A refused call returns null.
        /// </summary>
        [WebMethod]
        public DataTable ZaladujPozycjeNotyKaucyjnej(bool nko_nku, int nota_id)
        {
            if (!SprawdzAutoryzacje())
                return null;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.ZaladujPozycjeNotyKaucyjnej(nko_nku, nota_id);
        }

        /// <summary>
        /// The method is void, so a refused call returns quietly and the client cannot tell it from
        /// a completed print.
        /// </summary>
        [WebMethod]
        public void WydrukujNoteKsiegowa(int nota_id, int uzyt_id, int filia_id, string stacja)
        {
            if (!SprawdzAutoryzacje())
                return;
            SVSprzedaz sv = new SVSprzedaz();
            sv.WydrukujNoteKsiegowa(nota_id,uzyt_id,filia_id,stacja);
        }

        /// <summary>
        /// Both ids are int and are forwarded positionally. A refused call returns false.
        /// </summary>
        [WebMethod]
        public bool OznaczRegIdNaPozycji(int poz_id, int poz_id_reg)
        {
            if (!SprawdzAutoryzacje())
                return false;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.OznaczRegIdNaPozycji(poz_id, poz_id_reg);
        }

        /// <summary>
        /// Unlike the other methods, this one builds its result from a file on the server instead
        /// of calling SVSprzedaz.
        /// </summary>
        [WebMethod]
        public DataTable PobierzIndentWydrZb()
        {
            if (!SprawdzAutoryzacje())
                return null;
            // The file name is added to the request's physical application path with a backslash,
            // so the lookup depends on Windows-style paths.
            string path = this.Context.Request.PhysicalApplicationPath;
            string pathTablica = path + @"\IdentyfWydrZbiorczych.xml";
            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            // With the resolver set to null, loading cannot fetch external DTDs or entities
            // referenced by the file.
            xmlDoc.XmlResolver = null;
            // Load throws if the file is missing or malformed. Nothing here catches that, so the
            // exception reaches the client as a SOAP fault.
            xmlDoc.Load(pathTablica);

            // The loaded document is serialized back to text because ZwrocIdentyfikatory takes an
            // XML string, not an XmlDocument.
            System.IO.StringWriter sw = new System.IO.StringWriter();
            System.Xml.XmlTextWriter xw = new System.Xml.XmlTextWriter(sw);
            xmlDoc.WriteTo(xw);

            return WydrukiZbiorcze.PcId.ZwrocIdentyfikatory(sw.ToString());
        }

        /// <summary>
        /// The kontr_id, rodzaj_kraj and date range are forwarded unchanged. A refused call returns
        /// null.
        /// </summary>
        [WebMethod]
        public string[] ZaladujFakturyDoWystawienia(int kontr_id, string rodzaj_kraj, DateTime data_od, DateTime data_do)
        {
            if (!SprawdzAutoryzacje())
                return null;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.ZaladujFakturyDoWystawienia(kontr_id,rodzaj_kraj,data_od,data_do);
        }

        [WebMethod]
        public char UsunPozycjeZKorekty(int poz_id, int doksp_id, int doksp_id_koryg, int uzyt_id)
        {
            // A refused call returns a single space character as the char result.
            if (!SprawdzAutoryzacje())
                return ' ';
            SVSprzedaz sv = new SVSprzedaz();
            return sv.UsunPozycjeZKorekty(poz_id,doksp_id,doksp_id_koryg,uzyt_id);
        }

        /// <summary>
        /// The cena, kurs, currency and VAT rate numbers are forwarded positionally. A refused call
        /// returns false.
        /// </summary>
        [WebMethod]
        public bool DopiszKosztTransportu(int doksp_id, int kontr_id, int uzyt_id, int sposob_podsumowania, decimal cena, decimal kurs, int nr_waluty, int nr_stawki_vat)
        {
            if (!SprawdzAutoryzacje())
                return false;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.DopiszKosztTransportu(doksp_id, kontr_id, uzyt_id, sposob_podsumowania, cena, kurs, nr_waluty, nr_stawki_vat);
        }

        /// <summary>
        /// The posrednik flag and the start date go to the service unchanged. A refused call
        /// returns null.
        /// </summary>
        [WebMethod]
        public string[] RaportRezerwacji(DateTime data_od, char rodzaj, int kontr_id, bool posrednik)
        {
            if (!SprawdzAutoryzacje())
                return null;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.RaportRezerwacji(data_od,rodzaj,kontr_id,posrednik);
        }

        /// <summary>
        /// A refused call returns false without marking the reservation.
        /// </summary>
        [WebMethod]
        public bool OznaczRezerwacjaWyslanaMailem(int dokmag_id)
        {
            if (!SprawdzAutoryzacje())
                return false;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.OznaczRezerwacjaWyslanaMailem(dokmag_id);
        }

        /// <summary>
        /// A refused call returns false. numer_fa is forwarded as text, together with the currency
        /// and rate arguments.
        /// </summary>
        [WebMethod]
        public bool UtworzProformeZFakturyLubParagonu(int doksp_id_przyg, int kontr_id, int nr_waluty, decimal kurs, int id_tabeli_kursu, string numer_fa, int uzyt_id, int sposob_podsumowania, int filia_id)
        {
            if (!SprawdzAutoryzacje())
                return false;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.UtworzProformeZFakturyLubParagonu(doksp_id_przyg,kontr_id,nr_waluty,kurs,id_tabeli_kursu,numer_fa,uzyt_id,sposob_podsumowania,filia_id);
        }

        /// <summary>
        /// This takes a list of reservation ids instead of a single document. Otherwise the
        /// arguments match UtworzProformeZFakturyLubParagonu in order.
        /// </summary>
        [WebMethod]
        public bool UtworzProformeZRezerwacji(int[] lista_rez_id, int kontr_id, int nr_waluty, decimal kurs, int id_tabeli_kursu, string numer_rz, int uzyt_id, int sposob_podsumowania, int filia_id)
        {
            if (!SprawdzAutoryzacje())
                return false;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.UtworzProformeZRezerwacji(lista_rez_id,kontr_id,nr_waluty,kurs,id_tabeli_kursu,numer_rz,uzyt_id, sposob_podsumowania, filia_id);
        }

        /// <summary>
        /// The date range and nr_obslugi are forwarded. A refused call returns null.
        /// </summary>
        [WebMethod]
        public string[] ZaladujSkasowaneRezerwacje(int kontr_id, DateTime data_skas_od, DateTime data_skas_do, int filia_id, int nr_obslugi)
        {
            if (!SprawdzAutoryzacje())
                return null;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.ZaladujSkasowaneRezerwacje(kontr_id, data_skas_od, data_skas_do, filia_id, nr_obslugi);
        }

        /// <summary>
        /// The service returns an int. A refused call returns -1.
        /// </summary>
        [WebMethod]
        public int WystawZbiorczeRwR(DateTime data_od, DateTime data_do, int kontr_id, int nr_sposobu_platnosci, int uzyt_id, int sposob_podsumowania, int filia_id)
        {
            if (!SprawdzAutoryzacje())
                return -1;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.WystawZbiorczeRwR(data_od, data_do, kontr_id, nr_sposobu_platnosci, uzyt_id, sposob_podsumowania, filia_id);
        }

        /// <summary>
        /// tytul, uwagi and pochodzenie are adjacent string arguments, so swapping them would
        /// compile. A refused call returns false.
        /// </summary>
        [WebMethod]
        public bool WystawKorekteNaCalosc(int doksp_id_fa, int nr_faktora, int nr_sposobu_plat, DateTime termin_plat, string tytul, string uwagi, string pochodzenie, int uzyt_id, int sposob_podsumowania)
        {
            if (!SprawdzAutoryzacje())
                return false;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.WystawKorekteNaCalosc(doksp_id_fa,nr_faktora,nr_sposobu_plat,termin_plat,tytul,uwagi,pochodzenie,uzyt_id,sposob_podsumowania);
        }

        /// <summary>
        /// This is the position-level counterpart of SprawdzWszystkieCzerwoneWZ. A refused call
        /// returns false.
        /// </summary>
        [WebMethod]
        public bool SprawdzWszystkieCzerwonePozWZ(int[] lista)
        {
            if (!SprawdzAutoryzacje())
                return false;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.SprawdzWszystkieCzerwonePozWZ(lista);
        }

        /// <summary>
        /// Both document ids are int and sit on either side of the position list, so their order
        /// matters. A refused call returns null.
        /// </summary>
        [WebMethod]
        public string[] ImportujPozycjeKorekty(int doksp_id, string[] listapoz, int doksp_id_kor, int uzyt_id)
        {
            if (!SprawdzAutoryzacje())
                return null;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.ImportujPozycjeKorekty(doksp_id,listapoz,doksp_id_kor,uzyt_id);
        }

        /// <summary>
        /// doksp_id_prof is passed as ref, so the service can read the client's value and replace
        /// it. A refused call leaves it unchanged and returns false.
        /// </summary>
        [WebMethod]
        public bool ImportujPozycjeProformy(ref int doksp_id_prof, int dokmag_id, int uzyt_id, int sposob_podsumowania, int kontr_id, decimal kurs, int id_tabeli, int nr_waluty)
        {
            if (!SprawdzAutoryzacje())
                return false;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.ImportujPozycjeProformy(ref doksp_id_prof, dokmag_id, uzyt_id, sposob_podsumowania, kontr_id, kurs, id_tabeli, nr_waluty);
        }

        /// <summary>
        /// doksp_id_prof round-trips through ref in the same way, and the string array result comes
        /// back null when the call is refused.
        /// </summary>
        [WebMethod]
        public string[] ImportujPozycjeProformyZPliku(ref int doksp_id_prof, int uzyt_id, int sposob_podsumowania, int kontr_id, decimal kurs, int id_tabeli, int nr_waluty, string rodzaj_kraj, string[] lista, int filia_id)
        {
            if (!SprawdzAutoryzacje())
                return null;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.ImportujPozycjeProformyZPliku(ref doksp_id_prof, uzyt_id, sposob_podsumowania, kontr_id, kurs, id_tabeli, nr_waluty, rodzaj_kraj, lista, filia_id);
        }

        /// <summary>
        /// A refused call returns false, and no reservation is created.
        /// </summary>
        [WebMethod]
        public bool UtworzRZO_Z_Zamowienia(string[] lista, int kontr_id, int uzyt_id, int sposob_podsumowania, int filia_id)
        {
            if (!SprawdzAutoryzacje())
                return false;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.UtworzRZO_Z_Zamowienia(lista, kontr_id, uzyt_id, sposob_podsumowania, filia_id);
        }

        /// <summary>
        /// The method is void, so a refused call gives the client no sign that nothing happened.
        /// </summary>
        [WebMethod]
        public void UsunRZ_JezeliPusta(int rez_id)
        {
            if (!SprawdzAutoryzacje())
                return;
            SVSprzedaz sv = new SVSprzedaz();
            sv.UsunRZ_JezeliPusta(rez_id);
        }

        /// <summary>
        /// A refused call returns null instead of a table.
        /// </summary>
        [WebMethod]
        public DataTable ZaladujPozycjeRZ(int kontr_id, bool specjalne, int dokmag_id)
        {
            if (!SprawdzAutoryzacje())
                return null;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.ZaladujPozycjeRZ(kontr_id, specjalne, dokmag_id);
        }

        /// <summary>
        /// This is the list counterpart of ZaladujPozycjeRZ and takes nr_magazynu instead of
        /// dokmag_id.
        /// </summary>
        [WebMethod]
        public DataTable ZaladujListeRZ(int kontr_id, bool specjalne, int nr_magazynu)
        {
            if (!SprawdzAutoryzacje())
                return null;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.ZaladujListeRZ(kontr_id, specjalne, nr_magazynu);
        }

        /// <summary>
        /// rez_id_docel comes last, after the currency and warehouse arguments. A refused call
        /// returns false.
        /// </summary>
        [WebMethod]
        public bool PrzeniesRZNaRZ(int[] lista_rez_id, int uzyt_id, int sposob_podsumowania, int filia_id, int kontr_id, decimal kurs, int nr_waluty, int nr_magazynu, int rez_id_docel)
        {
            if (!SprawdzAutoryzacje())
                return false;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.PrzeniesRZNaRZ(lista_rez_id, uzyt_id, sposob_podsumowania, filia_id, kontr_id, kurs, nr_waluty, nr_magazynu, rez_id_docel);
        }

        /// <summary>
        /// This has the same signature shape as PrzeniesRZNaRZ but takes position ids instead of
        /// reservation ids.
        /// </summary>
        [WebMethod]
        public bool PrzeniesPozNaRZ(int[] lista_poz_id, int uzyt_id, int sposob_podsumowania, int filia_id, int kontr_id, decimal kurs, int nr_waluty, int nr_magazynu, int rez_id_docel)
        {
            if (!SprawdzAutoryzacje())
                return false;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.PrzeniesPozNaRZ(lista_poz_id, uzyt_id, sposob_podsumowania, filia_id, kontr_id, kurs, nr_waluty, nr_magazynu, rez_id_docel);
        }

        /// <summary>
        /// Both ids are int and adjacent, so their order matters. A refused call returns false.
        /// </summary>
        [WebMethod]
        public bool OdepnijWZOdPrzygotowania(int doksp_id, int dokmag_id, int uzyt_id, int sposob_podsumowania)
        {
            if (!SprawdzAutoryzacje())
                return false;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.OdepnijWZOdPrzygotowania(doksp_id, dokmag_id, uzyt_id, sposob_podsumowania);
        }

        /// <summary>
        /// The method is void, so a refused call silently leaves the position unchanged.
        /// </summary>
        [WebMethod]
        public void PrzypiszPozycjaPromocja(int poz_id, bool promocja, int uzyt_id)
        {
            if (!SprawdzAutoryzacje())
                return;
            SVSprzedaz sv = new SVSprzedaz();
            sv.PrzypiszPozycjaPromocja(poz_id,promocja,uzyt_id);
        }

        /// <summary>
        /// A refused call returns false, which is the same value as a failed price check.
        /// </summary>
        [WebMethod]
        public bool SprawdzCenyNaDokumencie(int doksp_id)
        {
            if (!SprawdzAutoryzacje())
                return false;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.SprawdzCenyNaDokumencie(doksp_id);
        }

        /// <summary>
        /// The parameter names here use camelCase while the rest use snake_case, but the arguments
        /// are still forwarded in order.
        /// </summary>
        [WebMethod]
        public string[] ZaladujSkasowaneDostawy(int kontrId, DateTime dataOd, DateTime dataDo, int uzytId)
        {
            if (!SprawdzAutoryzacje())
                return null;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.ZaladujSkasowaneDostawy(kontrId,dataOd,dataDo,uzytId);
        }

        /// <summary>
        /// A refused call returns null instead of an empty table.
        /// </summary>
        [WebMethod]
        public DataTable ZwrocSprzedazUtracona(int artId)
        {
            if (!SprawdzAutoryzacje())
                return null;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.ZwrocSprzedazUtracona(artId);
        }

        [WebMethod]
        public string WystawKorekteDostawy(int doksp_id_przyg, int sposob_podsumowania, int uzyt_id, string stacja, out int doksp_id_new)
        {
            // On a refused call doksp_id_new is set to 0. WystawKorekte uses -1 in the same
            // situation, so callers need to check the value that matches the method they called.
            doksp_id_new = 0;
            if (!SprawdzAutoryzacje())
                return null;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.WystawKorekteDostawy(doksp_id_przyg, sposob_podsumowania, uzyt_id, stacja, out doksp_id_new);
        }

        /// <summary>
        /// The two dates are forwarded unchanged. A refused call returns null.
        /// </summary>
        [WebMethod]
        public DataTable ZwrocFakturyZRozbiciemNaWzMiesiac(DateTime data_od, DateTime data_do)
        {
            if (!SprawdzAutoryzacje())
                return null;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.ZwrocFakturyZRozbiciemNaWzMiesiac(data_od, data_do);
        }

        /// <summary>
        /// The tylko_zprzeniesienia flag and nr_magazynu go to the service unchanged. A refused
        /// call returns null.
        /// </summary>
        [WebMethod]
        public DataTable ZaladujListeWZ(int kontr_id, int filia_id, bool tylko_zprzeniesienia, int nr_magazynu)
        {
            if (!SprawdzAutoryzacje())
                return null;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.ZaladujListeWZ(kontr_id, filia_id, tylko_zprzeniesienia, nr_magazynu);
        }

        /// <summary>
        /// A refused call returns null. Otherwise the service's table is returned as it is.
        /// </summary>
        [WebMethod]
        public DataTable ZaladujPozycjeWZ(int kontr_id, int dokmag_id)
        {
            if (!SprawdzAutoryzacje())
                return null;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.ZaladujPozycjeWZ(kontr_id, dokmag_id);
        }

        [WebMethod]
        public int SkasujPozycjeWZPowodUsuniecia(int[] poz_lista, int[] doksp_id_lista, int dokmag_id, int sposob_podsumowania, int uzyt_id, int filia_id, bool automat, string[] powodUsunieciaPozZWzZeskanowanej, out MotoCls.LokalizacjaZwroty[] listaLokalizacjaZwrot)
        {
            // The out list is assigned before the check. Unlike the neighbouring methods, this
            // check is written without a space after "if", but it works the same way.
            listaLokalizacjaZwrot = null;
            if(!SprawdzAutoryzacje())
                return -1;

            SVSprzedaz sv = new SVSprzedaz();
            // The reason array goes alongside poz_lista, so the service receives the two arrays
            // exactly as the client sent them.
            return
                sv.SkasujPozycjeWZPowodUsuniecia(poz_lista, doksp_id_lista, dokmag_id, sposob_podsumowania, uzyt_id,
                    filia_id, automat, powodUsunieciaPozZWzZeskanowanej, out listaLokalizacjaZwrot);
        }

        /// <summary>
        /// A refused call returns null instead of a table.
        /// </summary>
        [WebMethod]
        public DataTable ZaladujSkasowanePozPrzyg(DateTime data_od, DateTime data_do, int filia_id)
        {
            if (!SprawdzAutoryzacje())
                return null;
            SVSprzedaz sv = new SVSprzedaz();
            return sv.ZaladujSkasowanePozPrzyg(data_od, data_do, filia_id);
        }

        [WebMethod]
        public int UtworzNowaRezerwacjeWKoszyku(int filia_id, int kontr_id, char drukowanie_uwag, int uzyt_id, decimal kurs, int nr_waluty, int nr_magazynu, int id_tabeli_kursu, char docelowo, bool odbiorOsobisty, string trasa, int dostawaId, int trasaId)
        {
            if (!SprawdzAutoryzacje())
                return -1;

            // This is the only method that uses SVKoszyk instead of SVSprzedaz. It adds the trasa,
            // dostawaId and trasaId arguments on top of what UtworzNowaRezerwacje takes.
            var sv = new SVKoszyk();
            return sv.UtworzNowaRezerwacjeWKoszyku(filia_id, kontr_id, drukowanie_uwag, uzyt_id, kurs, nr_waluty,
                nr_magazynu, id_tabeli_kursu, docelowo, odbiorOsobisty, trasa, dostawaId, trasaId);
        }

        /// <summary>
        /// This takes only the document id. A refused call returns false.
        /// </summary>
        [WebMethod]
        public bool SkasujDokumentSpPrzygotowanieBezPozycji(int docId)
        {
            if (!SprawdzAutoryzacje())
                return false;

            var sv = new SVSprzedaz();
            return sv.SkasujDokumentSpPrzygotowanieBezPozycji(docId);
        }

        /// <summary>
        /// A refused call returns null, so a null result does not by itself show that the
        /// reservation has no route.
        /// </summary>
        [WebMethod]
        public string ZwrocTraseRezerwacji(int rezerwacjaId)
        {
            if (!SprawdzAutoryzacje())
                return null;

            var sv = new SVSprzedaz();
            return sv.ZwrocTraseRezerwacji(rezerwacjaId);
        }
    }
}

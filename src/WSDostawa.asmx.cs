/*
 * Exposes a flat set of SOAP web methods, each of which first calls SprawdzAutoryzacje inherited
 * from WSBazowy. When that call returns false, the method returns at once without touching any
 * backend. Void methods just return; the others give back a fixed value for their return type:
 * false, null, -1, 0, an empty string, an empty collection, a new empty object, DateTime.MinValue
 * or MinLogicResponse.NotPossible. When the check passes, the method builds a new backend object
 * for that single call, mostly SVDostawa, and passes its parameters through unchanged, returning
 * the backend's result where there is one. The class keeps no fields, so calls share no state here
 * and need no order among themselves. Out parameters get a value before the check so that every
 * return path assigns them.
 */
using SelroTro.MotoCls.Terminal;
using SelroTro.MotoDB;
using SelroTro.MotoDB.BasePrice;
using SelroTro.MotoDB.ExternalServices.Abstracts;
using SelroTro.MotoDB.ExternalServices.ConfirmDeliveryOnline;
using SelroTro.MotoDB.InboundManagement;
using SelroTro.MotoDB.InboundManagement.Models;
using SelroTro.MotoDB.LogisticMinimum.Helpers;
using SelroTro.MotoDB.LogisticMinimum.Models;
using SelroTro.MotoDB.LogisticMinimum.Service;
using SelroTro.MotoDB.MaterialMovment;
using SelroTro.MotoDB.Remanent.InventoryVerification;
using SelroTro.Ogolne.Dto.CenaBazowa;
using SelroTro.Ogolne.Models;
using SelroTro.Ogolne.Models.DeliveryCheck;
using SelroTro.Ogolne.Models.Inventory;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Services;

namespace SelroTro.ProfiBiznesWS
{
    /// <summary>
    /// WSBazowy supplies SprawdzAutoryzacje, the gate every method here calls first. The Namespace
    /// argument becomes the XML namespace of the SOAP messages and of the WSDL that ASMX generates
    /// for this service.
    /// </summary>
    [WebService(Namespace = "http://service.example/")]
    public class WSDostawa : WSBazowy
    {
        /// <summary>
        /// Forwards all 21 header arguments, in declared order, to SVDostawa.AktualizujPzD. This
        /// includes rodzaj_pz, which a direct C# caller may omit and which then arrives as null.
        /// </summary>
        [WebMethod]
        public bool AktualizujPzD(int doksp_id, int kontr_id, System.DateTime dataTrans, int nr_waluty, decimal kurs, decimal netto,
     decimal vat, int nr_sposobu_platnosci, System.DateTime termin_platnosci, string uwagi, char drukowanie_uwag, string numer_fakDost,
      int id_tabeli_kursu, decimal wartosc, int uzyt_id, int sposob_podsumowania, int filia_id, bool zerowy_vat,
      string kontr_skrot, string numerPzD, char? rodzaj_pz = null)
        {
            // On refusal the method answers false, the same value SVDostawa may return. A false
            // result alone therefore does not tell the caller whether the check or the backend
            // produced it.
            if (!SprawdzAutoryzacje())
            {
                return false;
            }
            // A new SVDostawa is built for this one call and dropped afterwards; nothing is cached
            // between requests in this class.
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            return objDostawa.AktualizujPzD(doksp_id, kontr_id, dataTrans, nr_waluty, kurs, netto, vat, nr_sposobu_platnosci, termin_platnosci, uwagi,
                drukowanie_uwag, numer_fakDost, id_tabeli_kursu, wartosc, uzyt_id, sposob_podsumowania, filia_id, zerowy_vat, kontr_skrot, numerPzD, rodzaj_pz);
        }

        /// <summary>
        /// Void web method: a refused call and a completed one both end with an empty response, so
        /// the client gets no confirmation either way.
        /// </summary>
        [WebMethod]
        public void ZakonczPrzyjmowanieWTrakcieDostawy(int dokDostId)
        {
            if (!SprawdzAutoryzacje())
            {
                return;
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            objDostawa.ZakonczPrzyjmowanieWTrakcieDostawy(dokDostId);
        }

        /// <summary>
        /// Both flags reach SVDostawa.SkasujDokumentDostawy untouched; this layer adds no rule
        /// about combining permanentnie with z_pozycjami.
        /// </summary>
        [WebMethod]
        public bool SkasujDokumentDostawy(int doksp_id, bool permanentnie, bool z_pozycjami, int uzyt_id)
        {
            if (!SprawdzAutoryzacje())
            {
                return false;
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            return objDostawa.SkasujDokumentDostawy(doksp_id, permanentnie, z_pozycjami, uzyt_id);
        }

        [WebMethod]
        public DataTable PobierzDostawcowInternetowych(int filia_id)
        {
            if (!SprawdzAutoryzacje())
            {
                // Refusal gives a null DataTable rather than an empty one, so clients need a null
                // check before reading rows.
                return null;
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            return objDostawa.PobierzDostawcowInternetowych(filia_id);
        }

        //jenorazowe dodanie pozycji do dostawy (funkcja dla web services)
        [WebMethod]
        public int UtworzPozycjeDostawy(int art_id, decimal ilosc, decimal ilosc_w_dostawie, decimal cena, int nr_stawki_vat, int uzyt_id, int doksp_id, int nr_magazynu, decimal cenaZbytu, decimal cenaBazowa)
        {
            if (!SprawdzAutoryzacje())
            {
                // A refused call yields -1. On success the int from SVDostawa is returned as is,
                // with both cenaZbytu and cenaBazowa passed through beside the purchase price.
                return -1;
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            return objDostawa.UtworzPozycjeDostawy(art_id, ilosc, ilosc_w_dostawie, cena, nr_stawki_vat, uzyt_id, doksp_id, nr_magazynu, cenaZbytu, cenaBazowa);
        }

        //utworzenie wielu pozycji oraz regeneracji dla każdej pozycji w dostawie
        [WebMethod]
        public int[] UtworzPozycjeDostawyZRegeneracja(int art_id, int reg_id, decimal ilosc, decimal ilosc_w_dostawie, decimal cena, decimal cenaReg, int nr_stawki_vat, int uzyt_id, int doksp_id, int nr_magazynu, decimal cenaZbytu)
        {
            if (!SprawdzAutoryzacje())
            {
                // null, not an empty array, is returned on refusal, so code that reads the array's
                // Length must check for null first.
                return null;
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            return objDostawa.UtworzPozycjeDostawyZRegeneracja(art_id, reg_id, ilosc, ilosc_w_dostawie, cena, cenaReg, nr_stawki_vat, uzyt_id, doksp_id, nr_magazynu, cenaZbytu);
        }

        /// <summary>
        /// Fourteen arguments go to SVDostawa.EdytujPozycjeDostawy in declared order, including
        /// komis and cenaBazowa. -1 marks a refused call.
        /// </summary>
        [WebMethod]
        public int EdytujPozycjeDostawy(int poz_id, int pozreg_id, decimal ilosc, decimal ilosc_w_dostawie, decimal cena, decimal cenaReg, int nr_stawki_vat, int uzyt_id, int doksp_id,
            decimal cenaZbytu, int sposob_podsumowania, string uwagi, bool komis, decimal cenaBazowa)
        {
            if (!SprawdzAutoryzacje())
            {
                return -1;
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            return objDostawa.EdytujPozycjeDostawy(poz_id, pozreg_id, ilosc, ilosc_w_dostawie, cena, cenaReg, nr_stawki_vat, uzyt_id, doksp_id, cenaZbytu, sposob_podsumowania, uwagi, komis, cenaBazowa);
        }

        /// <summary>
        /// The parameters Poz_id and PozReg_id are capitalised differently from the rest. SOAP
        /// clients must send these exact element names, because ASMX binds arguments by name and
        /// XML names are case-sensitive.
        /// </summary>
        [WebMethod]
        public bool UsunPozycjeDostawy(int Poz_id, int PozReg_id, bool kaucja, int uzyt_id)
        {
            if (!SprawdzAutoryzacje())
            {
                return false;
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            return objDostawa.UsunPozycjeDostawy(Poz_id, PozReg_id, kaucja, uzyt_id);
        }

        [WebMethod]
        public int UtworzPozycjeZwrotu(int art_id, int pozzr_id, DateTime dataPz, decimal ilosc, decimal cena,
            int nr_stawki_vat, int uzyt_id, int nr_mag, int dokWZD_id, string tryb, int kontr_id, int dokZt_id)
        {
            // Returns -1 when refused. No argument, including the free-text tryb, is validated at
            // this layer.
            if (!SprawdzAutoryzacje())
            {
                return -1;
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            return objDostawa.UtworzPozycjeZwrotu(art_id, pozzr_id, dataPz, ilosc, cena, nr_stawki_vat, uzyt_id, nr_mag, dokWZD_id, tryb, kontr_id, dokZt_id);
        }

        [WebMethod]
        public int[] UtworzPozycjeZwrotuZRegeneracja(int art_id, int reg_id, int pozzr_id, int pozRegZr_id, DateTime dataPz, decimal ilosc, decimal cena, decimal cena_reg,
            int nr_stawki_vat, int uzyt_id, int nr_magazynu, int dokWZD_id, string tryb, int kontr_id, int dokDost_id)
        {
            if (!SprawdzAutoryzacje())
            {
                // The int array comes straight from SVDostawa; refusal returns null instead of an
                // empty array.
                return null;
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            return objDostawa.UtworzPozycjeZwrotuZRegeneracja(art_id, reg_id, pozzr_id, pozRegZr_id, dataPz, ilosc, cena, cena_reg, nr_stawki_vat,
                uzyt_id, nr_magazynu, dokWZD_id, tryb, kontr_id, dokDost_id);
        }

        //kasowanie pozycji zwroty wraz z lokalizacjami
        [WebMethod]
        public bool UsunPozycjeZwrotu(int poz_id, int art_id, int pozzr_id, decimal ilosc, int nr_mag, int dokmag_id, int uzyt_id, int sposob_podsumowania, int filia_id, out SelroTro.MotoCls.LokalizacjaZwroty lokalizacjaZwroty)
        {
            // The out value must be assigned before the early return, because C# requires every
            // out parameter to be set on all exit paths.
            lokalizacjaZwroty = null;
            if (!SprawdzAutoryzacje())
            {
                return false;
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            // The backend writes lokalizacjaZwroty through its own out argument, replacing the
            // null set above.
            return objDostawa.UsunPozycjeZwrotu(poz_id, art_id, pozzr_id, ilosc, nr_mag, dokmag_id, uzyt_id, sposob_podsumowania, filia_id, out lokalizacjaZwroty);
        }

        //edytowanie pozycji zwroty wraz z lokalizacjami
        [WebMethod]
        public bool EdytujPozycjeZwrotu(int poz_id, decimal ilosc, int nr_mag, string tryb, int uzyt_id, int sposob_podsumowania, int filia_id, out SelroTro.MotoCls.LokalizacjaZwroty lokalizacjaZwroty)
        {
            // Same pre-assignment as in UsunPozycjeZwrotu: the out value is null whenever the
            // check fails.
            lokalizacjaZwroty = null;
            if (!SprawdzAutoryzacje())
            {
                return false;
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            return objDostawa.EdytujPozycjeZwrotu(poz_id, ilosc, nr_mag, tryb, uzyt_id, sposob_podsumowania, filia_id, out lokalizacjaZwroty);
        }

        //edycja dokumentu braków – pzd
        [WebMethod]
        public bool EdytujDokumentBrakow(int dokDost_id, int dokPz_id, int dokBr_id, DateTime dataPZ, decimal kurs,
            int kontr_id, int uzyt_id, int nr_magazynu, int filia_id, int sposob_podsumowania, string nr_fak_Dost, string NumerPzD, string NumerPz)
        {
            // Thirteen arguments are forwarded unchanged, including three separate document ids
            // and three number strings. False covers refusal.
            if (!SprawdzAutoryzacje())
            {
                return false;
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            return objDostawa.EdytujDokumentBrakow(dokDost_id, dokPz_id, dokBr_id, dataPZ, kurs, kontr_id, uzyt_id, nr_magazynu, filia_id, sposob_podsumowania, nr_fak_Dost, NumerPzD, NumerPz);
        }

        [WebMethod]
        public string ZapiszNoweWzDZwrot(int kontr_id, decimal netto, decimal vat, string uwagi, char drukowanie_uwag, decimal kurs, int nr_waluty, int id_tab_kursu,
           int uzyt_id, int filia_id, int nr_magazynu, string nr_dok_powiazanego, int sposob_pods, string nr_fak_Dost, bool autoWzd, out int dokWZZwrotu_id)
        {
            // dokWZZwrotu_id is set to -1 first, so a refused call returns a null string with an
            // id of -1. On success both values come from SVDostawa.
            dokWZZwrotu_id = -1;
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            return objDostawa.ZapiszNoweWzDZwrot(kontr_id, netto, vat, uwagi, drukowanie_uwag, kurs, nr_waluty, id_tab_kursu,
                uzyt_id, filia_id, nr_magazynu, nr_dok_powiazanego, sposob_pods, nr_fak_Dost, autoWzd, out dokWZZwrotu_id);
        }

        [WebMethod]
        public string WydrukujUtworzWZdlaZwrotu(int dokmag_id, int uzyt_id, string stacja, int filia_id,
      bool drukuj_wz, string Uwagi, int Kontr_id, char Drukowanie_Uwag, int Nr_magazynu, bool drukuj_fizycznie_wz, int sposob_podsumowania, int nr_waluty, bool wydanie_magazynowe,
      out int dokmag_new)
        {
            // dokmag_new starts at -1, matching the other id out parameters here, while the string
            // result becomes null on refusal.
            dokmag_new = -1;
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            return objDostawa.WydrukujUtworzWZdlaZwrotu(dokmag_id, uzyt_id, stacja, filia_id,
                drukuj_wz, Uwagi, Kontr_id, Drukowanie_Uwag, Nr_magazynu, drukuj_fizycznie_wz, sposob_podsumowania, nr_waluty, wydanie_magazynowe, out dokmag_new);
        }

        /// <summary>
        /// Clients call the operation by this exact spelling, SkasujDokumentWZdlaZrotu, so renaming
        /// the method changes the SOAP contract.
        /// </summary>
        [WebMethod]
        public bool SkasujDokumentWZdlaZrotu(int Dokmag_id, int uzyt_id)
        {
            if (!SprawdzAutoryzacje())
            {
                return false;
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            return objDostawa.SkasujDokumentWZdlaZrotu(Dokmag_id, uzyt_id);
        }

        [WebMethod]
        public DataTable ZaladujDokumentyDoZwrotu(string rodzaj, int kontr_id, int filia_id, int nr_magazynu)
        {
            if (!SprawdzAutoryzacje())
            {
                // rodzaj is a free string passed on as received, with no check of its value here;
                // refusal returns null instead of a table.
                return null;
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            return objDostawa.ZaladujDokumentyDoZwrotu(rodzaj, kontr_id, filia_id, nr_magazynu);
        }

        [WebMethod]
        public int ZapiszDokumentZwrotu(int doksp_id_przyg, int uzyt_id, string stacja, int sposob_pods, bool wydruk_fiz)
        {
            if (!SprawdzAutoryzacje())
            {
                // -1 on refusal. stacja and wydruk_fiz go to SVDostawa without any handling here.
                return -1;
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            return objDostawa.ZapiszDokumentZwrotu(doksp_id_przyg, uzyt_id, stacja, sposob_pods, wydruk_fiz);
        }

        /// <summary>
        /// The spelling ZaladujBrakiWDostwaie is the published operation name and also the
        /// SVDostawa method called. Refusal returns null.
        /// </summary>
        [WebMethod]
        public DataTable ZaladujBrakiWDostwaie(int dok_id)
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            return objDostawa.ZaladujBrakiWDostwaie(dok_id);
        }

        [WebMethod]
        public bool AktualizujPozycjeBraki_WZD(int dokmag_id, int doksp_id, int poz_id, decimal ilosc, int uzyt_id, int sposob_pods, int filia_id, bool braki, string uwagi, out SelroTro.MotoCls.LokalizacjaZwroty[] lokalizacjaZwroty)
        {
            // The out array is null on refusal, not empty, so clients reading lokalizacjaZwroty
            // must allow for null.
            lokalizacjaZwroty = null;
            // Comparing with false is the same test as the negated form used in most methods here.
            if (SprawdzAutoryzacje() == false)
                return false;
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            return objDostawa.AktualizujPozycjeBraki_WZD(dokmag_id, doksp_id, poz_id, ilosc, uzyt_id, sposob_pods, filia_id, braki, uwagi, out lokalizacjaZwroty);
        }

        //rozdzielenie brakow
        [WebMethod]
        public bool RozdzielPozycjeBraki(int dokmag_id, int doksp_id, int poz_id, decimal ilosc_stara, decimal ilosc_nowa, int uzyt_id, int sposob_podsum, int filia_id)
        {
            // Braces are left out, but the behaviour matches the other methods: false on refusal,
            // otherwise the backend's bool.
            if (!SprawdzAutoryzacje())
                return false;
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            return objDostawa.RozdzielPozycjeBraki(dokmag_id, doksp_id, poz_id, ilosc_stara, ilosc_nowa, uzyt_id, sposob_podsum, filia_id);
        }

        [WebMethod]
        public bool SkasujPozycjeBraki_WZD(int dokmag_id, int doksp_id, int poz_id, int sposob_podsum, int uzyt_id, int filia_id, bool braki, string uwagi, out SelroTro.MotoCls.LokalizacjaZwroty[] lokalizacjaZwroty)
        {
            // Pre-assigned for the same definite-assignment reason as the other out parameters;
            // the backend replaces it on success.
            lokalizacjaZwroty = null;
            if (SprawdzAutoryzacje() == false)
                return false;
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            return objDostawa.SkasujPozycjeBraki_WZD(dokmag_id, doksp_id, poz_id, sposob_podsum, uzyt_id, filia_id, braki, uwagi, out lokalizacjaZwroty);
        }

        [WebMethod]
        public int SkasujDokumentBraki_WZD(int dokmag_id, int uzyt_id, int sposob_podsumowania, int filia_id, bool braki, string uwagi, out SelroTro.MotoCls.LokalizacjaZwroty[] lokalizacjaZwroty)
        {
            lokalizacjaZwroty = null;
            if (SprawdzAutoryzacje() == false)
                return 0;
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            return objDostawa.SkasujDokumentBraki_WZD(dokmag_id, uzyt_id, sposob_podsumowania, filia_id, braki, uwagi, out lokalizacjaZwroty);
        }

        /// <summary>
        /// Ten arguments, several of them print flags, go to SVDostawa.EdytujWZdlaZwrotu unchanged.
        /// False marks refusal.
        /// </summary>
        [WebMethod]
        public bool EdytujWZdlaZwrotu(int dokmag_id, int uzyt_id, string stacja, int filia_id, bool drukuj_wz,
       string uwagi, int sposob_podsumowania, char drukowanie_Uwag, bool drukuj_fizycznie_wz, bool wydanie_magazynowe)
        {
            if (!SprawdzAutoryzacje())
            {
                return false;
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            return objDostawa.EdytujWZdlaZwrotu(dokmag_id, uzyt_id, stacja, filia_id, drukuj_wz, uwagi, sposob_podsumowania, drukowanie_Uwag, drukuj_fizycznie_wz, wydanie_magazynowe);
        }

        [WebMethod]
        public bool AktualizujStawkiVatPozycji(int doksp_id, bool stawkaVatExp)
        {
            // false is returned on refusal before any SVDostawa is created, so nothing is read or
            // written for a caller that fails the check.
            if (!SprawdzAutoryzacje())
            {
                return false;
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            return objDostawa.AktualizujStawkiVatPozycji(doksp_id, stawkaVatExp);
        }

        //import artykulow wczesniej sprzedanych z faktur
        [WebMethod]
        public string[] ImportujArtykulDoZwrotu(string prefiks, string indeks, decimal ilosc, string faDost, int KontrId, int nrMagazynu, int dokmag_id, int uzyt_id, bool zwrotzPzm)
        {
            if (!SprawdzAutoryzacje())
            {
                // A string array is returned, or null on refusal. All nine inputs, including
                // zwrotzPzm, are passed through unchanged.
                return null;
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            return objDostawa.ImportujArtykulDoZwrotu(prefiks, indeks, ilosc, faDost, KontrId, nrMagazynu, dokmag_id, uzyt_id, zwrotzPzm);

        }

        //zapisanie dokumentu zamianny towarowej
        [WebMethod]
        public bool ZapiszDokumentZamianyTowarowej(int dokwzd_id, int dokzt_id, int uzyt_id, string stacja, int filia_id, string uwagi, int kontrZr_id, int kontrDoc_id, int nr_magazynu, int sposob_podsumowania, int nr_waluty,
    bool aktualizacja_stanow, bool aktualizacja_cenZak, char aktualizacja_zamowien, bool w_przygotowaniu, out int dokZt_id_new, out int dokWzd_id_new, out int dokPZ_id_new)
        {
            // All three out ids start at -1, so a refused call returns false with three -1 values;
            // otherwise SVDostawa sets them.
            dokZt_id_new = -1;
            dokWzd_id_new = -1;
            dokPZ_id_new = -1;

            if (!SprawdzAutoryzacje())
            {
                return false;
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            // kontrZr_id comes before kontrDoc_id here and in the call.
            // EdytujDokumentZamianyTowarowej takes them the other way round, so each call site
            // must keep its own order.
            return objDostawa.ZapiszDokumentZamianyTowarowej(dokwzd_id, dokzt_id, uzyt_id, stacja, filia_id, uwagi, kontrZr_id,
               kontrDoc_id, nr_magazynu, sposob_podsumowania, nr_waluty, aktualizacja_stanow, aktualizacja_cenZak, aktualizacja_zamowien, w_przygotowaniu, out dokZt_id_new, out dokWzd_id_new, out dokPZ_id_new);
        }

        //edytowanie dokumentu zamianny towarowej
        [WebMethod]
        public bool EdytujDokumentZamianyTowarowej(int dokwzd_id, int dokzt_id, int uzyt_id, string stacja, int filia_id, string uwagi,
    int kontrDoc_id, int kontrZr_id, int nr_magazynu, int sposob_podsumowania, int nr_waluty,
    bool aktualizacja_stanow, bool aktualizacja_cenZak, char aktualizacja_zamowien, bool w_przygotowaniu,
    out int dokZt_id_new, out int dokPZ_id_new)
        {
            // Only two out ids exist here, both -1 on refusal. Unlike the save method, there is no
            // out value for a new dokWzd id.
            dokZt_id_new = -1;
            dokPZ_id_new = -1;
            if (!SprawdzAutoryzacje())
            {
                return false;
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            return objDostawa.EdytujDokumentZamianyTowarowej(dokwzd_id, dokzt_id, uzyt_id, stacja, filia_id, uwagi,
                kontrDoc_id, kontrZr_id, nr_magazynu, sposob_podsumowania, nr_waluty, aktualizacja_stanow, aktualizacja_cenZak, aktualizacja_zamowien, w_przygotowaniu, out dokZt_id_new, out dokPZ_id_new);

        }

        //kasowanie dokumentu zamianny towarowej
        [WebMethod]
        public bool UsunDokumentZT(int dokZT_id, int dokWzD_id)
        {
            if (!SprawdzAutoryzacje())
            {
                // Both ids come from the caller; refusal returns false before
                // SVDostawa.UsunDokumentZT is reached.
                return false;
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            return objDostawa.UsunDokumentZT(dokZT_id, dokWzD_id);
        }

        //sprawdzanie czy podany numer faktury nie nie wystepuje w PZ innego dostawcy
        [WebMethod]
        public DataTable SprawdzNumerFakturyDostawcy(string numer, int doksp_id)
        {
            if (!SprawdzAutoryzacje())
            {
                // Returns the DataTable from SVDostawa for numer and doksp_id, or null when
                // refused. numer is neither trimmed nor checked here.
                return null;
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            return objDostawa.SprawdzNumerFakturyDostawcy(numer, doksp_id);
        }

        //Zwracanie dokumentow PZ kontrahenta, ktore zostaly przyjete bez przyjetego dokumentu dostawy
        [WebMethod]
        public DataTable ZwrocDokumentyPZKontrahneta(int kontr_id, int filia_id)
        {
            if (!SprawdzAutoryzacje())
            {
                // null on refusal. ZwrocDokumentyPZKontrahneta, spelled this way, is both the
                // operation name clients use and the backend method called.
                return null;
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            return objDostawa.ZwrocDokumentyPZKontrahneta(kontr_id, filia_id);
        }

        //skanowanie pozycji dostawy
        [WebMethod]
        public string[] SkanujPozycjeDostawy(string prefiks, string indeks, string kodKreskowy, decimal iloscSkanowana, int dostawaId,
            int magUzytId, int sposob_podsumowania, bool komis, bool potwierdzDostawe)
        {
            if (!SprawdzAutoryzacje())
            {
                // All nine inputs, including the potwierdzDostawe flag, reach
                // SVDostawa.SkanujPozycjeDostawy unchanged. null is returned on refusal.
                return null;
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            return objDostawa.SkanujPozycjeDostawy(prefiks, indeks, kodKreskowy, iloscSkanowana, dostawaId, magUzytId,
                sposob_podsumowania, komis, potwierdzDostawe);
        }

        //aktualizacja listy skanowanych palet dla podanej pozycji w dostawie
        [WebMethod]
        public DataTable AktualizujListeZeskanowanychPozycjiDostawy(int artId, int dostId)
        {
            if (!SprawdzAutoryzacje())
            {
                // null on refusal; artId and dostId are forwarded as given.
                return null;
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            return objDostawa.AktualizujListeZeskanowanychPozycjiDostawy(artId, dostId);
        }

        //wprowadzenie skanu plusa podczas skanowania
        [WebMethod]
        public void ZapiszSkanowaniePlusDostawy(int ilosc, string opis, int doksp_id, int paletaDostId)
        {
            // ilosc is an int here, although the other quantities in this class are decimal. The
            // void result means the client cannot see whether the save ran.
            if (!SprawdzAutoryzacje())
            {
                return;
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            objDostawa.ZapiszSkanowaniePlusDostawy(ilosc, opis, doksp_id, paletaDostId);
        }

        [WebMethod]
        public bool UstawZnacznikSprawdzonejDostawy(int doksp_id, int uzyt_id, string mag_pm, string dane_do_akt_pz)
        {
            if (!SprawdzAutoryzacje())
            {
                // false on refusal. mag_pm and dane_do_akt_pz are strings passed on without any
                // parsing here.
                return false;
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            return objDostawa.UstawZnacznikSprawdzonejDostawy(doksp_id, uzyt_id, mag_pm, dane_do_akt_pz);
        }

        [WebMethod]
        public DataTable ZwrocBrakiWDostawie(int doksp_id)
        {
            if (!SprawdzAutoryzacje())
            {
                // ZwrocBrakiWDostawie and ZwrocPlusyWDostawie below have the same shape: one id
                // in, a DataTable out, null when refused.
                return null;
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            return objDostawa.ZwrocBrakiWDostawie(doksp_id);
        }

        [WebMethod]
        public DataTable ZwrocPlusyWDostawie(int doksp_id)
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            return objDostawa.ZwrocPlusyWDostawie(doksp_id);
        }

        [WebMethod]
        public string[] SprawdzZnacznikSprawdzonejDostawy(int doksp_id)
        {
            if (!SprawdzAutoryzacje())
            {
                // Returns the string array from SVDostawa, or null when refused.
                return null;
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            return objDostawa.SprawdzZnacznikSprawdzonejDostawy(doksp_id);
        }

        [WebMethod]
        public bool UsunZnacznikSprawdzonejDostawy(int doksp_id, string mag_pm)
        {
            if (!SprawdzAutoryzacje())
            {
                // Takes the same mag_pm string as UstawZnacznikSprawdzonejDostawy; false on
                // refusal.
                return false;
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            return objDostawa.UsunZnacznikSprawdzonejDostawy(doksp_id, mag_pm);
        }

        //znalezienie plusow wystepujacych w innych dostawach (dla KlDostawaTskanuj)
        [WebMethod]
        public DataTable ZwrocPlusyWDostawieInne(int doksp_id)
        {
            if (!SprawdzAutoryzacje())
            {
                // null on refusal; doksp_id is the only input forwarded.
                return null;
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            return objDostawa.ZwrocPlusyWDostawieInne(doksp_id);
        }

        [WebMethod]
        public bool UsunPojenynczySkan(int poz_skan_id, int pozdost_id)
        {
            if (!SprawdzAutoryzacje())
            {
                // Both poz_skan_id and pozdost_id must come from the caller; false when refused.
                return false;
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            return objDostawa.UsunPojenynczySkan(poz_skan_id, pozdost_id);
        }

        [WebMethod]
        public DataTable ZwrocDokumentyDostawySkanowanejPozycji(int art_id)
        {
            if (!SprawdzAutoryzacje())
            {
                // Lookup by art_id only; null when refused.
                return null;
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            return objDostawa.ZwrocDokumentyDostawySkanowanejPozycji(art_id);
        }

        [WebMethod]
        public DataTable ZwrocSzczegolySkanowaniaPozycjiDostawy(int poz_id)
        {
            if (!SprawdzAutoryzacje())
            {
                // Lookup by poz_id only; null when refused.
                return null;
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            return objDostawa.ZwrocSzczegolySkanowaniaPozycjiDostawy(poz_id);
        }

        [WebMethod]
        public bool ZapiszSkanowaniePozycji(int pozId, decimal iloscSkanowana, char znacznikSkan, int magUzytId, bool komis)
        {
            if (!SprawdzAutoryzacje())
            {
                // znacznikSkan is a single char passed as given. Refusal answers false without
                // creating SVDostawa.
                return false;
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            return objDostawa.ZapiszSkanowaniePozycji(pozId, iloscSkanowana, znacznikSkan, magUzytId, komis);
        }

        [WebMethod]
        public DataTable ZwrocDokumentyOczekujaceDlaPozycji(int[] poz_id)
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // This method uses SVMagazyn, not SVDostawa. The poz_id array goes in unchanged, with
            // no null or empty check at this layer.
            SelroTro.MotoDB.SVMagazyn objMagazyn = new SelroTro.MotoDB.SVMagazyn();
            return objMagazyn.ZwrocDokumentyOczekujaceDlaPozycji(poz_id);
        }

        //przypisanie wartosci Marzy dla dancyh towarów dostawy
        [WebMethod]
        public void UstawMarzeDlaDOstawy(decimal marza, int dokdost_id)
        {
            if (!SprawdzAutoryzacje())
            {
                // Void: the marza value goes to SVDostawa unchecked, and a refused call ends
                // silently.
                return;
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            objDostawa.UstawMarzeDlaDOstawy(marza, dokdost_id);
        }

        //Generowanie dokumentu plusów brak dla dostawcy
        [WebMethod]
        public DataSet ZaladujPlusyBraki(int kontr_id)
        {
            if (!SprawdzAutoryzacje())
            {
                // Returns a DataSet, the only DataSet result in this class, or null on refusal.
                return null;
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            return objDostawa.ZaladujPlusyBraki(kontr_id);
        }

        //Generowanie dokumentu plusów brak dla dostawcy - edycja ilosci plusa
        [WebMethod]
        public bool ZmienIloscPlus(int poz_id, decimal ile_plus, int uzyt_id)
        {
            if (!SprawdzAutoryzacje())
            {
                // false when refused; ile_plus is a decimal passed through as given.
                return false;
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            return objDostawa.ZmienIloscPlus(poz_id, ile_plus, uzyt_id);
        }

        /// <summary>
        /// Utworzenie czesciowego PZ w trakcie dostawy na potrzeby funkcjonalnosci "Wydaj Palety"
        /// </summary>
        /// <param name="lista_pozidpzd">lista id pozycji dostawy</param>
        /// <param name="pzd_id">id dokumentu dostawy</param>
        /// <param name="uzyt_id">id operatora</param>
        /// <param name="sposob_podsumowania">podsumowanie poszczegolnych pozycji WZD</param>
        /// <param name="aktualizacja_cenZak">czy aktualizowac ceny zakupu towarow</param>
        /// <param name="aktualizacja_zam">czy aktualizowac zamowienia dostawcy</param>
        /// <param name="uwagi">uwagi wyswietlane na dokumencie PZ</param>
        /// <param name="drukowanie_uwag">swtierdza czy drukowac uwagi na dokumencie PZ</param>
        /// <param name="nr_magazynu">magazyn, na ktory ma zotstac przyjety dokument</param>
        /// <param name="zakoncz_pz">czy zakonczyc cale przyjecie dostawy</param>
        /// <param name="rodzaj_pz">do dostaw appkowych bedzie wysylany parametr P – podwykonawca, chwilowo jest tak, ze dostawa appkowa jest na ‘S’</param>
        /// <returns>numer PZ-tki</returns>
        [WebMethod]
        public string UtworzCzesciowePZ(int[] lista_pozidpzd, int pzd_id, int uzyt_id, int sposob_podsumowania, bool aktualizacja_cenZak,
            char aktualizacja_zam, string uwagi, char drukowanie_uwag, int nr_magazynu, bool zakoncz_pz, char rodzaj_pz, bool komis_przyjecie, bool aktualizacja_cenBazowych, out int dokpz_id, bool dostawaWTrakciePrzyjecia = false)
        {
            // On refusal dokpz_id is 0 and the result is an empty string, unlike the null strings
            // most other methods return. The optional dostawaWTrakciePrzyjecia is forwarded as the
            // last argument.
            dokpz_id = 0;
            if (!SprawdzAutoryzacje())
            {
                return "";
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            return objDostawa.UtworzCzesciowePZ(lista_pozidpzd, pzd_id, uzyt_id, sposob_podsumowania, aktualizacja_cenZak, aktualizacja_zam, uwagi, drukowanie_uwag,
                nr_magazynu, zakoncz_pz, rodzaj_pz, komis_przyjecie, aktualizacja_cenBazowych, out dokpz_id, dostawaWTrakciePrzyjecia);
        }

        [WebMethod]
        public int UtworzNowePzD(string[] pozycje, int kontr_id, DateTime dataTrans, int nr_waluty,
            decimal kurs, int nr_sposobu_platnosci, DateTime termin_platnosci, string uwagi, char drukowanie_uwag, int uzyt_id, string numer_fakDost,
            int id_tabeli_kursu, decimal wartosc, int sposob_podsumowania, char elektroniczny, int filia_id, char rodzaj_pz,
            bool zerowy_vat, bool fa_komis, bool wz_komis, bool kontrola_detalu, bool marza_narzut, string numerKsef, out string numerPzD)
        {
            // On refusal numerPzD is an empty string and the result is 0. The first method of the
            // next region uses null for the same out value.
            numerPzD = "";
            if (!SprawdzAutoryzacje())
            {
                return 0;
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            // pozycje arrives as a string array and is passed through; none of its entries is
            // parsed here.
            return objDostawa.UtworzNowePzD(pozycje, kontr_id, dataTrans, nr_waluty, kurs, nr_sposobu_platnosci,
             termin_platnosci, uwagi, drukowanie_uwag, uzyt_id, numer_fakDost,
             id_tabeli_kursu, wartosc, sposob_podsumowania, elektroniczny, filia_id, rodzaj_pz, zerowy_vat, fa_komis, wz_komis, kontrola_detalu, marza_narzut, numerKsef, out numerPzD);
        }

        [WebMethod]
        public string[] ZaladujSkasowaneBraki(DateTime data_skas_od, DateTime data_skas_do, int filia_id)
        {
            if (!SprawdzAutoryzacje())
            {
                // Both date bounds and filia_id are passed unchanged. Whether data_skas_od comes
                // before data_skas_do is not checked here.
                return null;
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            return objDostawa.ZaladujSkasowaneBraki(data_skas_od, data_skas_do, filia_id);
        }

        //aktualizacja dokumentu WZ dla zwrotu - podmiana magazynu
        [WebMethod]
        public bool ZmienMagazynNaNowymPustymWzD(int dokmag_id, int nr_mag_new)
        {
            if (!SprawdzAutoryzacje())
            {
                // Only dokmag_id and nr_mag_new are forwarded; false on refusal.
                return false;
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            return objDostawa.ZmienMagazynNaNowymPustymWzD(dokmag_id, nr_mag_new);
        }

        [WebMethod]
        public DataTable ZwrocDostawyDlaArtykulu(int art_id, int nr_magazynu)
        {
            // The comparison form of the check; null when refused.
            if (SprawdzAutoryzacje() == false)
                return null;
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            return objDostawa.ZwrocDostawyDlaArtykulu(art_id, nr_magazynu);
        }

        [WebMethod]
        public DataTable ZwrocBlokadyDostawy(int poz_id_pz)
        {
            // Lookup by poz_id_pz alone; null when refused.
            if (SprawdzAutoryzacje() == false)
                return null;
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            return objDostawa.ZwrocBlokadyDostawy(poz_id_pz);
        }

        [WebMethod]
        public DataTable ZwrocDostawcowOnLineStanCeny(int filia_id)
        {
            if (!SprawdzAutoryzacje())
            {
                // filia_id is the only input passed on; null on refusal.
                return null;
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            return objDostawa.ZwrocDostawcowOnLineStanCeny(filia_id);
        }

        [WebMethod]
        public void ZapiszMapowania(int kontrId, SelroTro.MotoDB.Dtos.DostawcaArtMapDto[] mapowanie)
        {
            // The mapping array is forwarded as one batch. A null or empty array is not rejected
            // here, and the void result gives the client no outcome.
            if (!SprawdzAutoryzacje())
            {
                return;
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            objDostawa.ZapiszMapowania(kontrId, mapowanie);
        }

        [WebMethod]
        public void ZapiszMapowaniePojedyncze(int kontrId, int artId, string symbol)
        {
            // ZapiszMapowaniePojedyncze and AktualizujMapowaniePojedyncze take identical
            // arguments. This layer does not look up existing mappings, so choosing between them
            // is left to the client.
            if (!SprawdzAutoryzacje())
            {
                return;
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            objDostawa.ZapiszMapowaniePojedyncze(kontrId, artId, symbol);
        }

        [WebMethod]
        public void AktualizujMapowaniePojedyncze(int kontrId, int artId, string symbol)
        {
            if (!SprawdzAutoryzacje())
            {
                return;
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            objDostawa.AktualizujMapowaniePojedyncze(kontrId, artId, symbol);
        }

        [WebMethod]
        public string ZwrocArtykulNaPodstawieSymbolu(int kontrId, string symbol)
        {
            if (!SprawdzAutoryzacje())
            {
                // Returns the string SVDostawa finds for the kontrId and symbol pair. Because
                // refusal also gives null, a null result can mean either case.
                return null;
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            return objDostawa.ZwrocArtykulNaPodstawieSymbolu(kontrId, symbol);
        }

        [WebMethod]
        public DataTable ZwrocDostawceMpf(int filiaId)
        {
            if (!SprawdzAutoryzacje())
            {
                // null on refusal; filiaId goes through unchanged.
                return null;
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            return objDostawa.ZwrocDostawceMpf(filiaId);
        }

        [WebMethod]
        public void AktualizujCenyPzw(string[] listaMotonet, decimal[] listaCen)
        {
            if (!SprawdzAutoryzacje())
            {
                // The two arrays are forwarded together, with no check here that their lengths
                // agree.
                return;
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            objDostawa.AktualizujCenyPzw(listaMotonet, listaCen);
        }

        [WebMethod]
        public string[] ZwrocPozycjeNaRw(int dokspId)
        {
            if (!SprawdzAutoryzacje())
            {
                // Returns a string array for dokspId, or null on refusal.
                return null;
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            return objDostawa.ZwrocPozycjeNaRw(dokspId);
        }

        #region Moto Factory

        [WebMethod]
        public int PrzyjmijPzDMotoFactory(string[] pozycje, int kontr_id, DateTime dataTrans, int nr_waluty,
            decimal kurs, int nr_sposobu_platnosci, DateTime termin_platnosci, string uwagi, char drukowanie_uwag,
            int uzyt_id, string numer_fakDost,
            int id_tabeli_kursu, decimal wartosc, int sposob_podsumowania, char elektroniczny, int filia_id,
            char rodzaj_pz, bool marza_narzut, out string numerPzD)
        {
            // numerPzD is null here on refusal, where UtworzNowePzD sets an empty string; the int
            // result is 0.
            numerPzD = null;
            if (!SprawdzAutoryzacje())
            {
                return 0;
            }
            SelroTro.MotoDB.SVDostawa objDostawa = new SelroTro.MotoDB.SVDostawa();
            return objDostawa.PrzyjmijPzDMotoFactory(pozycje, kontr_id, dataTrans, nr_waluty, kurs, nr_sposobu_platnosci,
                termin_platnosci, uwagi, drukowanie_uwag, uzyt_id, numer_fakDost,
                id_tabeli_kursu, wartosc, sposob_podsumowania, elektroniczny, filia_id, rodzaj_pz,
                marza_narzut, out numerPzD);
        }

        [WebMethod]
        public string UtworzCzesciowePZMotoFactory(int[] listaPozidpzd, int pzdId, int nrMagazynu, out int dokpzId)
        {
            // dokpzId starts at 0 and the result is null on refusal. Only the position ids, pzdId
            // and nrMagazynu are passed on.
            dokpzId = 0;
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // SVDostawa is named here without its namespace prefix and is resolved through the
            // using directives at the top.
            SelroTro.MotoDB.SVDostawa objDostawa = new SVDostawa();
            return objDostawa.UtworzCzesciowePZMotoFactory(listaPozidpzd, pzdId, nrMagazynu, out dokpzId);
        }
        #endregion

        /// <summary>
        ///  Metoda zwraca liste dostaw juz sparowanych oraz nie sparowanych
        ///  dla konrahenta (parametr kontrId) 
        ///  wybrany przez uzytkownika
        /// </summary>
        /// <param name="showOnlyNormalDelivery">true pokazuj tylko dostawe normalna
        ///  false - pokazuj dostawy niezaleznie czy normalne czy komisowe
        /// </param>
        /// <param name="showOnlyComissionDelivery"> true pokazuj tylko dostawe komisowa false - pokazuj dostawy niezaleznie czy normalne czy komisowe</param>
        /// <param name="contractorId"> dostawca ktory jest wybrany */</param>
        [WebMethod]
        public ClDokumentyPzdNaglowek[] GetUncheckedPzDDocumentsPerUser(int contractorId, int branchId, bool showOnlyComissionDelivery, bool showOnlyNormalDelivery)
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }

            // Both show-only flags are passed as given, so a call with both set to true is not
            // resolved at this layer.
            return new SVDostawa().GetUncheckedPzDDocumentsPerUser(contractorId, branchId, showOnlyComissionDelivery, showOnlyNormalDelivery);
        }

        /// <summary>
        /// Metoda zwraca liste wszystkich pozycji z dokumentu dostawy
        /// </summary>
        /// <param name="documentId"></param>
        /// <returns></returns>
        [WebMethod]
        public ClDokumentPzDPozycja[] GetAllPositionsOfPzDDocuments(int documentId, int nrMagazynu)
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }

            // Uses SVPozycje instead of SVDostawa; nrMagazynu is forwarded alongside documentId.
            return new SVPozycje().GetAllPositionsOfPzDDocuments(documentId, nrMagazynu);
        }

        [WebMethod]
        public void ZapiszDostawyDoSkanowania(int[] addItems, int[] removeItems)
        {
            if (!SprawdzAutoryzacje())
            {
                return;
            }

            // Both arrays go to SVDostawa in a single call, and null arrays are not replaced here.
            new SVDostawa().ZapiszDostawyDoSkanowania(addItems, removeItems);
        }

        [WebMethod]
        public int[] ZwrocAktualneDostawyDoSkanowaniaTerminal()
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }

            // Takes no arguments and returns an int array, or null when refused.
            return new SVDostawa().ZwrocAktualneDostawyDoSkanowaniaTerminal();
        }

        #region Cena bazowa
        [WebMethod]
        public void SetArticleBasePrice(int articleId, decimal basePrice)
        {
            if (!SprawdzAutoryzacje())
            {
                return;
            }

            // The repository write runs only after the check passes; basePrice is not
            // range-checked here.
            BasePriceCommandRepository repo = new BasePriceCommandRepository();
            repo.SetArticleBasePrice(articleId, basePrice);
        }

        [WebMethod]
        public void SetDeliveryNotePositionBasePrice(DeliveryPositionBasePriceDto deliveryPositionBasePriceDto)
        {
            if (!SprawdzAutoryzacje())
            {
                return;
            }

            // The whole DTO is handed to BasePriceCommandRepository exactly as received.
            BasePriceCommandRepository repo = new BasePriceCommandRepository();
            repo.SetDeliveryNotePositionBasePrice(deliveryPositionBasePriceDto);
        }

        [WebMethod]
        public void SetArticleBasePriceFromDeliveryNotePosition(int deliveryNoteId)
        {
            if (!SprawdzAutoryzacje())
            {
                return;
            }

            // A write keyed by deliveryNoteId; being void, it tells the client nothing about the
            // outcome.
            BasePriceCommandRepository repo = new BasePriceCommandRepository();
            repo.SetArticleBasePriceFromDeliveryNotePosition(deliveryNoteId);
        }

        [WebMethod]
        public decimal GetBasePrice(int articleId)
        {
            if (!SprawdzAutoryzacje())
            {
                // A refused call returns 0, which cannot be told apart from a stored base price of
                // zero.
                return 0;
            }

            BasePriceQueryRepository repo = new BasePriceQueryRepository();
            return repo.GetBasePrice(articleId);
        }

        [WebMethod]
        public decimal GetBasePriceFromDeliveryNoteArticle(int articleId)
        {
            if (!SprawdzAutoryzacje())
            {
                // Follows the same 0-on-refusal rule as GetBasePrice, with the same ambiguity.
                return 0;
            }

            BasePriceQueryRepository repo = new BasePriceQueryRepository();
            return repo.GetBasePriceFromDeliveryNoteArticle(articleId);
        }

        [WebMethod]
        public List<DeliveryPositionBasePriceDto> GetAllBasePriceFromDeliveryNote(int deliveryNoteId)
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }

            BasePriceQueryRepository repo = new BasePriceQueryRepository();
            // ToList copies the repository result into a List so the declared List return type is
            // met.
            return repo.GetAllBasePriceFromDeliveryNote(deliveryNoteId).ToList();
        }

        #endregion

        [WebMethod]
        public void UstawStatusSkanowanieZbiorczeDostaw(int dokstId)
        {
            if (!SprawdzAutoryzacje())
            {
                return;
            }
            SVDostawa svDostawa = new SVDostawa();
            // dokstId is passed to SVDostawa unchanged; the void result carries no status back.
            svDostawa.UstawStatusSkanowanieZbiorczeDostaw(dokstId);
        }

        [WebMethod]
        public void UtworzPzPwM(int dokDost_id, int uzyt_id, string nazwaPC, int sposobPodsumowania, int nrMagazynu, int filiaId, bool tworzZrodlo)
        {
            if (!SprawdzAutoryzacje())
            {
                return;
            }
            // MaterialMovemenWithDeliveryCheckingMode.UtworzPz does the work; all seven arguments,
            // including tworzZrodlo, pass through.
            MaterialMovemenWithDeliveryCheckingMode mvm = new MaterialMovemenWithDeliveryCheckingMode();
            mvm.UtworzPz(dokDost_id, uzyt_id, nazwaPC, sposobPodsumowania, nrMagazynu, filiaId, tworzZrodlo);
        }

        [WebMethod()]
        public DocumentZDLinkedRegeneration[] ZwrocDaneDokumentuZDOrazPowiazanejRegeneracji(int id)
        {
            if (!SprawdzAutoryzacje())
            {
                // A refused call returns an empty array, not null, so clients can iterate the
                // result without a null check.
                return new DocumentZDLinkedRegeneration[0];
            }
            var objCls = new SVPozycje();

            return objCls.ZwrocDaneDokumentuZDOrazPowiazanejRegeneracji(id);
        }


        // INBOUND ManagementHistory

        [WebMethod()]
        public int SaveInboundHistory(InboundSupply positions)
        {
            if (!SprawdzAutoryzacje())
            {
                // 0 on refusal; otherwise the int from InboundService.SaveInHistory is returned.
                return 0;
            }
            return new InboundService().SaveInHistory(positions);
        }

        [WebMethod()]
        public void UpdateInboundHistory(InboundSupply document)
        {
            if (!SprawdzAutoryzacje())
            {
                // Void, so a refused update and a completed one look the same to the client.
                return;
            }
            new InboundService().UpdateHistory(document);
        }

        [WebMethod()]
        public List<DocumentPosition> GetInboundedPositions(List<int> positions)
        {
            if (!SprawdzAutoryzacje())
            {
                // An empty list is returned on refusal, the same shape as an empty result from
                // GetOnStockPositions.
                return new List<DocumentPosition>();
            }
            return new InboundService().GetOnStockPositions(positions);

        }

        [WebMethod()]
        public bool IsDocumentConfirmed(string documentNumber)
        {
            if (!SprawdzAutoryzacje())
            {
                // false on refusal, the same value returned for a document that is not confirmed,
                // so callers cannot tell the two apart.
                return false;
            }
            return new InboundService().IsDocumentConfirmed(documentNumber);
        }

        [WebMethod()]
        public InboundSupply GetSinglePostionByPositionID(InboundSupply doc)
        {
            if (!SprawdzAutoryzacje())
            {
                // A refused call returns a fresh InboundSupply with default field values rather
                // than null.
                return new InboundSupply();
            }
            return new InboundService().GetSinglePostionByPositionID(doc);
        }

        [WebMethod()]
        public List<InboundSupply> LoadInboundSupplies(List<InboundSupply> positions)
        {
            if (!SprawdzAutoryzacje())
            {
                // An empty list on refusal; otherwise the list from
                // InboundService.LoadInboundSupplies.
                return new List<InboundSupply>();
            }
            return new InboundService().LoadInboundSupplies(positions);
        }

        [WebMethod()]
        public void ConfirmDeliverySaveExternalEndpoint(string json, int contractorID, int branchId)
        {
            if (!SprawdzAutoryzacje())
            {
                return;
            }
            // The json string is handed to SaveEndpoints unparsed. The service is used through its
            // interface IConfirmDeliveryOnlineService.
            IConfirmDeliveryOnlineService svc = new ConfirmDeliveryOnlineService();
            svc.SaveEndpoints(json, contractorID, branchId);
        }

        [WebMethod()]
        public string ConfirmDeliveryGetEndpoints(int contractorid, int branchId)
        {
            if (!SprawdzAutoryzacje())
            {
                // Returns the string from GetEndpoints for the contractor and branch pair, or null
                // on refusal.
                return null;
            }
            IConfirmDeliveryOnlineService svc = new ConfirmDeliveryOnlineService();
            return svc.GetEndpoints(contractorid, branchId);
        }

        [WebMethod()]
        public List<InventoryVerificationBranch> GetBranches()
        {
            if (!SprawdzAutoryzacje())
            {
                // null, not an empty list, is returned on refusal, unlike the inbound methods
                // above.
                return null;
            }
            AdditionalOptions objCls = new AdditionalOptions();
            return objCls.GetAllBranches();
        }

        #region LOGISTIC MIN

        [WebMethod()]
        public MinLogicResponse CheckLogiticsMinimum(MinLogicInput input)
        {
            if (!SprawdzAutoryzacje())
            {
                // Refusal maps to the NotPossible member of MinLogicResponse rather than to null.
                return MinLogicResponse.NotPossible;
            }

            // The three collaborators are created for this call and passed to LogisticMinService
            // through its constructor. Its CheckLogisticMinimum then produces the result for
            // input.
            var handler = new MLContractorHandler();
            var validator = new ContractorValidatorService();
            var mlDocService = new MLDocumentsHandler();

            var mlService = new LogisticMinService(handler, validator, mlDocService);
            return mlService.CheckLogisticMinimum(input);
        }

        [WebMethod()]
        public void UpdateDocumentExpectedShippingDate(List<ShipmentDateDetails> expectedDateDetails)
        {
            if (!SprawdzAutoryzacje())
            {
                return;
            }

            // DocumentShipmentsHandler receives a new MLContractorHandler, and the list of date
            // details is passed through unchanged.
            var handler = new MLContractorHandler();
            var svc = new DocumentShipmentsHandler(handler);
            svc.UpdateShipmentExpectedDate(expectedDateDetails);
        }

        [WebMethod()]
        public DateTime GenerateExpectedShipmentDate(int selectedItem, int contractorId, DateTime selectedDate)
        {
            if (!SprawdzAutoryzacje())
            {
                // DateTime.MinValue stands for a refused call, because DateTime cannot be null.
                return DateTime.MinValue;
            }

            // Same handler construction as in UpdateDocumentExpectedShippingDate. selectedItem,
            // contractorId and selectedDate are forwarded as given.
            var handler = new MLContractorHandler();
            var svc = new DocumentShipmentsHandler(handler);
            return svc.GenerateExpectedShipmentDate(selectedItem, contractorId, selectedDate);
        }

        #endregion
    }
}

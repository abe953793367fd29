/*
 * Exposes position-level operations on warehouse and sales documents as ASMX SOAP web methods.
 * Each method is a thin gate in front of SVPozycje, or in one case ContestService. Every method
 * first calls the inherited SprawdzAutoryzacje, and only when it returns true does it create a new
 * service object and forward its arguments unchanged. No state is shared between requests or
 * between methods. A refused call ends in one of three ways, depending on the method: a sentinel
 * return (null, false, 0 or -1), a silent return from a void method, or a thrown
 * AuthenticationException.
 */
using System;
using System.Security.Cryptography;
using System.Web;
using System.Web.Services;
using System.Security.Principal;
using System.Data;
using System.Collections.Generic;
using SelroTro.MotoCls;
using SelroTro.MotoCls.Pozycje;
using SelroTro.MotoCls.HistoriaPozycji;
using SelroTro.MotoDB;
using PBR.Contest.API;
using SelroTro.MotoDB.Dtos;
using SelroTro.Ogolne.Dto;
using SelroTro.Ogolne.Dto.Pozycja;
using SelroTro.Ogolne.Dto.ZwrotyPH;
using SelroTro.Ogolne;
using SelroTro.ProfiBiznesWS;

namespace SelroTro.ProfiBiznesWS
{
    /// <summary>
    /// Sets the XML namespace that qualifies this service's SOAP messages and WSDL; generated
    /// client proxies embed it, so changing it breaks existing callers. The class keeps no fields
    /// and relies on SprawdzAutoryzacje from WSBazowy for the gate used in every method.
    /// </summary>
    [WebService(Namespace = "http://vendor.example/")]
    public class WSPozycje : WSBazowy
    {

        /// <summary>
        /// Ładuje pozycje dostawcy które nie zostały jeszcze przypisane do żadnego PZ-tu
        /// </summary>
        [WebMethod]
        public DataTable ZaladujPozycjeOczekujace(int kontr_id, int filia_id)
        {
            // On refusal the method returns null before SVPozycje is even constructed, so nothing
            // behind this layer runs for a refused call.
            if (!SprawdzAutoryzacje()) return null;
            // A fresh SVPozycje is made per call, here and in every method below, so no instance
            // state carries over from one request to the next.
            SVPozycje pozycje = new SVPozycje();
            return pozycje.ZaladujPozycjeOczekujace(kontr_id, filia_id);
        }

        /// <summary>
        /// Ładuje pozycje z dokumentu
        /// </summary>
        [WebMethod]
        public DataTable ZwrocPozycjeDokumentuDostawy(int dok_id, int poz_id_dost, bool komis)
        {
            if (!SprawdzAutoryzacje()) return null;
            SVPozycje pozycje = new SVPozycje();
            // Passes false as the fourth argument; ZwrocPozycjeDokumentuDostawyTylkoPzd further
            // down calls this same SVPozycje method with true, so the two web methods differ only
            // in that flag.
            return pozycje.ZwrocPozycjeDokumentuDostawy(dok_id, poz_id_dost, komis, false);
        }

        /// <summary>
        /// zwraca pozycje dokumentu zwrotu
        /// </summary>
        [WebMethod]
        public DataTable ZwrocPozycjeDokumentuZwrotu(int dok_id)
        {
            if (!SprawdzAutoryzacje()) return null;
            SVPozycje pozycje = new SVPozycje();
            return pozycje.ZwrocPozycjeDokumentuZwrotu(dok_id);
        }

        /// <summary>
        /// zwraca pozycje dokumentu zwrotu dla potrzeb tworzenia zd
        /// </summary>
        [WebMethod]
        public DataTable ZwrocPozycjeDokumentuZwrotuTowrzenieZD(int[] dok_id)
        {
            // Takes a whole array of document ids and hands it over in a single call, unlike
            // ZwrocPozycjeDokumentuZwrotu above, which takes one id.
            if (!SprawdzAutoryzacje()) return null;
            SVPozycje pozycje = new SVPozycje();
            return pozycje.ZwrocPozycjeDokumentuZwrotuTowrzenieZD(dok_id);
        }

        /// <summary>
        /// Zwraca Status dla PHZwrotów dla pozycjiDokumentu
        /// </summary>
        [WebMethod]
        public string PobierzStatusDlaPozycjiPHZwroty(int pozId)
        {
            // The result is a string, so a refused call yields null instead of a status text.
            if (!SprawdzAutoryzacje()) return null;
            SVPozycje pozycje = new SVPozycje();
            return pozycje.PobierzStatusDlaPozycjiPHZwroty(pozId);
        }

        /// <summary>
        /// Zwraca ilość artykułu w dostawie
        /// </summary>
        [WebMethod]
        public int SprawdzIloscWDostawie(int pozId)
        {
            // Refusal returns 0, the same value a real quantity of zero would give, so the result
            // alone does not show whether the check passed.
            if (!SprawdzAutoryzacje()) return 0;
            SVPozycje pozycje = new SVPozycje();
            return pozycje.SprawdzIloscWDostawie(pozId);
        }

        /// <summary>
        /// Zmienia docelowość pozycji
        /// </summary>
        [WebMethod]
        public bool ZmienDocelowoPozycji(string[] lista_poz, int dok_id, string rodzaj, int uzyt_id)
        {
            // lista_poz is typed as strings and passed through unchanged; this layer does no
            // conversion or validation of the ids.
            if (!SprawdzAutoryzacje()) return false;
            SVPozycje pozycje = new SVPozycje();
            return pozycje.ZmienDocelowoPozycji(lista_poz, dok_id, rodzaj, uzyt_id);
        }

        [WebMethod]
        public bool UsunPozycjeOczekujaca(int poz_id, int uzyt_id, int sposob_podsumowania, int filia_id)
        {
            // uzyt_id comes from the request arguments, not from the authorization check, and is
            // handed on to SVPozycje as the client sent it.
            if (!SprawdzAutoryzacje()) return false;
            SVPozycje pozycje = new SVPozycje();
            return pozycje.UsunPozycjeOczekujaca(poz_id, uzyt_id, sposob_podsumowania, filia_id);
        }

        [WebMethod]
        public DataTable ZwrocPozycjePozostaleNaPZ(int dokmag_id)
        {
            if (!SprawdzAutoryzacje()) return null;
            SVPozycje pozycje = new SVPozycje();
            return pozycje.ZwrocPozycjePozostaleNaPZ(dokmag_id);

        }

        [WebMethod]
        public String StworzPozycjeMM(int doksp_id, int art_id, int nr_magazynu, decimal ilosc, decimal cena, int nr_stawki_vat, int uzyt_id, int sposob_podsumowania)
        {
            // The string produced by SVPozycje is returned as is; null here means the
            // authorization check failed.
            if (!SprawdzAutoryzacje()) return null;
            SVPozycje pozycje = new SVPozycje();
            return pozycje.StworzPozycjeMM(doksp_id, art_id, nr_magazynu, ilosc, cena, nr_stawki_vat, uzyt_id, sposob_podsumowania);
        }

        [WebMethod]
        public bool UsunPozycjeMM(string[] listaPozycji, int nr_magazynu)
        {
            if (!SprawdzAutoryzacje()) return false;
            SVPozycje pozycje = new SVPozycje();
            return pozycje.UsunPozycjeMM(listaPozycji, nr_magazynu);
        }

        /// <summary>
        /// poz_id is a ref parameter: its value goes in, SVPozycje can overwrite it, and ASMX sends
        /// the final value back to the client in the SOAP response alongside the bool result.
        /// </summary>
        [WebMethod]
        public bool EdytujPozycjeMM(int doksp_id, ref int poz_id, int art_id, int nr_magazynu, decimal ilosc_przed, decimal ilosc_po, decimal cena, int nr_stawki_vat, int uzyt_id)
        {
            // On refusal the incoming poz_id is echoed back unchanged together with false.
            if (!SprawdzAutoryzacje()) return false;
            SVPozycje pozycje = new SVPozycje();
            return pozycje.EdytujPozycjeMM(doksp_id, ref poz_id, art_id, nr_magazynu, ilosc_przed, ilosc_po, cena, nr_stawki_vat, uzyt_id);
        }

        [WebMethod]
        public DataTable ZaladujPozycje(int poz_id)
        {
            if (!SprawdzAutoryzacje()) return null;
            SVPozycje pozycje = new SVPozycje();
            return pozycje.ZaladujPozycje(poz_id);
        }

        [WebMethod()]
        public int UpdatePozycjiNaWz(int poz_id, decimal cena, decimal vat, decimal rabat, decimal ilosc, String nazwa, char sztywna_cena, char docelowo, int uzyt_id, int sposob_podsumowania, int filia_id, bool automat, out LokalizacjaZwroty[] listaLokalizacjaZwrot)
        {
            // An out parameter must be assigned on every path before the method returns, so it is
            // set to null first; that null is what the client receives when authorization fails.
            listaLokalizacjaZwrot = null;
            // -1 marks refusal in the int result.
            if (!SprawdzAutoryzacje()) return -1;
            SVPozycje pozycje = new SVPozycje();
            // The out parameter already holds null, so it can be passed on as ref; whatever array
            // SVPozycje stores in it becomes the listaLokalizacjaZwrot returned to the client.
            return pozycje.UpdatePozycjiNaWz(poz_id, cena, vat, rabat, ilosc, nazwa, sztywna_cena, docelowo, uzyt_id, sposob_podsumowania, filia_id, automat, ref listaLokalizacjaZwrot);
        }

        [WebMethod()]
        public bool ZwrocCeneIloscPoKorektach(int poz_id, bool ostatnia, out decimal cena, out decimal ilosc)
        {
            // Both outs are set to -1 before the check, so a refused call returns false with cena
            // = -1 and ilosc = -1. These values also stay in place if SVPozycje leaves the refs
            // untouched.
            ilosc = -1;
            cena = -1;
            if (!SprawdzAutoryzacje()) return false;
            SVPozycje dok = new SVPozycje();
            // The second argument is always -1 from this endpoint, and ostatnia moves to the last
            // position after the two refs, unlike its place in this web method's own signature.
            return dok.ZwrocCeneIloscPoKorektach(poz_id, -1, ref cena, ref ilosc, ostatnia);
        }

        [WebMethod()]
        public bool UsunPozycjeKorekty(int doksp_id, int poz_id, int reg_id, int uzyt_id, int sposob_podsumowania, int filia_id)
        {
            if (!SprawdzAutoryzacje()) return false;
            SVPozycje dok = new SVPozycje();
            return dok.UsunPozycjeKorekty(doksp_id, poz_id, reg_id, uzyt_id, sposob_podsumowania, filia_id);
        }

        [WebMethod()]
        public DataTable ZaladujWszystkiePozycjeKontrahenta(int kontr_id, string rodzaj, int filia_id)
        {
            if (!SprawdzAutoryzacje()) return null;
            SVPozycje dok = new SVPozycje();
            return dok.ZaladujWszystkiePozycjeKontrahenta(kontr_id, rodzaj, filia_id);
        }

        /// <summary>
        /// Here the position ids arrive as an int array, whereas ZmienDocelowoPozycji and
        /// UsunPozycjeMM take string arrays.
        /// </summary>
        [WebMethod()]
        public bool OdepnijPozycjeOdDokSp(int[] lista_poz, int sposob_podsumowania, int uzyt_id)
        {
            if (!SprawdzAutoryzacje()) return false;
            SVPozycje dok = new SVPozycje();
            return dok.OdepnijPozycjeOdDokSp(lista_poz, sposob_podsumowania, uzyt_id);
        }

        [WebMethod()]
        public DataTable ZaladujZrodlaWszystkichPozycjiKontrahenta(int kontr_id, string rodzaj, int filia_id)
        {
            if (!SprawdzAutoryzacje()) return null;
            SVPozycje dok = new SVPozycje();
            return dok.ZaladujZrodlaWszystkichPozycjiKontrahenta(kontr_id, rodzaj, filia_id);
        }

        [WebMethod()]
        public DataTable ZaladujZrodlaPozycjiDokumentu(int dokmag_id)
        {
            if (!SprawdzAutoryzacje()) return null;
            SVPozycje dok = new SVPozycje();
            return dok.ZaladujZrodlaPozycjiDokumentu(dokmag_id);
        }

        [WebMethod()]
        public int EdytujRZOczek(int poz_id, string uwagi, decimal ilosc, decimal cena, decimal rabat, char docel, String nazwa, bool specjalna, int uzyt_id, string sztywna_cena, char niezwracalny)
        {
            // Returns -1 on refusal. sztywna_cena is a string here, while UpdatePozycjiNaWz and
            // EdytujPozycjeRezerwacji take it as a char; it is forwarded without conversion.
            if (!SprawdzAutoryzacje()) return -1;
            SVPozycje poz = new SVPozycje();
            return poz.EdytujRZOczek(poz_id, uwagi, ilosc, cena, rabat, docel, nazwa, specjalna, uzyt_id, sztywna_cena, niezwracalny);
        }

        /// <summary>
        /// Zwraca wartość towarów bez przypisanych pozycji dokumentów źródłowych
        /// </summary>
        /// <param name="kontr_id">id dostawcy</param>
        /// <param name="filia_id">Id filii</param>
        [WebMethod()]
        public DataTable WartoscNieprzypisanychPozycji(int kontr_id, int filia_id)
        {
            if (!SprawdzAutoryzacje()) return null;
            // SVPozycje is constructed inline and its table returned directly; this behaves the
            // same as the two-line form used above.
            return new SVPozycje().WartoscNieprzypisanychPozycji(kontr_id, filia_id);
        }

        [WebMethod]
        public bool EdytujPozycjeRezerwacji(int poz_id, decimal cena, decimal rabat, char docelowo, string nazwa, char sztywna_cena, int uzyt_id, int sposob_podsumowania, bool lada)
        {
            if (!SprawdzAutoryzacje()) return false;
            return new SVPozycje().EdytujPozycjeRezerwacji(poz_id, cena, rabat, docelowo, nazwa, sztywna_cena, uzyt_id, sposob_podsumowania, lada);
        }
        [WebMethod]
        public bool EdytujPozycjeRezerwacjiMulti(String[] lista_poz_id, char docelowo, char sztywna_cena, int uzyt_id, int sposob_podsumowania)
        {
            if (!SprawdzAutoryzacje()) return false;
            // Takes only docelowo, sztywna_cena and the summary mode alongside a string id list,
            // with no price, discount or name, unlike the single-position EdytujPozycjeRezerwacji.
            return new SVPozycje().EdytujPozycjeRezerwacjiMulti(lista_poz_id, docelowo, sztywna_cena, uzyt_id, sposob_podsumowania);
        }

        [WebMethod()]
        public bool UpdatePozycjiNaProformiePlus(int poz_id, decimal cena, decimal vat, decimal rabat, decimal ilosc, String nazwa, int uzyt_id, int sposob_podsumowania, int filia_id, char sztywna_cena)
        {
            if (!SprawdzAutoryzacje()) return false;
            SVPozycje pozycje = new SVPozycje();
            return pozycje.UpdatePozycjiNaProformiePlus(poz_id, cena, vat, rabat, ilosc, nazwa, uzyt_id, sposob_podsumowania, filia_id, sztywna_cena);
        }

        [WebMethod]
        public bool RozdzielPozycje(int poz_id, decimal stara_ilosc, decimal nowa_ilosc, decimal cena, decimal stawka_vat, decimal rabat, String nazwa, char sztywna_cena, char docelowo, int sposob_podsumowania, int uzyt_id, int filia_id)
        {
            // Both the old and the new quantity are forwarded to SVPozycje; this layer checks
            // neither their relation nor their sign.
            if (!SprawdzAutoryzacje()) return false;
            SVPozycje pozycje = new SVPozycje();
            return pozycje.RozdzielPozycje(poz_id, stara_ilosc, nowa_ilosc, cena, stawka_vat, rabat, nazwa, sztywna_cena, docelowo, sposob_podsumowania, uzyt_id, filia_id);
        }

        /// <summary>
        /// Zwraca skasowane pozycje 
        /// </summary>
        [WebMethod]
        public DataTable ZaladujSkasowanePozycjeWZ(DateTime dataod, DateTime datado)
        {
            // The date range is forwarded as sent; nothing here checks that dataod comes before
            // datado.
            if (!SprawdzAutoryzacje()) return null;
            return new SVPozycje().ZaladujSkasowanePozycjeWZ(dataod, datado);
        }
        /// <summary>
        /// Zwraca skasowane pozycje z PDF417 i Logo 
        /// </summary>
        [WebMethod]
        public DataTable ZaladujSkasowanePozycjeWzSkanowane(DateTime dataod, DateTime datado)
        {
            if (!SprawdzAutoryzacje()) return null;
            // Runs the same date-range query shape as ZaladujSkasowanePozycjeWZ but is routed to a
            // separate SVPozycje method.
            return new SVPozycje().ZaladujSkasowanePozycjeWzSkanowane(dataod, datado);
        }

        [WebMethod]
        public DataTable ZaladujPozycjeKaucji(int dokmag_id)
        {
            if (!SprawdzAutoryzacje()) return null;
            return new SVPozycje().ZaladujPozycjeKaucji(dokmag_id);
        }

        [WebMethod]
        public DtoZrodloSprzedazy[] ZnajdzZrodloSprzedazy(int poz_id)
        {
            if (!SprawdzAutoryzacje()) return null;
            var obj = new SVPozycje();
            return obj.ZnajdzZrodloSprzedazy(poz_id);
        }

        [WebMethod]
        public List<PositionSourceDto> SprawdzPrzypisanieZrodla(int dokspId)
        {
            // Returns a generic List, which ASMX serializes as a plain array in the WSDL, so
            // clients see an array type.
            if (!SprawdzAutoryzacje()) return null;
            var obj = new SVPozycje();
            return obj.SprawdzPrzypisanieZrodla(dokspId);
        }

        [WebMethod]
        public List<PositionSourceDto> ZnajdzPrzypisanieZrodla(List<PositionSourceDto> pozycje)
        {
            if (!SprawdzAutoryzacje()) return null;
            var obj = new SVPozycje();
            return obj.ZnajdzPrzypisanieZrodla(pozycje);
        }

        [WebMethod]
        public List<PositionSourceDto> ZnajdzPozycjeNieprzypisaneDoZrodla()
        {
            // Takes no arguments, but the authorization check still comes first.
            if (!SprawdzAutoryzacje()) return null;
            var obj = new SVPozycje();
            return obj.ZnajdzPozycjeNieprzypisaneDoZrodla();
        }

        [WebMethod]
        public string[] HistoriaPozycji(int poz_id, out DataSet dsInne)
        {
            // As with the other out parameters, dsInne gets null before the check, so a refused
            // call returns null for both the array and the DataSet.
            dsInne = null;
            if (!SprawdzAutoryzacje()) return null;
            var obj = new SVPozycje();
            // dsInne is passed as ref, and whatever DataSet SVPozycje places in it is returned to
            // the client as the out value.
            return obj.HistoriaPozycji(poz_id, ref dsInne);
        }

        [WebMethod]
        public void ZapiszUwagiPozycji(int poz_id, string uwagi)
        {
            // This is a void method, so refusal just returns. The client gets a normal empty
            // response and cannot tell that uwagi was not saved.
            if (!SprawdzAutoryzacje()) return;
            var obj = new SVPozycje();
            obj.ZapiszUwagiPozycji(poz_id, uwagi);
        }

        [WebMethod]
        public bool CzyJestKorekta(int poz_id)
        {
            if (!SprawdzAutoryzacje()) return false;
            var obj = new SVPozycje();
            return obj.CzyJestKorekta(poz_id);
        }

        [WebMethod]
        public int OdczytajPowiazanieZDostawa(int poz_id)
        {
            // 0 on refusal, the same as any zero result from SVPozycje.
            if (!SprawdzAutoryzacje()) return 0;
            var obj = new SVPozycje();
            return obj.OdczytajPowiazanieZDostawa(poz_id);
        }

        [WebMethod]
        public bool SprawdzCzyPozycjaZeskanowana(int poz_id)
        {
            if (!SprawdzAutoryzacje()) return false;
            return new SVPozycje().SprawdzCzyPozycjaZeskanowana(poz_id);
        }

        [WebMethod]
        public DtoHistoriaSkanowaniaWydania[] ZwrocHistorieSkanowania(Int32 pozId)
        {
            if (!SprawdzAutoryzacje()) return null;
            var obj = new SVPozycje();
            return obj.ZwrocHistorieSkanowania(pozId);
        }

        [WebMethod]
        public string ZwrocNumerLp(int pozId)
        {
            if (!SprawdzAutoryzacje()) return null;
            var obj = new SVPozycje();
            return obj.ZwrocNumerLp(pozId);
        }

        [WebMethod]
        public DataTable ZwrocPozycjeDokumentuDostawyTylkoPzd(int dok_id, int poz_id_dost, bool komis)
        {
            if (!SprawdzAutoryzacje()) return null;
            SVPozycje pozycje = new SVPozycje();
            // Calls the same SVPozycje method as ZwrocPozycjeDokumentuDostawy, with the last flag
            // set to true instead of false.
            return pozycje.ZwrocPozycjeDokumentuDostawy(dok_id, poz_id_dost, komis, true);
        }

        [WebMethod]
        public HistoriaSkanowaniaWzDto ZwrocHistorieSkanowaniaWz(int poz_id)
        {
            if (!SprawdzAutoryzacje()) return null;
            var obj = new SVPozycje();
            return obj.ZwrocHistorieSkanowaniaWz(poz_id);
        }

        [WebMethod]
        public Result AktualizujPowiazaniePozycjiZDostawaIAktualizujMarze(
            int pozycjaId,
            int? pozycjaDostawyId,
            int userId
            )
        {
            if (!SprawdzAutoryzacje())
            {
                // From here down to the price correction methods, refusal throws instead of
                // returning a sentinel; ASMX turns the exception into a SOAP fault, so the client
                // sees an error rather than a default value.
                throw new System.Security.Authentication.AuthenticationException();
            }

            var obj = new SVPozycje();
            // pozycjaDostawyId is nullable, and a null sent by the client reaches SVPozycje
            // unchanged.
            return obj.AktualizujPowiazaniePozycjiZDostawaIAktualizujMarze(pozycjaId, pozycjaDostawyId, userId);
        }

        [WebMethod]
        public void AktualizujPowiazaniePozycjiZDostawa(
            int pozycjaId,
            int? pozycjaDostawyId,
            int userId
            )
        {
            if (!SprawdzAutoryzacje())
            {
                throw new System.Security.Authentication.AuthenticationException();
            }

            var obj = new SVPozycje();
            // Takes the same arguments as the method above but calls the variant without margin
            // update and returns nothing; the client learns of a refused call only through the
            // exception.
            obj.AktualizujPowiazaniePozycjiZDostawa(pozycjaId, pozycjaDostawyId, userId);
        }

        [WebMethod]
        public void AktualizujMarze(
             int pozycjaId,
            int? pozycjaDostawyId
            )
        {
            if (!SprawdzAutoryzacje())
            {
                throw new System.Security.Authentication.AuthenticationException();
            }

            var obj = new SVPozycje();
            // Takes no user id, unlike the two methods above, so only the position and the
            // optional delivery position are passed on.
            obj.AktualizujMarze(pozycjaId, pozycjaDostawyId);
        }
        /// <summary>
        /// Zwraca numer dokumentu źródła sprzedaży dla pozycji dokumentu sprzedaży
        /// </summary>
        /// <param name="idPozycji">Id pozycji dokumentu sprzedaży</param>
        [WebMethod]
        public string ZwrocNumerDokumentuZrodlaSprzedazyPozycji(int idPozycji)
        {
            if (!SprawdzAutoryzacje())
            {
                throw new System.Security.Authentication.AuthenticationException();
            }
            // Returns the string from SVPozycje directly; because refusal throws, null never
            // signals an authorization failure here.
            return new SVPozycje().ZwrocNumerDokumentuZrodlaSprzedazyPozycji(idPozycji);
        }

        [WebMethod]
        public decimal QueryEntryPurchasePrice(
             int entryId
            )
        {
            if (!SprawdzAutoryzacje())
            {
                throw new System.Security.Authentication.AuthenticationException();
            }
            var obj = new SVPozycje();
            // Because refusal throws, no sentinel price is ever returned; any decimal the client
            // receives comes from SVPozycje.
            return obj.QueryEntryPurchasePrice(entryId);
        }

        [WebMethod]

        public decimal QueryGoodsReceiptEntryPurchasePrice(
            int goodsReceiptEntryId
            )
        {
            if (!SprawdzAutoryzacje())
            {
                throw new System.Security.Authentication.AuthenticationException();
            }
            var obj = new SVPozycje();
            return obj.QueryGoodsReceiptEntryPurchasePrice(goodsReceiptEntryId);
        }

        [WebMethod]
        public EntryCorrectionDto CorrectEntryQuantity(
            int correctionDocumentId,
            int correctedDocumentId,
            int correctedEntryId,
            decimal quantity,
            bool recalculateExchangeRate,
            int userId
            )
        {
            if (!SprawdzAutoryzacje())
            {
                throw new System.Security.Authentication.AuthenticationException();
            }

            var positionServiceApi = new SVPozycje();
            // The raw userId is wrapped in a SimpleCurrentUserProvider, which is the form
            // CorrectEntryQuantity expects instead of a bare int.
            return positionServiceApi.CorrectEntryQuantity(
                correctionDocumentId,
                correctedDocumentId,
                correctedEntryId,
                quantity,
                recalculateExchangeRate,
                new Ogolne.Abstractions.Uzytkownik.SimpleCurrentUserProvider(userId)
                );
        }

        [WebMethod]
        public EntryCorrectionDto CorrectEntryPrice(
            int correctionDocumentId,
            int correctedDocumentId,
            int correctedEntryId,
            decimal price,
            bool recalculateExchangeRate,
            int userId)
        {
            if (!SprawdzAutoryzacje())
            {
                throw new System.Security.Authentication.AuthenticationException();
            }

            var positionServiceApi = new SVPozycje();
            // Mirrors CorrectEntryQuantity, with price in place of quantity, and wraps userId in
            // the same way.
            return positionServiceApi.CorrectEntryPrice(
                correctionDocumentId,
                correctedDocumentId,
                correctedEntryId,
                price,
                recalculateExchangeRate,
                new Ogolne.Abstractions.Uzytkownik.SimpleCurrentUserProvider(userId)
                );
        }

        [WebMethod]
        public bool SprawdzCzyPozycjaJestArtykulemMotoProfitu(int idPozycji)
        {
            if (!SprawdzAutoryzacje())
            {
                // This method goes back to returning false on refusal, so false can mean either a
                // failed check or a negative answer from SVPozycje; the same holds for the three
                // similar checks below.
                return false;
            }
            return new SVPozycje().SprawdzCzyPozycjaJestArtykulemMotoProfitu(idPozycji);
        }

        [WebMethod]
        public int GetPositonForReg(int pozId)
        {
            // 0 on refusal.
            if (!SprawdzAutoryzacje()) return 0;
            SVPozycje pozycje = new SVPozycje();
            return pozycje.GetPositonForReg(pozId);
        }

        [WebMethod]
        public bool SprawdzCzyPozycjaJestArtykulemWyprzedazy(int idPozycji)
        {
            if (!SprawdzAutoryzacje())
            {
                return false;
            }

            return new SVPozycje().SprawdzCzyPozycjaJestArtykulemWyprzedazy(idPozycji);
        }

        [WebMethod]
        public bool SprawdzCzyPozycjaJestArtykulemNZW(int idPozycji)
        {
            if (!SprawdzAutoryzacje())
            {
                return false;
            }

            return new SVPozycje().SprawdzCzyPozycjaJestArtykulemNZW(idPozycji);
        }

        [WebMethod]
        public bool SprawdzCzyPozycjaJestArtykulemEkoProfitu(int idPozycji)
        {
            if (!SprawdzAutoryzacje())
            {
                return false;
            }

            return new SVPozycje().SprawdzCzyPozycjaJestArtykulemEkoProfitu(idPozycji);
        }

        ///
        /// Tu sa wszyskie metody do aktualizacji i pobierania danych dla protokołów reklamacji i zwrotów PH
        ///
        [WebMethod]
        public void InsertPositionReturnsPH(PositionReturnPHDto[] positions)
        {
            // The PH return and protocol methods that follow return silently, or return null, on
            // refusal instead of throwing.
            if (!SprawdzAutoryzacje())
                return;
            new SVPozycje().InsertPositionReturnsPH(positions);
        }

        [WebMethod]
        public void UpdatePositionReturnsPH(PositionReturnPHDto[] positions)
        {
            if (!SprawdzAutoryzacje())
                return;
            // This web method forwards to UpdatePositionReturnsPHStatus, whose name differs from
            // its own.
            new SVPozycje().UpdatePositionReturnsPHStatus(positions);
        }

        [WebMethod]
        public PositionReturnPHDto[] GetPositionReturnsPHByWzdId(int wzdId)
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            return new SVPozycje().GetPositionReturnsPHByWzdId(wzdId);
        }

        [WebMethod]
        public void InsertReturnProtocol(ProtocolReturnPHDto protocolReturnPhDto)
        {
            if (!SprawdzAutoryzacje())
                return;
            new SVPozycje().InsertReturnProtocol(protocolReturnPhDto);
        }

        [WebMethod]
        public void UpdatePositionReturnsPHProtocol(int[] regeneratedPositions, int protocolId)
        {
            if (!SprawdzAutoryzacje())
                return;
            // Both the position id array and protocolId are forwarded in a single call.
            new SVPozycje().UpdatePositionReturnsPHProtocol(regeneratedPositions, protocolId);
        }

        [WebMethod]
        public PositionReturnPHDtoWithArticlePropertiesDto[] GetAllPositionReturnsPHWithCorrectStatuses(int[] badStatuses, int contractorId)
        {
            if (!SprawdzAutoryzacje())
                return null;
            // badStatuses and contractorId are forwarded as sent; null on refusal.
            return new SVPozycje().GetAllPositionReturnsPHWithCorrectStatuses(badStatuses, contractorId);
        }

        [WebMethod]
        public ProtocolReturnPHDto[] GetAllReturnProtocols(int contractorId, bool isSettled)
        {
            if (!SprawdzAutoryzacje())
                return null;
            return new SVPozycje().GetAllReturnProtocols(contractorId, isSettled);
        }

        [WebMethod]
        public void UpdateSettledProtocols(int[] settledProtocolsIds)
        {
            if (!SprawdzAutoryzacje())
                return;
            // A void method, so a refused call cannot be told apart from a completed one on the
            // client side.
            new SVPozycje().UpdateSettledProtocols(settledProtocolsIds);
        }

        [WebMethod]
        public void DeletePositionReturnsPH(int[] positionIds)
        {
            if (!SprawdzAutoryzacje())
                return;
            new SVPozycje().DeletePositionReturnsPH(positionIds);
        }

        [WebMethod]
        public void AddContestsMarksForDocument(int documentId)
        {
            if(!SprawdzAutoryzacje()) return;
            // The only method here that uses ContestService instead of SVPozycje; it likewise
            // returns silently on refusal.
            new ContestService().AddContestMakrsForSaleDocument(documentId);
        }

        [WebMethod]
        public void UpdatePositionMotoProfit(int DokId, string kontrahentSegment, decimal? kontrahentMnoznik)
        {
            if(!SprawdzAutoryzacje()) return;
            // kontrahentMnoznik is nullable and, like kontrahentSegment, is forwarded exactly as
            // the client sent it.
            new SVPozycje().UpdatePositionMotoProfit(DokId, kontrahentSegment, kontrahentMnoznik);
        }
    }
}

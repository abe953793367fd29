/*
 * Exposes warehouse operations as ASMX SOAP operations. These cover warehouse records and stock
 * data, issue and receipt documents, return protocols, shortages, waybills and their corrections,
 * CMR printing, terminal application versions and storage locations. Nearly every method is a thin
 * gate: it calls SprawdzAutoryzacje, which is inherited from WSBazowy because this class does not
 * declare it. Only if that check passes does the method build a fresh SVMagazyn,
 * SVListyPrzewozoweRynek or SVTerminalWersje and return its result unchanged. On refusal nothing
 * is forwarded and the caller gets a fixed value chosen by return type: null, a space, false, -1,
 * 0, an empty array, or a plain return for void methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Data;
using System.Web.Script.Serialization;
using SelroTro.Ogolne.Models;
using System.Xml.Serialization;
using System.Xml.Schema;
using SelroTro.MotoDB;
using System.Net.Mail;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Web.UI.WebControls;
using System.Web.UI;
using SelroTro.MotoCls;

namespace SelroTro.ProfiBiznesWS
{
    /// <summary>
    /// WebSerwis Magazynowy 
    /// </summary>
    [WebService(Namespace = "http://warehouse-service.example/")]
    public class WSMagazyn : WSBazowy
    {
        /// <summary>
        /// do_edycji and upr are passed through without being read here, so their meaning and
        /// accepted values are defined only by SVMagazyn.ZwrocDaneMagazynow. A refused call returns
        /// null rather than an empty DataTable, so clients must test for null before reading rows
        /// or columns.
        /// </summary>
        [WebMethod]
        public DataTable ZwrocDaneMagazynow(int uzyt_id, int filia_id, bool do_edycji, string upr)
        {
            if (!SprawdzAutoryzacje())
                return null;

            SVMagazyn svMagazynowy = new SVMagazyn();
            return svMagazynowy.ZwrocDaneMagazynow(uzyt_id, filia_id, do_edycji, upr);
        }

        /// <summary>
        /// The whole ListaInsert list goes to the service in one call, and the list's element order
        /// and format are decided there. The char result is the service's status code, except that
        /// a refused call returns a space before the service is ever created.
        /// </summary>
        [WebMethod]
        public char ZapiszMagazyn(List<string> ListaInsert)
        {
            if (!SprawdzAutoryzacje())
                return ' ';

            // The service object is created on every request and never stored in a field, so no
            // state carries over between calls or between clients.
            SVMagazyn svMagazynowy = new SVMagazyn();
            return svMagazynowy.ZapiszMagazyn(ListaInsert);
        }

        /// <summary>
        /// nr_mag is passed next to the list to pick the warehouse record to change. The list
        /// itself is forwarded without any count or content check at this layer.
        /// </summary>
        [WebMethod]
        public char AktualizujMagazyn(List<string> ListaUpdate, int nr_mag)
        {
            if (!SprawdzAutoryzacje())
                return ' ';

            SVMagazyn svMagazynowy = new SVMagazyn();
            return svMagazynowy.AktualizujMagazyn(ListaUpdate, nr_mag);
        }

        /// <summary>
        /// false is returned both when authorization is refused and whenever SVMagazyn.UsunMagazyn
        /// itself returns false, so the result alone does not tell the two cases apart.
        /// </summary>
        [WebMethod]
        public bool UsunMagazyn(int nr_mag)
        {
            if (!SprawdzAutoryzacje())
                return false;

            SVMagazyn svMagazynowy = new SVMagazyn();
            return svMagazynowy.UsunMagazyn(nr_mag);
        }

        /// <summary>
        /// The thirteen scalar arguments are handed on positionally in the same order they are
        /// declared. Eight of them are consecutive decimals, so swapping two of them in either list
        /// still compiles. When adding or reordering a parameter, keep this signature and the
        /// service call aligned field by field.
        /// </summary>
        [WebMethod]
        public char AktualizujDaneMagazynoweZestawu(decimal cenaZakupuFIFO, decimal cenaZakupuOstatnia, decimal cenaZakupuSrednia, 
                                                  decimal stanCalkowity, decimal stanRezerwacji, decimal stanWZ, decimal stanMax, decimal stanMin,
                                                  string lokalizacja, int nr_mag, int art_id, int mag_id, int uzyt_id)
        {
            if (!SprawdzAutoryzacje())
                return ' ';

            SVMagazyn svMagazynowy = new SVMagazyn();
            return svMagazynowy.AktualizujDaneMagazynoweZestawu(cenaZakupuFIFO, cenaZakupuOstatnia, cenaZakupuSrednia, stanCalkowity, stanRezerwacji, stanWZ, stanMax, stanMin, lokalizacja, nr_mag, art_id, mag_id, uzyt_id);
        }
        
        /// <summary>
        /// This is the list-based variant of the stock-data update: the values travel in
        /// ListaUpdate, while mag_id and uzyt_id are passed separately next to it.
        /// </summary>
        [WebMethod]
        public char AktualizujDaneMagazynowe(List<string> ListaUpdate, int mag_id, int uzyt_id)
        {
            if (!SprawdzAutoryzacje())
                return ' ';

            SVMagazyn svMagazynowy = new SVMagazyn();
            return svMagazynowy.AktualizujDaneMagazynowe(ListaUpdate, mag_id, uzyt_id);
        }

        /// <summary>
        /// This is the insert counterpart of AktualizujDaneMagazynowe. Here nr_mag and art_id are
        /// passed beside the list instead of mag_id and uzyt_id.
        /// </summary>
        [WebMethod]
        public char ZapiszDaneMagazynowe(List<string> ListaInsert, int nr_mag, int art_id)
        {
            if (!SprawdzAutoryzacje())
                return ' ';

            SVMagazyn svMagazynowy = new SVMagazyn();
            return svMagazynowy.ZapiszDaneMagazynowe(ListaInsert, nr_mag, art_id);
        }

        /// <summary>
        /// The SOAP operation name differs from the service method it calls, GetActiveDepots.
        /// Renaming either one does not rename the other, and clients bind only to the name
        /// ZwrocMagazynyFilii.
        /// </summary>
        [WebMethod]
        public DataTable ZwrocMagazynyFilii(int filia_id)
        {
            if (!SprawdzAutoryzacje())
                return null;

            SVMagazyn svMagazynowy = new SVMagazyn();
            return svMagazynowy.GetActiveDepots(filia_id);
        }

        /// <summary>
        /// The integer result is forwarded as is, and -1 stands for refusal.
        /// </summary>
        [WebMethod]
        public int ZwrocGlownyMagazynFilii(int filia_id)
        {
            if (!SprawdzAutoryzacje())
                return -1;

            SVMagazyn svMagazynowy = new SVMagazyn();
            return svMagazynowy.ZwrocGlownyMagazynFilii(filia_id);
        }

        /// <summary>
        /// A DataSet is returned, so the client may receive several related tables in one response.
        /// The result is null on refusal.
        /// </summary>
        [WebMethod]
        public DataSet ZwrocDokumentyDoWydania(int filia_id)
        {
            if (!SprawdzAutoryzacje())
                return null;

            SVMagazyn svMagazynowy = new SVMagazyn();
            return svMagazynowy.ZwrocDokumentyDoWydania(filia_id);
        }

        
        /// <summary>
        /// dataOd and dataDo are forwarded unchanged. No ordering check or time truncation is done
        /// here, so a reversed range reaches the service as sent.
        /// </summary>
        [WebMethod]
        public DataSet ZwrocDokumentyWydaniaHistoryczne(DateTime dataOd, DateTime dataDo, int filia_id)
        {
            if (!SprawdzAutoryzacje())
                return null;

            SVMagazyn svMagazynowy = new SVMagazyn();
            return svMagazynowy.ZwrocDokumentyWydaniaHistoryczne(dataOd, dataDo, filia_id);
        }
             
        /// <summary>
        /// This takes the same date-range and branch arguments as the historical issue query and
        /// forwards them unchanged to the shortage query.
        /// </summary>
        [WebMethod]
        public DataSet ZwrocZgloszoneBrakiMagazynowe(DateTime dataOd, DateTime dataDo, int filia_id)
        {
            if (!SprawdzAutoryzacje())
                return null;

            SVMagazyn svMagazynowy = new SVMagazyn();
            return svMagazynowy.ZwrocZgloszoneBrakiMagazynowe(dataOd, dataDo, filia_id);
        }
        
        /// <summary>
        /// Printing parameters such as the workstation id pc_id, the driver-copy flag and rodzaj go
        /// straight to the service. false covers both refusal and a false service result.
        /// </summary>
        [WebMethod]
        public bool WydrukujDokumentyWydania(int wydanie_id, int dok_id, int uzyt_id, int filia_id, string pc_id, bool kopia_kierowcy, string rodzaj) 
        {
            if (!SprawdzAutoryzacje())
                return false;

            SVMagazyn svMagazynowy = new SVMagazyn();
            return svMagazynowy.WydrukujDokumentyWydania(wydanie_id, dok_id, uzyt_id, filia_id, pc_id, kopia_kierowcy, rodzaj);
        }

        /// <summary>
        /// A refused call returns null, while the service may return an array of any length, so
        /// clients should treat null separately from an empty array.
        /// </summary>
        [WebMethod]
        public string[] WeryfikujDokumentWydania(int wydanie_id, int status, int uzyt_id)
        {
            if (!SprawdzAutoryzacje())
                return null;

            SVMagazyn svMagazynowy = new SVMagazyn();
            return svMagazynowy.WeryfikujDokumentWydania(wydanie_id, status, uzyt_id);
        }

        /// <summary>
        /// This loads the items of one issue document, chosen by wydanie_id, as a DataSet. The
        /// result is null on refusal.
        /// </summary>
        [WebMethod]
        public DataSet ZwrocPozycjeDoWydania(int wydanie_id)
        {
            if (!SprawdzAutoryzacje())
                return null;

            SVMagazyn svMagazynowy = new SVMagazyn();
            return svMagazynowy.ZwrocPozycjeDoWydania(wydanie_id);
        }

        /// <summary>
        /// The method is void, so a refused call and a successful save look the same to the SOAP
        /// client: both complete with an empty response.
        /// </summary>
        [WebMethod]
        public void ZapiszBrakiWydania(string[] listaPoz, int wydanie_id, int uzyt_id)
        {
            if (!SprawdzAutoryzacje())
                return;

            SVMagazyn svMagazynowy = new SVMagazyn();
            svMagazynowy.ZapiszBrakiWydania(listaPoz, wydanie_id, uzyt_id);
        }

        /// <summary>
        /// The status is passed as a raw int. No range check is made here, so the service alone
        /// decides which values are accepted.
        /// </summary>
        [WebMethod]
        public void UstawStatusWydaniaDokumentu(int status, int wydanie_id)
        {
            if (!SprawdzAutoryzacje())
                return;

            SVMagazyn svMagazynowy = new SVMagazyn();
            svMagazynowy.UstawStatusWydaniaDokumentu(status, wydanie_id);
        }

        /// <summary>
        /// The returnable quantity is a decimal. Refusal is signalled by -1, which lies outside the
        /// non-negative range a quantity normally takes.
        /// </summary>
        [WebMethod]
        public decimal ZwrocIloscMozliwaDoZwrotu(int art_id, int kontr_id, int filia_id)
        {
            if (!SprawdzAutoryzacje())
                return -1;

            SVMagazyn svMagazynowy = new SVMagazyn();
            return svMagazynowy.ZwrocIloscMozliwaDoZwrotu(art_id, kontr_id, filia_id);
        }

        /// <summary>
        /// The integer returned by the service is handed back unchanged. It is -1 only when
        /// authorization fails before the service call.
        /// </summary>
        [WebMethod]
        public int UtworzProtokulZwrotu(int kontr_id, int uzyt_id, int filia_id)
        {
            if (!SprawdzAutoryzacje())
                return -1;

            SVMagazyn svMagazynowy = new SVMagazyn();
            return svMagazynowy.UtworzProtokulZwrotu(kontr_id, uzyt_id, filia_id);
        }

        /// <summary>
        /// zwrot_id names the return protocol the item is added to. ilosc is forwarded without a
        /// sign or zero check at this layer.
        /// </summary>
        [WebMethod]
        public int DodajPozycjeDoZwrotu(int art_id, int zwrot_id, decimal ilosc)
        {
            if (!SprawdzAutoryzacje())
                return -1;

            SVMagazyn svMagazynowy = new SVMagazyn();
            return svMagazynowy.DodajPozycjeDoZwrotu(art_id, zwrot_id, ilosc);
        }

        /// <summary>
        /// This deletes a whole return protocol chosen by zwrot_id. false comes back on refusal as
        /// well as on a false service result.
        /// </summary>
        [WebMethod]
        public bool UsunProtokulZwrotu(int zwrot_id)
        {
            if (!SprawdzAutoryzacje())
                return false;

            SVMagazyn svMagazynowy = new SVMagazyn();
            return svMagazynowy.UsunProtokulZwrotu(zwrot_id);
        }

        /// <summary>
        /// The argument order here is status first, then zwrot_id. The same order is kept in the
        /// service call, so changing one side requires changing the other.
        /// </summary>
        [WebMethod]
        public bool UstawStatusProtokoluZwrotu(int status, int zwrot_id)
        {
            if (!SprawdzAutoryzacje())
                return false;

            SVMagazyn svMagazynowy = new SVMagazyn();
            return svMagazynowy.UstawStatusProtokoluZwrotu(status, zwrot_id);
        }

        /// <summary>
        /// This edits only the quantity of a single return item, chosen by pozzwr_id. The result is
        /// false when the request is refused.
        /// </summary>
        [WebMethod]
        public bool EdytujPozycjeZwrotu(int pozzwr_id, decimal ilosc)
        {
            if (!SprawdzAutoryzacje())
                return false;

            SVMagazyn svMagazynowy = new SVMagazyn();
            return svMagazynowy.EdytujPozycjeZwrotu(pozzwr_id, ilosc);

        }

        /// <summary>
        /// This deletes a single return item, as opposed to UsunProtokulZwrotu, which takes a whole
        /// protocol id.
        /// </summary>
        [WebMethod]
        public bool UsunPozycjeZwrotu(int pozzwr_id)
        {
            if (!SprawdzAutoryzacje())
                return false;

            SVMagazyn svMagazynowy = new SVMagazyn();
            return svMagazynowy.UsunPozycjeZwrotu(pozzwr_id);

        }

        /// <summary>
        /// Receipt documents for the branch come back as a DataSet, in the same shape as the
        /// issue-document query above.
        /// </summary>
        [WebMethod]
        public DataSet ZwrocDokumentyPrzyjecia(int filia_id)
        {
            if (!SprawdzAutoryzacje())
                return null;

            SVMagazyn svMagazynowy = new SVMagazyn();
            return svMagazynowy.ZwrocDokumentyPrzyjecia(filia_id);

        }
        
        /// <summary>
        /// The string array from the service is passed back unchanged. null means the request was
        /// refused.
        /// </summary>
        [WebMethod]
        public string[] PrzyjmijTowarNaMagazyn(int zwrot_id, int status, int uzyt_id)
        {
            if (!SprawdzAutoryzacje())
                return null;

            SVMagazyn svMagazynowy = new SVMagazyn();
            return svMagazynowy.PrzyjmijTowarNaMagazyn(zwrot_id, status, uzyt_id);

        }

        /// <summary>
        /// rodzaj_dok, dok_id, uzyt_id and uwagi are forwarded in the same order. The int
        /// rodzaj_dok is not validated here.
        /// </summary>
        [WebMethod]
        public bool AnulujDokumentMagazynowy(int rodzaj_dok, int dok_id, int uzyt_id, string uwagi)
        {
            if (!SprawdzAutoryzacje())
                return false;

            SVMagazyn svMagazynowy = new SVMagazyn();
            return svMagazynowy.AnulujDokumentMagazynowy(rodzaj_dok,dok_id,uzyt_id,uwagi);
        }

        /// <summary>
        /// This mirrors WydrukujDokumentyWydania for receipts: the copy flag kopia and the
        /// workstation string pc are passed through.
        /// </summary>
        [WebMethod]
        public bool WydrukujDokumentyPrzyjecia(int zwrot_id, int uzyt_id, int filia_id, bool kopia, string pc)
        {
            if (!SprawdzAutoryzacje())
                return false;

            SVMagazyn svMagazynowy = new SVMagazyn();
            return svMagazynowy.WydrukujDokumentyPrzyjecia(zwrot_id,uzyt_id,filia_id, kopia,pc);
        }

        /// <summary>
        /// This forwards the date range and branch to the approved-receipts query without changing
        /// them.
        /// </summary>
        [WebMethod]
        public DataSet ZwrocZatwierdzonePrzyjecia(DateTime dataOd, DateTime dataDo, int filia_id)
        {
            if (!SprawdzAutoryzacje())
                return null;

            SVMagazyn svMagazynowy = new SVMagazyn();
            return svMagazynowy.ZwrocZatwierdzonePrzyjecia(dataOd,dataDo,filia_id);
        }

        /// <summary>
        /// ASMX uses parameter names as the SOAP element names, so the capitalised DataTo spelling
        /// is part of the contract. Renaming it would break callers that send that element.
        /// </summary>
        [WebMethod]
        public DataSet ZwrocAnulowaneDokumenty(DateTime dataOd, DateTime DataDo,int filia_id)
        {
            if (!SprawdzAutoryzacje())
                return null;

            SVMagazyn svMagazynowy = new SVMagazyn();
            return svMagazynowy.ZwrocAnulowaneDokumenty(dataOd, DataDo,filia_id);
        }

        /// <summary>
        /// This loads the recorded shortages of one issue document. The DataSet is null on refusal.
        /// </summary>
        [WebMethod]
        public DataSet WczytajBrakiDlaDokumentu(int wydanie_id)
        {
            if (!SprawdzAutoryzacje())
                return null;

            SVMagazyn svMagazynowy = new SVMagazyn();
            return svMagazynowy.WczytajBrakiDlaDokumentu(wydanie_id);
        }

        /// <summary>
        /// This returns the service's integer result for reprinting, and -1 on refusal. priorytet
        /// and rodzaj_wz are forwarded without interpretation.
        /// </summary>
        [WebMethod]
        public int WydrukujPonownieDokumentWydania(int dokmag_id, int priorytet, string rodzaj_wz, int filia_id, string pc_id, int uzyt_id)
        {
            if (!SprawdzAutoryzacje())
                return -1;

            SVMagazyn svMagazynowy = new SVMagazyn();
            return svMagazynowy.WydrukujPonownieDokumentWydania(dokmag_id, priorytet, rodzaj_wz,filia_id, pc_id,uzyt_id);
        }

        /// <summary>
        /// This is a void creation call, so the client cannot tell whether the issue document was
        /// created or the request was refused.
        /// </summary>
        [WebMethod]
        public void UtworzDokumentDoWydania(int dokmag_id, int uzyt_id)
        {
            if (!SprawdzAutoryzacje())
                return;

            SVMagazyn svMagazynowy = new SVMagazyn();
            svMagazynowy.UtworzDokumentDoWydania(dokmag_id, uzyt_id);
        }

        /// <summary>
        /// The details of one issue document come back as a single DataTable, unlike
        /// ZwrocPozycjeDoWydania, which returns a DataSet.
        /// </summary>
        [WebMethod]
        public DataTable ZwrocSzczegolyDokumentuWydania(int wydanie_id)
        {
            if (!SprawdzAutoryzacje())
                return null;

            SVMagazyn svMagazynowy = new SVMagazyn();
            return svMagazynowy.ZwrocSzczegolyDokumentuWydania(wydanie_id);
        }
        
        /// <summary>
        /// The operation name, with its doubled n, is what clients call, and it matches the service
        /// method name. The eight arguments are forwarded positionally, with lista_pozycji passed
        /// as received.
        /// </summary>
        [WebMethod]
        public int UwzglednnijBrakiWZ(string[] lista_pozycji, int dokmag_id, int sposob_podsumowania, int uzyt_id, int filia_id, int nr_magazynu, int nr_waluty, int kontr_braki_id)
        {
            if (!SprawdzAutoryzacje())
                return -1;

            SVMagazyn svMagazynowy = new SVMagazyn();
            return svMagazynowy.UwzglednnijBrakiWZ(lista_pozycji, dokmag_id, sposob_podsumowania, uzyt_id, filia_id, nr_magazynu, nr_waluty, kontr_braki_id);
        }

        /// <summary>
        /// This is the sales-document counterpart of UwzglednnijBrakiWZ. It takes doksp_id, numer,
        /// kontr_id and skrot as extra arguments and returns a string array instead of an int, with
        /// null meaning refusal.
        /// </summary>
        [WebMethod]
        public string[] UwzglednnijBrakiSP(string[] lista_pozycji, int doksp_id, string numer, int kontr_id, string skrot, int kontr_braki_id, int sposob_podsumowania, int uzyt_id, int filia_id, int nr_magazynu)
        {
            if (!SprawdzAutoryzacje())
                return null;

            SVMagazyn svMagazynowy = new SVMagazyn();
            return svMagazynowy.UwzglednnijBrakiSP(lista_pozycji, doksp_id, numer, kontr_id, skrot, kontr_braki_id, sposob_podsumowania, uzyt_id, filia_id, nr_magazynu);
        }

        //do protokolu zwrotu

        [WebMethod]
        public DataTable ZwrocSzczegolyProtokoluZwrotu(int zwrot_id, int filiaId)
        {
            // filiaId is passed next to zwrot_id. Both are forwarded to the service unchanged.
            if (!SprawdzAutoryzacje())
                return null;

            SVMagazyn svMagazynowy = new SVMagazyn();
            return svMagazynowy.ZwrocSzczegolyProtokoluZwrotu(zwrot_id,filiaId);
        }

        [WebMethod]
        public DataTable ZwrocPozycjieProtokoluZwrotu(int zwrot_id)
        {
            if (!SprawdzAutoryzacje())
                return null;

            SVMagazyn svMagazynowy = new SVMagazyn();
            return svMagazynowy.ZwrocPozycjieProtokoluZwrotu(zwrot_id);
        }

        /// <summary>
        /// For an article and contractor pair, this lists the documents a returned item can be
        /// matched to, as a DataTable.
        /// </summary>
        [WebMethod]
        public DataTable ZwrocDokumentyPozycjiDoZwrotu(int art_id, int kontr_id)
        {
            if (!SprawdzAutoryzacje())
                return null;

            SVMagazyn svMagazynowy = new SVMagazyn();
            return svMagazynowy.ZwrocDokumentyPozycjiDoZwrotu(art_id, kontr_id);
        }

        /// <summary>
        /// mag_sp is forwarded unchanged to the service, next to the quantity assigned from
        /// correction pozkor_id to return item pozzwr_id.
        /// </summary>
        [WebMethod]
        public void PrzypiszKorekteDoZwrotu(int pozzwr_id, int pozkor_id, decimal ilosc, bool mag_sp)
        {
            if (!SprawdzAutoryzacje())
                return;

            SVMagazyn svMagazynowy = new SVMagazyn();
            svMagazynowy.PrzypiszKorekteDoZwrotu(pozzwr_id, pozkor_id, ilosc, mag_sp);
        }

        /// <summary>
        /// The only input is pozzwr_id. Whatever status change happens is decided inside the
        /// service, and the void result gives the client no outcome.
        /// </summary>
        [WebMethod]
        public void ZmienStatusPozycjiZwrotu(int pozzwr_id)
        {
            if (!SprawdzAutoryzacje())
                return;

            SVMagazyn svMagazynowy = new SVMagazyn();
            svMagazynowy.ZmienStatusPozycjiZwrotu(pozzwr_id);
        }

        /// <summary>
        /// The integer check result is passed through, and -1 is returned on refusal.
        /// </summary>
        [WebMethod]
        public int SprawdzWydanieDokumentu(int Dokmag_id)
        {
            if (!SprawdzAutoryzacje())
                return -1;

            SVMagazyn svMagazynowy = new SVMagazyn();
            return svMagazynowy.SprawdzWydanieDokumentu(Dokmag_id);
        }

        /// <summary>
        /// This takes no arguments and returns the service's string array as is, or null on
        /// refusal.
        /// </summary>
        [WebMethod]
        public string[] ZwrocSlownikUzytkownikKod()
        {
            if (!SprawdzAutoryzacje())
                return null;

            SVMagazyn svMagazynowy = new SVMagazyn();
            return svMagazynowy.ZwrocSlownikUzytkownikKod();
        }



        //listy przewozowe

        [WebMethod]
        public DataTable ZwrocWzListaPrzewozowa(int trId, int dostId, int filia, bool bezSkanowania)
        {
            // From here on, the waybill operations use SVListyPrzewozoweRynek instead of
            // SVMagazyn, each with its own per-call instance.
            if (!SprawdzAutoryzacje())
                return null;

            SVListyPrzewozoweRynek listyRynek = new SVListyPrzewozoweRynek();
            return listyRynek.ZwrocWzListaPrzewozowa(trId,dostId,filia,bezSkanowania);
        }

        /// <summary>
        /// This takes the same transport, supplier and branch keys as ZwrocWzListaPrzewozowa, but
        /// has no bezSkanowania flag.
        /// </summary>
        [WebMethod]
        public DataTable ZwrocWzListaPrzewozowaNieGotowe(int trId, int dostId, int filia)
        {
            if (!SprawdzAutoryzacje())
                return null;

            SVListyPrzewozoweRynek listyRynek = new SVListyPrzewozoweRynek();
            return listyRynek.ZwrocWzListaPrzewozowaNieGotowe(trId, dostId, filia);
        }

        /// <summary>
        /// The five arrays are forwarded exactly as received, with no length or null check here.
        /// Any rule linking their elements lives in UtworzListePrzewozowaRynek on the service.
        /// </summary>
        [WebMethod]
        public bool UtworzListePrzewozowaRynek(int trId, int uzytId, int[] wydanieId, int[] dokspId,
            decimal[] dokspIdDoZaplaty, string pcId, int filia, decimal[] doZaplaty, int[] pozLpId,string uwagi)
        {
            if (!SprawdzAutoryzacje())
                return false;

            SVListyPrzewozoweRynek listyRynek = new SVListyPrzewozoweRynek();
            return listyRynek.UtworzListePrzewozowaRynek(trId, uzytId, wydanieId, dokspId, dokspIdDoZaplaty, pcId, filia, doZaplaty, pozLpId, uwagi);
        }

        //nowa metoda zwracajace dane do wydruku
        [WebMethod]
        public DataTable PobierzListyPrzewozowe(DateTime dataOd, DateTime dataDo, int filiaId)
        {
            // This returns the waybills in the date range for the branch as a DataTable. The
            // result is null on refusal.
            if (!SprawdzAutoryzacje())
                return null;

            SVListyPrzewozoweRynek listyRynek = new SVListyPrzewozoweRynek();
            return listyRynek.PobierzListyPrzewozowe(dataOd, dataDo,filiaId);
        }

        //metoda drukująca na podstawie danych ze stronki wydruków
        [WebMethod]
        public bool WydrukujListePrzewozowaRynek(int doklp_id, string pc, int uzyt_id, int filiaId, char znacznik)
        {
            // The char znacznik is passed through unchanged, next to the waybill id, workstation
            // and user.
            if (!SprawdzAutoryzacje())
                return false;

            SVListyPrzewozoweRynek listyRynek = new SVListyPrzewozoweRynek();
            return listyRynek.WydrukujListePrzewozowaRynek(doklp_id, pc, uzyt_id, filiaId, znacznik);

        }

        //metoda zwracająca dane do korety
        [WebMethod]
        public DataTable PobierzDokSp(DateTime dataOd, DateTime dataDo, int kontrId, string numer)
        {
            // This filters sales documents by date range, contractor and numer. No filter is
            // defaulted or trimmed at this layer.
            if (!SprawdzAutoryzacje())
                return null;

            SVListyPrzewozoweRynek listyRynek = new SVListyPrzewozoweRynek();
            return listyRynek.PobierzDokSp(dataOd, dataDo, kontrId,numer);
        }

        /// <summary>
        /// The char rodzaj is passed with doklpId to select which waybill items are returned.
        /// </summary>
        [WebMethod]
        public DataTable PobierzPozycjeLP(int doklpId, char rodzaj)
        {
            if (!SprawdzAutoryzacje())
                return null;

            SVListyPrzewozoweRynek listyRynek = new SVListyPrzewozoweRynek();
            return listyRynek.PobierzPozycjeLP(doklpId,rodzaj);
        }

        [WebMethod]
        public decimal DajDoZaplatyKoreta(int pozlpId, out bool jestKorekta)
        {
            // C# requires an out parameter to be assigned on every path. It is therefore set to
            // false before the authorization check, so a refused call still returns a defined
            // value. The service later receives it by ref and may overwrite it.
            jestKorekta = false;
            if (!SprawdzAutoryzacje())
                return -1;

            SVListyPrzewozoweRynek listyRynek = new SVListyPrzewozoweRynek();
            return listyRynek.DajDoZaplatyKoreta(pozlpId, ref jestKorekta);
        }

        /// <summary>
        /// The three arrays are forwarded as received. CzyWydruk and uwagiDokument are passed at
        /// the end in the same order the service expects.
        /// </summary>
        [WebMethod]
        public bool UtworzKorekteDoLp(int trId, int uzytId, int[] listaPozLpId, decimal[] listaDoZaplaty, decimal[] listaDoZaplatyPrzed, 
                                      string pcId, int filiaId, int doklpIdZrodlo, bool CzyWydruk,string uwagiDokument)
        {
            if (!SprawdzAutoryzacje())
                return false;

            SVListyPrzewozoweRynek listyRynek = new SVListyPrzewozoweRynek();
            return listyRynek.UtworzKorekteDoLp(trId, uzytId, listaPozLpId, listaDoZaplaty, listaDoZaplatyPrzed, pcId, filiaId, doklpIdZrodlo, CzyWydruk,uwagiDokument);
        }

        /// <summary>
        /// This lists the corrections recorded against waybill doklp_id. The result is null on
        /// refusal.
        /// </summary>
        [WebMethod]
        public DataTable PobierzKorektyDlaDokumentu(int doklp_id)
        {
            if (!SprawdzAutoryzacje())
                return null;

            SVListyPrzewozoweRynek listyRynek = new SVListyPrzewozoweRynek();
            return listyRynek.PobierzKorektyDlaDokumentu(doklp_id);
        }
        

        /// <summary>
        /// This CMR print operation goes through SVMagazyn, not the waybill service. Its nine
        /// string and int arguments are forwarded in declaration order.
        /// </summary>
        [WebMethod]
        public bool DrukujDokumentCMR(int dok_id, string rodzaj, string stacja, string stan_przed, string stan_po,
                                      int uzyt_id,string rodzaj_wydruku, string znacznik,int filia_wydruk)
        {
            if (!SprawdzAutoryzacje())
                return false;

            SVMagazyn svMagazynowy = new SVMagazyn();
            return svMagazynowy.DrukujDokumentCMR(dok_id, rodzaj, stacja, stan_przed, stan_po, uzyt_id,rodzaj_wydruku,znacznik,filia_wydruk);
            
        }


        //aktualizacja wersji terminali

        [WebMethod]
        public string[] ZwrocWersje(bool wersjaAktualna)
        {
            // Terminal version operations use SVTerminalWersje. The flag wersjaAktualna is
            // forwarded unchanged.
            if (!SprawdzAutoryzacje())
                return null;

            SVTerminalWersje svt = new SVTerminalWersje();
            return svt.ZwrocWersje(wersjaAktualna);
        }


        /// <summary>
        /// This returns the service's string array for version wersjaId, or null on refusal.
        /// </summary>
        [WebMethod]
        public string[] ZwrocZaktualizowaneTerminale(int wersjaId)
        {
            if (!SprawdzAutoryzacje())
                return null;

            SVTerminalWersje svt = new SVTerminalWersje();
            return svt.ZwrocZaktualizowaneTerminale(wersjaId);

        }

        /// <summary>
        /// This deletes the application version wersjaId. false means either refusal or a false
        /// service result.
        /// </summary>
        [WebMethod]
        public bool UsunWersjeAplikacji(int wersjaId)
        {
            if (!SprawdzAutoryzacje())
                return false;

            SVTerminalWersje svt = new SVTerminalWersje();
            return svt.UsunWersjeAplikacji(wersjaId);

        }

        /// <summary>
        /// All six values, including dataWersji and the string zaktualizowano, go to the service
        /// unchanged. The int it returns is passed back, and -1 marks refusal.
        /// </summary>
        [WebMethod]
        public int ZapiszWersjeAplikacjiTerminalowej(int wersjaId, string aplikacja, string nrWersji, string sciezkaDoWersji, DateTime dataWersji, string zaktualizowano)
        {
            if (!SprawdzAutoryzacje())
                return -1;

            SVTerminalWersje svt = new SVTerminalWersje();
            return svt.ZapiszWersjeAplikacjiTerminalowej(wersjaId, aplikacja, nrWersji, sciezkaDoWersji, dataWersji, zaktualizowano);
        }

        /// <summary>
        /// This uses SVMagazyn again to return the warehouses tied to uzyt_id as a DataTable.
        /// </summary>
        [WebMethod]
        public DataTable ZwrocMagazynyDlaUzytkownika(int uzyt_id)
        {
            if (!SprawdzAutoryzacje())
                return null;

            SVMagazyn svMagazyn = new SVMagazyn();
            return svMagazyn.ZwrocMagazynyDlaUzytkownika(uzyt_id);
        }
    

        //lokalizacje
        [WebMethod]
        public string[] ZwrocLokalizacjeMagazynowe(int nrMagazynu)
        {
            // The location operations below all use SVMagazyn. This one returns the locations of
            // warehouse nrMagazynu as a string array.
            if (!SprawdzAutoryzacje())
                return null;

            SVMagazyn svMagazyn = new SVMagazyn();
            return svMagazyn.ZwrocLokalizacjeMagazynowe(nrMagazynu);
        }

        /// <summary>
        /// This has the same input as ZwrocLokalizacjeMagazynowe but calls a separate service
        /// query, ZwrocLokalizacjeMagazynoweZZerowymiArtykulami.
        /// </summary>
        [WebMethod]
        public string[] ZwrocLokalizacjeMagazynoweZZerowymiArtykulami(int nrMagazynu)
        {
            if (!SprawdzAutoryzacje())
                return null;

            SVMagazyn svMagazyn = new SVMagazyn();
            return svMagazyn.ZwrocLokalizacjeMagazynoweZZerowymiArtykulami(nrMagazynu);
        }

        /// <summary>
        /// The flags komis, lada, zwroty, komisTemp and zwrotTymcz are strings, not bools. They are
        /// passed through without parsing, so their accepted values are defined by the service.
        /// </summary>
        [WebMethod]
        public bool AktualizujLokalizacje(int lokalizacjaId, int kolejnosc, string nazwa, string opis, string kodKreskowy, string komis, string lada, string zwroty, string komisTemp, string zwrotTymcz)
        {
            if (!SprawdzAutoryzacje())
                return false;

            SVMagazyn svMagazyn = new SVMagazyn();
            return svMagazyn.AktualizujLokalizacje(lokalizacjaId, kolejnosc, nazwa, opis, kodKreskowy, komis, lada, zwroty, komisTemp, zwrotTymcz);

        }
        
        /// <summary>
        /// This is the nine-argument ZapiszLokalizacje overload. Its last flag is komisZwrot, in
        /// the position that the update method names zwrotTymcz.
        /// </summary>
        [WebMethod]
        public int ZapiszLokalizacje(int kolejnosc, string nazwa, string opis, int nrMagazynu, string komis, string lada, string zwroty, string komisTemp, string komisZwrot)
        {
            if (!SprawdzAutoryzacje())
                return -1;

            SVMagazyn svMagazyn = new SVMagazyn();
            return svMagazyn.ZapiszLokalizacje(kolejnosc, nazwa, opis, nrMagazynu, komis, lada, zwroty, komisTemp, komisZwrot);

        }

        /// <summary>
        /// A refused call also returns false. A false result alone therefore does not show that the
        /// service was asked whether the location is in use.
        /// </summary>
        [WebMethod]
        public bool SprawdzCzyLokalizacjaUzywana(int lokalizacjaId)
        {
            if (!SprawdzAutoryzacje())
                return false;

            SVMagazyn svMagazyn = new SVMagazyn();
            return svMagazyn.SprawdzCzyLokalizacjaUzywana(lokalizacjaId);

        }

        /// <summary>
        /// This deletes location lokalizacjaId. The service's boolean is returned, or false on
        /// refusal.
        /// </summary>
        [WebMethod]
        public bool UsunLokalizacje(int lokalizacjaId)
        {
            if (!SprawdzAutoryzacje())
                return false;

            SVMagazyn svMagazyn = new SVMagazyn();
            return svMagazyn.UsunLokalizacje(lokalizacjaId);
        }

        /// <summary>
        /// stanLokalizacji and userId are forwarded along with the article, location and
        /// stock-record ids.
        /// </summary>
        [WebMethod]
        public bool DodajLokalizacjaDoArtykulu(int artId, int lokalizacjaId, int magId, decimal stanLokalizacji, int userId)
        {
            if (!SprawdzAutoryzacje())
                return false;

            SVMagazyn svMagazyn = new SVMagazyn();
            return svMagazyn.DodajLokalizacjaDoArtykulu(artId, lokalizacjaId, magId, stanLokalizacji,userId);
        }

        /// <summary>
        /// magId alone selects the stock record whose locations are listed.
        /// </summary>
        [WebMethod]
        public string[] ZwrocLokalizacjeArtykulu(int magId)
        {
            if (!SprawdzAutoryzacje())
                return null;

            SVMagazyn svMagazyn = new SVMagazyn();
            return svMagazyn.ZwrocLokalizacjeArtykulu(magId);
        }

        /// <summary>
        /// This removes the link between a stock record and a location, not the location itself,
        /// which UsunLokalizacje handles.
        /// </summary>
        [WebMethod]
        public bool UsunPowiazanieZLokalizacja(int magId, int lokalizacjaId)
        {
            if (!SprawdzAutoryzacje())
                return false;

            SVMagazyn svMagazyn = new SVMagazyn();
            return svMagazyn.UsunPowiazanieZLokalizacja(magId, lokalizacjaId);
        }

        /// <summary>
        /// The call is void, so the client gets no confirmation that the default location was
        /// changed.
        /// </summary>
        [WebMethod]
        public void UstawLokalizacjeJakoDomyslna(int magId, int lokalizacjaId, int userId)
        {
            if (!SprawdzAutoryzacje())
                return;

            SVMagazyn svMagazyn = new SVMagazyn();
            svMagazyn.UstawLokalizacjeJakoDomyslna(magId, lokalizacjaId, userId);
        }

        /// <summary>
        /// The answer is keyed by magId only. The result is false on refusal.
        /// </summary>
        [WebMethod]
        public bool SprawdzCzyArtykulMaLokalizacjeKomisowa(int magId)
        {
            if (!SprawdzAutoryzacje())
                return false;

            SVMagazyn svMagazyn = new SVMagazyn();
            return svMagazyn.SprawdzCzyArtykulMaLokalizacjeKomisowa(magId);
        }

        /// <summary>
        /// nrMagazynu and lokalizacjaId are forwarded in the same order as in the returns check
        /// that follows.
        /// </summary>
        [WebMethod]
        public bool SprawdzCzyZdefiniowanoJuzLade(int nrMagazynu, int lokalizacjaId)
        {
            if (!SprawdzAutoryzacje())
                return false;

            SVMagazyn svMagazyn = new SVMagazyn();
            return svMagazyn.SprawdzCzyZdefiniowanoJuzLade(nrMagazynu, lokalizacjaId);
        }

        [WebMethod]
        public bool SprawdzCzyZdefiniowanoJuzZwroty(int nrMagazynu, int lokalizacjaId)
        {
            if (!SprawdzAutoryzacje())
                return false;

            SVMagazyn svMagazyn = new SVMagazyn();
            return svMagazyn.SprawdzCzyZdefiniowanoJuzZwroty(nrMagazynu, lokalizacjaId);
        }


        /// <summary>
        /// This returns the location dictionary for nr_magazynu as a string array, or null on
        /// refusal.
        /// </summary>
        [WebMethod]
        public string[] ZaladujSlownikLokalizacje(int nr_magazynu)
        {
            if (!SprawdzAutoryzacje())
                return null;

            var sv = new SVMagazyn();
            return sv.ZaladujSlownikLokalizacje(nr_magazynu);
        }

        /// <summary>
        /// This method returns 0 on refusal, not -1 as most numeric methods here do, so a refused
        /// call looks the same as a zero quantity.
        /// </summary>
        [WebMethod]
        public decimal ZwrocStanNaLadzie(int art_id,int nr_magazynu)
        {
            if (!SprawdzAutoryzacje())
                return 0;

            var svMagazyn = new SVMagazyn();
            return svMagazyn.ZwrocStanNaLadzie(art_id, nr_magazynu);
        }

        /// <summary>
        /// This checks whether the counter is the default location for art_id in nr_magazynu. false
        /// also covers refusal.
        /// </summary>
        [WebMethod]
        public bool SprawdzCzyLadaDomyslna(int art_id, int nr_magazynu)
        {
            if (!SprawdzAutoryzacje())
                return false;

            var svMagazyn = new SVMagazyn();
            return svMagazyn.SprawdzCzyLadaDomyslna(art_id, nr_magazynu);
        }

        /// <summary>
        /// The service's location count is passed back, and -1 marks refusal.
        /// </summary>
        [WebMethod]
        public int ZwrocIleLokalizacji(int artId,int nrMagazynu)
        {
            if (!SprawdzAutoryzacje())
                return -1;

            var svMagazyn = new SVMagazyn();
            return svMagazyn.ZwrocIleLokalizacji(artId, nrMagazynu);
        }

        /// <summary>
        /// The new quantity stan is forwarded with userId, and the void result gives no
        /// confirmation.
        /// </summary>
        [WebMethod]
        public void ZapiszNowyStanLokalizacji(int magId, int lokalizacjaId, decimal stan, int userId)
        {
            if (!SprawdzAutoryzacje())
                return;

            var svMagazyn = new SVMagazyn();
            svMagazyn.ZapiszNowyStanLokalizacji(magId, lokalizacjaId, stan,userId);
        }

        /// <summary>
        /// This calls the three-argument ZapiszLokalizacje overload, which takes a name, a
        /// warehouse number and a barcode flag, rather than the nine-argument form used by
        /// ZapiszLokalizacje above.
        /// </summary>
        [WebMethod]
        public int ZapiszLokalizacjeImport(string nazwa , int nrMagazynu, bool generujKodKreskowy)
        {
            if (!SprawdzAutoryzacje())
                return -1;

            var svMagazyn = new SVMagazyn();
            return svMagazyn.ZapiszLokalizacje(nazwa,nrMagazynu,generujKodKreskowy);
        }

        [WebMethod]
        public bool SprawdzCzyJuzJestLokalizacjaKomisTemp()
        {
            var sv = new SVMagazyn();
            return sv.SprawdzCzyJuzJestLokalizacjaKomisTemp();
        }

        [WebMethod]
        public bool CzyObslugaTerminalowaAktywna(int nr_magazynu)
        {
            var sv = new SVMagazyn();
            return sv.CzyObslugaTerminalowaAktywna(nr_magazynu);
        }

        /// <summary>
        /// The DTO-returning methods answer a refusal with an empty array instead of null, so
        /// clients can iterate the result without a null check.
        /// </summary>
        [WebMethod]
        public WarehouseSimpleDTO[] ReturnAllActiveWarehouses()
        {
            if (!SprawdzAutoryzacje())
                return new WarehouseSimpleDTO[0];
            
            var sv = new SVMagazyn();
            return sv.ReturnAllActiveWarehouses();
        }

        [WebMethod]
        public LocalisationDTO[] ReturnAllLocalisations()
        {
            if (!SprawdzAutoryzacje())
                return new LocalisationDTO[0];

            var sv = new SVMagazyn();
            return sv.ReturnAllLocalisations();
        }

        [WebMethod]
        public LocalisationDTO[] GetAllLocalisationsBasedOnWarehouse(int warehouseId)
        {
            if (!SprawdzAutoryzacje())
                return new LocalisationDTO[0];

            var sv = new SVMagazyn();
            return sv.GetAllLocalisationsBasedOnWarehouse(warehouseId);
        }

        /// <summary>
        /// The string warehouse argument makes the compiler choose the GetInconsitedWarehouseData
        /// overload that takes a warehouse name.
        /// </summary>
        [WebMethod]
        public LocalisationStatus[] GetInconsitedWarehouseDataBasedOnWarehouse(string warehouse, int branchId)
        {
            if (!SprawdzAutoryzacje())
                return new LocalisationStatus[0];

            var sv = new SVMagazyn();
            return sv.GetInconsitedWarehouseData(warehouse, branchId);
        }

        /// <summary>
        /// The service result is converted with ToArray to match the declared array return type.
        /// Its two arguments come in branch-then-warehouse order, the reverse of the method just
        /// above.
        /// </summary>
        [WebMethod]
        public LocalisationStatus[] GetAllArticlesWithoutLocalisations(int selectedBranch, string selectedWarehouse)
        {
            if(!SprawdzAutoryzacje())
                return new LocalisationStatus[0];

            var sv = new SVMagazyn();
            return sv.GetAllArticlesWithoutLocalisations(selectedBranch, selectedWarehouse).ToArray();
        }

        /// <summary>
        /// Passing int[] localisations selects the other GetInconsitedWarehouseData overload, which
        /// filters by location ids instead of a warehouse name.
        /// </summary>
        [WebMethod]
        public LocalisationStatus[] GetInconsitedWarehouseDataBasedOnLocalisations(int[] localisations, int branchId)
        {
            if (!SprawdzAutoryzacje())
                return new LocalisationStatus[0];

            var sv = new SVMagazyn();
            return sv.GetInconsitedWarehouseData(localisations, branchId);
        }
        /// <summary>
        /// This calls the parameterless IsAnyDocumentsBlockedByTerminal overload, with no branch
        /// filter.
        /// </summary>
        [WebMethod]
        public bool IsAnyDocumentsBlockedByTerminal()
        {
            if (!SprawdzAutoryzacje())
                return false;

            var sv = new SVMagazyn();
            return sv.IsAnyDocumentsBlockedByTerminal();
        }

        /// <summary>
        /// This calls the branch-filtered overload of the same service method under a different
        /// SOAP operation name.
        /// </summary>
        [WebMethod]
        public bool IsAnyDocumentsFromBranchBlockedByTerminal(int branchId)
        {
            if (!SprawdzAutoryzacje())
                return false;

            var sv = new SVMagazyn();
            return sv.IsAnyDocumentsBlockedByTerminal(branchId);
        }

        /// <summary>
        /// This calls the two-argument GetLocalisationsBasedOnArticleID overload with both the
        /// article id and the warehouse name.
        /// </summary>
        [WebMethod]
        public LocalisationExpandedDTO[] GetLocalisationsBasedOnArticleID(int articleID, string warehouseName)
        {
            if (!SprawdzAutoryzacje())
                return new LocalisationExpandedDTO[0];

            var sv = new SVMagazyn();
            return sv.GetLocalisationsBasedOnArticleID(articleID, warehouseName);
        }

        /// <summary>
        /// This uses the one-argument overload of the same service method, so no warehouse name is
        /// passed.
        /// </summary>
        [WebMethod]
        public LocalisationExpandedDTO[] GetLocalisationsBasedOnArticle(int articleID)
        {
            if (!SprawdzAutoryzacje())
                return new LocalisationExpandedDTO[0];
            
            var sv = new SVMagazyn();
            return sv.GetLocalisationsBasedOnArticleID(articleID);
        }

        [WebMethod]
        public bool CheckIfReturnStorehouseIsDefined(int nrStoreHouse, int idLocation)
        {
            var sv = new SVMagazyn();
            return sv.CheckIfReturnStoreHouseIsDefined(nrStoreHouse, idLocation);
        }

        /// <summary>
        /// This method is protected and has no WebMethod attribute, so it is not exposed as a SOAP
        /// operation. It only hands the function name, description and exception to
        /// SVLog.ZapiszBlad.
        /// </summary>
        protected void ZapiszWLoguBlad(string funkcja, string opis, Exception ex)
        {
            SVLog svLog = new SVLog();
            svLog.ZapiszBlad(funkcja, opis, ex);
        }

        /// <summary>
        /// The location ids are forwarded as one array. Refusal returns an empty int array rather
        /// than null.
        /// </summary>
        [WebMethod]
        public int[] GetArticlesForSelectedLocalisation(int[] localisations)
        {
            if (!SprawdzAutoryzacje())
                return new int[0];

            var svMagazyn = new SVMagazyn();
            return svMagazyn.GetArticlesForSelectedLocalisation(localisations);
        }

        [WebMethod]
        public bool UsunBrakiDlaPozycjiPrzyjmowanychPodczasSprawdzania(int dokspId, int uzytId, out LokalizacjaZwroty[] lokalizacjaZwroty)
        {
            // The out array must be assigned before any return, so it starts as null. A refused
            // caller therefore receives null, while the service fills it through its own out
            // parameter when called.
            lokalizacjaZwroty = null;
            if (!SprawdzAutoryzacje())
                return false;

            var sv = new SVMagazyn();
            return sv.UsunBrakiDlaPozycjiPrzyjmowanychPodczasSprawdzania(dokspId, uzytId, out lokalizacjaZwroty);
        }

        /// <summary>
        /// This returns the service's integer, and 0 when the request is refused.
        /// </summary>
        [WebMethod]
        public int OdblokujWZNaTerminal(int dokmagId)
        {
            if (!SprawdzAutoryzacje())
                return 0;

            var sv = new SVMagazyn();
            return sv.OdblokujWZNaTerminal(dokmagId);
        }


    }
}

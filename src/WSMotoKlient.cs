/*
 * Exposes ASMX web methods for a contractor identified by a fiks and contractor-number pair:
 * reading stock and prices, placing and confirming orders, and reading invoices, corrections,
 * goods issues and credit limits. Most methods first load the active contractor row and return a
 * failure value when there is none. They then pass the work to service classes and log the request
 * and answer through WebServiceLogger. The stock-and-price methods wrap each requested number in a
 * CLZamowienie and let a preparer fill in local stock and prices. Two variants then merge stock
 * from a remote supplier service, matching items by list position. ZwrocNumeryFaktur puts invoice
 * numbers into an application-wide cache, and ZwrocPozycjeFaktury reads that cache to turn a
 * number into a document id, so the first call must come before the second.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Net;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Web.Script.Serialization;
using System.Data;
using System.Linq;
using SelroTro.MotoDB;
using SelroTro.MotoDB.Cls;
using SelroTro.MotoDB.API.Response;
using SelroTro.UslugiZewnetrzne.NadrzednoscFilii;
using SelroTro.UslugiZewnetrzne;
using SelroTro.Ogolne;
using SelroTro.Ogolne.PurchaseProductOnline;
using SelroTro.MotoDB.WSAPI.Services;
using SelroTro.UslugiZewnetrzne.Profiles;
using SelroTro.Ogolne.Dto.Price;
using AutoMapper;
using SelroTro.UslugiZewnetrzne.NadrzednoscFilii.Services;
using SelroTro.UslugiZewnetrzne.BussinessInteligence.Service;
using SelroTro.Ogolne.Dto.Payment;
using SelroTro.MotoDB.Import;
using SelroTro.MotoDB.Import.Log;
using SelroTro.MotoDB.ProfiPowerReport;
using PBR.Contest.API;
using PBR.Contest.Repository;
using PBR.Contenst.Domain.Messages;
using PBR.Integrations.BaseLinker.Enties;
using SelroTro.MotoDB.OptiSync;


namespace SelroTro.ProfiBiznesWS
{
    /// <summary>
    /// Usługa funkcjonalna dla klienta.
    /// </summary>
    [WebService(Namespace = "http://selrotro.example/")]
    public class WSMotoKlient : WSBazowy
    {
        /// <summary>
        /// Built once per instance in the constructor from a single AutoMapper profile. It is
        /// handed to the purchase facade and to the external purchase service used by the command
        /// handler.
        /// </summary>
        IMapper _mapper;
        /// <summary>
        /// Message placed in the Wiadomosc of every request/response style method when
        /// UwierzytelnijKontrahenta finds no active contractor.
        /// </summary>
        private const string defBladUwierzytelnienia = "Kontrahent nie został uwierzytelniony";
        /// <summary>
        /// Shared by the order methods that build a PurchaseProductsOnlineCommand (ZamowTowaryCena,
        /// ZamowTowary, ZamowTowaryPB, ZamowTowaryGP). The PH order variants go through
        /// PurchaseProductOnlineFacade instead.
        /// </summary>
        private readonly UslugiZewnetrzne.NadrzednoscFilii.PurchaseProductsOnlineCommandHandler _purchaseProductsOnlineCommandHandler;
        /// <summary>
        /// Fills local stock and prices into the CLZamowienie list. ZwrocStanCenyPH, ZwrocStanCeny,
        /// ZwrocStanCenyPB and GetPriceAndQuantity all call it before building their answers.
        /// </summary>
        private readonly MotoDB.Online.PrzygotowanieListyStanCen _przygotowanieListyStanCen;

        /// <summary>
        /// Returns one string per requested number, built by CLZamowienie.ZwrocListeStanCenyPH
        /// after local stock and prices are filled in. If the contractor is not found, the caller
        /// gets a one-element list holding the authorization message, because the catch logs the
        /// exception without resetting ret. Any other failure after that point returns null.
        /// </summary>
        [WebMethod(Description = "Funkcja odczytuje stan towaru na magazynie, ceny: dla klienta i detaliczną oraz stawkę VAT")]
        public List<String> ZwrocStanCenyPH(string fiks, string nr_kontrahenta_motonet,
                                          List<string> lista_nr_motonet)
        {
            // Stays null unless authorization fails or the answer list is built, so a caller must
            // handle a null result.
            List<string> ret = null;
            try
            {
                SVKontrahent svKontr = new SVKontrahent();

                DataTable dtKontrahent = svKontr.ZaladujKontrahentaAktywny(fiks, nr_kontrahenta_motonet);

                // No active row for this fiks and contractor number counts as failed
                // authorization.
                if (dtKontrahent.Rows.Count == 0)
                {
                    // The message is placed in ret before the throw so that it survives the catch
                    // below and reaches the caller.
                    ret = new List<string>();
                    ret.Add("Błąd autoryzacji użytkownika. Fiks: " + fiks + " Nr kontrahenta: " + nr_kontrahenta_motonet);
                    throw new Exception("Błąd autoryzacji użytkownika");
                }

                DataRow drKontr = dtKontrahent.Rows[0];

                // The block text from the contractor row is copied onto every item, so the later
                // steps see it per position.
                string blokadaKontr = SprawdzBlokadeKontrahentaPH(drKontr);

                List<CLZamowienie> lista_nr_motonet_obiekt = new List<CLZamowienie>();
                int lp = 1;
                // Lp numbers items from 1 in request order, for example ["A","B"] gives Lp 1 and
                // 2. WierszPytanie keeps the raw request text for the log.
                foreach (string nr_motonet_ilosc in lista_nr_motonet)
                {
                    CLZamowienie obiekt = new CLZamowienie();
                    obiekt.NrMotonet = nr_motonet_ilosc;
                    obiekt.Blokada = blokadaKontr;
                    obiekt.WierszPytanie = nr_motonet_ilosc;
                    obiekt.Lp = lp;
                    lista_nr_motonet_obiekt.Add(obiekt);
                    lp++;
                }

                // The request is logged with the contractor id before any stock is computed, so it
                // is recorded even if preparation fails. int.Parse throws when kontr_id is not
                // numeric, and that lands in the catch.
                WebServiceLogger.ZapiszPytanieWsLog(
                    lista_nr_motonet_obiekt,
                    int.Parse(drKontr["kontr_id"].ToString()),
                    "ZwrocStanCenyPH",
                    "", "", "");


                // Fills each item in place. ZwrocListeStanCenyPH and the response log both read
                // from the same objects afterwards.
                _przygotowanieListyStanCen.PrzygotujListeStanCeny(lista_nr_motonet_obiekt, drKontr);

                ret = CLZamowienie.ZwrocListeStanCenyPH(lista_nr_motonet_obiekt);
                WebServiceLogger.ZapiszOdpowiedzWsLog(lista_nr_motonet_obiekt);
            }
            catch (Exception ex)
            {
                WebServiceLogger.ZapiszWLoguBlad("ZwrocStanCeny fiks: " + fiks + " nrkl: " + nr_kontrahenta_motonet, string.Empty, ex);
            }

            return ret;
        }

        /// <summary>
        /// Same steps as ZwrocStanCenyPH, then adds stock reported by the remote MPF supplier
        /// service for the contractor's branch. The answer is formatted by ZwrocListeStanCenyMP. If
        /// the remote lookup cannot run, the reason is logged and the local-only data is still
        /// returned.
        /// </summary>
        [WebMethod(Description = "Funkcja tymczasowa. Proszę używać ZwrocStanCenyPH")]
        public List<String> ZwrocStanCeny(string fiks, string nr_kontrahenta_motonet,
                                          List<string> lista_nr_motonet)
        {
            List<string> ret = null;
            try
            {
                SVKontrahent svKontr = new SVKontrahent();

                DataTable dtKontrahent = svKontr.ZaladujKontrahentaAktywny(fiks, nr_kontrahenta_motonet);

                if (dtKontrahent.Rows.Count == 0)
                {
                    ret = new List<string>();
                    ret.Add("Błąd autoryzacji użytkownika. Fiks: " + fiks + " Nr kontrahenta: " + nr_kontrahenta_motonet);
                    throw new Exception("Błąd autoryzacji użytkownika");
                }

                DataRow drKontr = dtKontrahent.Rows[0];

                string blokadaKontr = SprawdzBlokadeKontrahentaPH(drKontr);

                List<CLZamowienie> lista_nr_motonet_obiekt = new List<CLZamowienie>();
                int lp = 1;
                foreach (string nr_motonet_ilosc in lista_nr_motonet)
                {
                    CLZamowienie obiekt = new CLZamowienie();
                    obiekt.NrMotonet = nr_motonet_ilosc;
                    obiekt.Blokada = blokadaKontr;
                    obiekt.WierszPytanie = nr_motonet_ilosc;
                    obiekt.Lp = lp;
                    lista_nr_motonet_obiekt.Add(obiekt);
                    lp++;
                }

                WebServiceLogger.ZapiszPytanieWsLog(
                    lista_nr_motonet_obiekt,
                    int.Parse(drKontr["kontr_id"].ToString()),
                    "ZwrocStanCeny",
                    "", "", "");


                _przygotowanieListyStanCen.PrzygotujListeStanCeny(lista_nr_motonet_obiekt, drKontr);

                SVZamowienie svZamowienie = new SVZamowienie();
                // Supplier row for the contractor's filia_id. Only the first row is used, and
                // missing values stay empty strings.
                DataTable dtDostawcaMPF = svZamowienie.ZwrocDostawceMPFGlowneNumery(int.Parse(drKontr["filia_id"].ToString()));
                string adresWS1 = "";
                string adresWS2 = "";
                string fiksMPF = "";
                string nrMotonetMPF = "";
                string PIN = "";
                if (dtDostawcaMPF.Rows.Count > 0)
                {
                    adresWS1 = dtDostawcaMPF.Rows[0]["adres_ws1"].ToString();
                    adresWS2 = dtDostawcaMPF.Rows[0]["adres_ws2"].ToString();
                    fiksMPF = dtDostawcaMPF.Rows[0]["fiks"].ToString();
                    nrMotonetMPF = dtDostawcaMPF.Rows[0]["motonet"].ToString();
                    PIN = dtDostawcaMPF.Rows[0]["pin"].ToString();
                }

                // An empty fiksMPF means no supplier row was found, so the remote call is skipped
                // and the else branch logs it.
                if (fiksMPF != "")
                {
                    UslugiZewnetrzne.CLDostZamStanCenaMP dostStanCenaMP = new UslugiZewnetrzne.CLDostZamStanCenaMP(adresWS1, adresWS2, fiksMPF, nrMotonetMPF, PIN);
                    // An empty active address means neither adresWS1 nor adresWS2 could be used,
                    // and only the local data is returned.
                    if (dostStanCenaMP.ZwrocAktywnyAdresWS() != "")
                    {
                        UslugiZewnetrzne.StanCenaZamOdpowiedz stanCenaZamOdp = null;
                        // The raw request numbers are sent as they came in, so answer item i
                        // refers to request item i.
                        stanCenaZamOdp = dostStanCenaMP.ZwrocStanCeny(lista_nr_motonet.ToArray());
                        // Remote stock is merged only when the remote service accepted the
                        // credentials and reported no block.
                        if (stanCenaZamOdp.Autoryzacja == true && stanCenaZamOdp.Blokada == "")
                        {
                            // Items are matched by index. The loop runs over the remote array's
                            // length and reads the local list at the same index, so the two lists
                            // must be the same length and in the same order.
                            for (int i = 0; i < stanCenaZamOdp.ListaStanCenaZam.Length; i++)
                            {
                                UslugiZewnetrzne.StanCenaZam dostStanCenaZam = stanCenaZamOdp.ListaStanCenaZam[i];
                                CLZamowienie dostStanCena = lista_nr_motonet_obiekt[i];

                                // A non-empty replacement number from the remote side copies all
                                // four replacement fields onto the local item.
                                if (dostStanCenaZam.NrMotonetZast != "")
                                {
                                    dostStanCena.NrMotonetZastepnika = dostStanCenaZam.NrMotonetZast;
                                    dostStanCena.PrefiksZast = dostStanCenaZam.PrefiksZast;
                                    dostStanCena.IndeksZast = dostStanCenaZam.IndeksZast;
                                    dostStanCena.NazwaZast = dostStanCenaZam.NazwaZast;
                                }

                                // A negative local stock is left as it is. Otherwise the remote
                                // stock is added and the total is capped at 6, for example 4 + 5 =
                                // 9 becomes 6.
                                if (dostStanCena.StanLokalnyPH >= 0)
                                {
                                    dostStanCena.StanLokalnyPH += dostStanCenaZam.Stan;
                                    if (dostStanCena.StanLokalnyPH > 6) dostStanCena.StanLokalnyPH = 6;
                                }
                            }
                        }
                        else
                        {
                            WebServiceLogger.ZapiszWLoguBlad("ZwrocStanCene (w MP) fiks: " + fiks + " nrkl: " + nr_kontrahenta_motonet, "Błąd autoryzacji lub blokada", null);
                        }
                    }
                    else
                    {
                        WebServiceLogger.ZapiszWLoguBlad("ZwrocStanCeny (w MP) fiks: " + fiks + " nrkl: " + nr_kontrahenta_motonet, "Błąd połączenia z serwerem\n" + adresWS1 + "\n" + adresWS2, null);
                    }
                }
                else
                {
                    WebServiceLogger.ZapiszWLoguBlad("ZamowTowaryPH (w MP) fiks: " + fiksMPF + " nrkl: " + nrMotonetMPF, "Brak dostawcy MPF", null);
                }

                // Formatting with ZwrocListeStanCenyMP runs after the merge, whether or not the
                // remote step succeeded.
                ret = CLZamowienie.ZwrocListeStanCenyMP(lista_nr_motonet_obiekt);
                WebServiceLogger.ZapiszOdpowiedzWsLog(lista_nr_motonet_obiekt);
            }
            catch (Exception ex)
            {
                WebServiceLogger.ZapiszWLoguBlad("ZwrocStanCeny fiks: " + fiks + " nrkl: " + nr_kontrahenta_motonet, string.Empty, ex);
            }

            return ret;
        }

        /// <summary>
        /// Works in two phases, each with its own try. If authorization or local preparation fails,
        /// null is returned. If the partner-warehouse phase fails, the error is logged and the
        /// local stock and prices are still returned. Remote stock goes into StanCentralnyPH rather
        /// than being added to local stock.
        /// </summary>
        [WebMethod(Description = "Funkcja wewnętrzna. Proszę używać ZwrocStanCenyPH")]
        public List<String> ZwrocStanCenyPB(string fiks, string nr_kontrahenta_motonet, List<string> lista_nr_motonet)
        {
            // Declared outside the first try because the second phase reads the contractor row and
            // the prepared list.
            DataRow drKontr = null;
            List<CLZamowienie> lista_nr_motonet_obiekt = new List<CLZamowienie>();
            try
            {
                SVKontrahent svKontr = new SVKontrahent();

                DataTable dtKontrahent = svKontr.ZaladujKontrahentaAktywny(fiks, nr_kontrahenta_motonet);
                if (dtKontrahent.Rows.Count == 0)
                {
                    throw new Exception("Błąd autoryzacji użytkownika");
                }

                drKontr = dtKontrahent.Rows[0];
                string blokadaKontr = SprawdzBlokadeKontrahentaPH(drKontr);
                int lp = 1;
                foreach (string nr_motonet_ilosc in lista_nr_motonet)
                {
                    CLZamowienie obiekt = new CLZamowienie();
                    obiekt.NrMotonet = nr_motonet_ilosc;
                    obiekt.Blokada = blokadaKontr;
                    obiekt.WierszPytanie = nr_motonet_ilosc;
                    obiekt.Lp = lp;
                    lista_nr_motonet_obiekt.Add(obiekt);
                    lp++;
                }
                WebServiceLogger.ZapiszPytanieWsLog(
                    lista_nr_motonet_obiekt,
                    int.Parse(drKontr["kontr_id"].ToString()),
                    "ZwrocStanCenyPB",
                    "", "", "");

                _przygotowanieListyStanCen.PrzygotujListeStanCeny(lista_nr_motonet_obiekt, drKontr);
            }
            catch (Exception ex)
            {
                WebServiceLogger.ZapiszWLoguBlad("ZwrocStanCenyPB fiks: " + fiks + " nrkl: " + nr_kontrahenta_motonet, string.Empty, ex);
                return null;
            }

            //ponizej przygotowanie listy magazyn partnera

            try
            {
                SVZamowienie svZamowienie = new SVZamowienie();
                DataTable dtDostawcaMPF = svZamowienie.ZwrocDostawceMPFGlowneNumery(int.Parse(drKontr["filia_id"].ToString()));
                // Items can come from the MPF supplier or from the GP supplier of the same branch.
                // Their contractor ids decide which numbers are sent to the remote service.
                DataTable dtDostawcaGP = svZamowienie.ZwrocDostawceGP(int.Parse(drKontr["filia_id"].ToString()));
                string adresWS1 = "";
                string adresWS2 = "";
                string fiksMPF = "";
                string nrMotonetMPF = "";
                string PIN = "";
                // 0 stays in place when a supplier row is missing. Any item with DostawcaId 0
                // would then still match and be sent.
                int kontrIdMPF = 0;
                int kontrIdGP = 0;
                if (dtDostawcaMPF.Rows.Count > 0)
                {
                    adresWS1 = dtDostawcaMPF.Rows[0]["adres_ws1"].ToString();
                    adresWS2 = dtDostawcaMPF.Rows[0]["adres_ws2"].ToString();
                    fiksMPF = dtDostawcaMPF.Rows[0]["fiks"].ToString();
                    nrMotonetMPF = dtDostawcaMPF.Rows[0]["motonet"].ToString();
                    PIN = dtDostawcaMPF.Rows[0]["pin"].ToString();
                    kontrIdMPF = Convert.ToInt32(dtDostawcaMPF.Rows[0]["kontr_id"]);
                }

                if (dtDostawcaGP.Rows.Count > 0)
                {
                    kontrIdGP = Convert.ToInt32(dtDostawcaGP.Rows[0]["kontr_id"]);
                }

                if (fiksMPF != "")
                {
                    UslugiZewnetrzne.CLDostZamStanCenaMP dostStanCenaMP = new UslugiZewnetrzne.CLDostZamStanCenaMP(adresWS1, adresWS2, fiksMPF, nrMotonetMPF, PIN);
                    if (dostStanCenaMP.ZwrocAktywnyAdresWS() != "")
                    {
                        UslugiZewnetrzne.StanCenaZamOdpowiedz stanCenaZamOdp = null;

                        // Builds a request that keeps every position. Items whose DostawcaId
                        // matches neither supplier are sent as "-2" instead of their number, so
                        // answer index i still lines up with lista_nr_motonet_obiekt[i].
                        List<string> lnmd = new List<string>();
                        foreach (CLZamowienie loMotoNet in lista_nr_motonet_obiekt)
                        {
                            if (loMotoNet.DostawcaId == kontrIdMPF || loMotoNet.DostawcaId == kontrIdGP)
                            {
                                lnmd.Add(loMotoNet.NrMotonet);
                            }
                            else
                            {
                                lnmd.Add("-2");
                            }
                        }

                        stanCenaZamOdp = dostStanCenaMP.ZwrocStanCeny(lnmd.ToArray());
                        if (stanCenaZamOdp.Autoryzacja == true && stanCenaZamOdp.Blokada == "")
                        {
                            for (int i = 0; i < stanCenaZamOdp.ListaStanCenaZam.Length; i++)
                            {
                                UslugiZewnetrzne.StanCenaZam dostStanCenaZam = stanCenaZamOdp.ListaStanCenaZam[i];
                                CLZamowienie dostStanCena = lista_nr_motonet_obiekt[i];

                                if (dostStanCenaZam.NrMotonetZast != "")
                                {
                                    dostStanCena.NrMotonetZastepnika = dostStanCenaZam.NrMotonetZast;
                                    dostStanCena.PrefiksZast = dostStanCenaZam.PrefiksZast;
                                    dostStanCena.IndeksZast = dostStanCenaZam.IndeksZast;
                                    dostStanCena.NazwaZast = dostStanCenaZam.NazwaZast;
                                }

                                // The remote stock replaces StanCentralnyPH and is clamped to
                                // 0..6, for example -3 becomes 0 and 10 becomes 6.
                                decimal sc = dostStanCenaZam.Stan;
                                if (sc < 0) sc = 0;
                                dostStanCena.StanCentralnyPH = sc;
                                if (dostStanCena.StanCentralnyPH > 6) dostStanCena.StanCentralnyPH = 6;
                            }
                        }
                        else
                        {
                            WebServiceLogger.ZapiszWLoguBlad("ZwrocStanCeny (w MP) fiks: " + fiks + " nrkl: " + nr_kontrahenta_motonet, "Błąd autoryzacji lub blokada", null);
                        }
                    }
                    else
                    {
                        WebServiceLogger.ZapiszWLoguBlad("ZwrocStanCeny (w MP) fiks: " + fiks + " nrkl: " + nr_kontrahenta_motonet, "Błąd połączenia z serwerem\n" + adresWS1 + "\n" + adresWS2, null);
                    }
                }
                else
                {
                    WebServiceLogger.ZapiszWLoguBlad("ZwrocStanCeny (w MP) fiks: " + fiksMPF + " nrkl: " + nrMotonetMPF, "Brak dostawcy MPF", null);
                }
            }
            catch (Exception ex)
            {
                WebServiceLogger.ZapiszWLoguBlad("ZwrocStanCenyPB fiks: " + fiks + " nrkl: " + nr_kontrahenta_motonet, string.Empty, ex);
            }

            // Reached after both phases, including when the second one failed. The list then holds
            // only what the first phase filled in.
            List<string> ret = CLZamowienie.ZwrocListeStanCenyPH(lista_nr_motonet_obiekt);
            WebServiceLogger.ZapiszOdpowiedzWsLog(lista_nr_motonet_obiekt);
            return ret;
        }

        /// <summary>
        /// Branch-stock variant. Prices and per-branch stock come from PrzygotujListeStanCenyFilie
        /// rather than the shared preparer, and the answer is formatted by
        /// ZwrocListeStanCenyFiliePH. Every failure, including failed authorization, is logged and
        /// returns an empty list rather than null.
        /// </summary>
        [WebMethod(Description = "Funkcja odczytuje stany towaru na magazynach filii oraz ceny: dla klienta i detaliczną oraz stawkę VAT")]
        public List<string> ZwrocStanCenyPHFilie(string fiks, string nr_kontrahenta_motonet,
                                          List<string> lista_nr_motonet)
        {
            try
            {
                SVKontrahent svKontr = new SVKontrahent();


                DataTable dtKontrahent = svKontr.ZaladujKontrahentaAktywny(fiks, nr_kontrahenta_motonet);

                if (dtKontrahent.Rows.Count == 0)
                {
                    throw new Exception("Błąd autoryzacji użytkownika");
                }

                DataRow drKontr = dtKontrahent.Rows[0];

                List<CLZamowienie> listaNrMotonetObiekt = new List<CLZamowienie>();

                int lp = 1;

                string blokadaKontr = SprawdzBlokadeKontrahentaPH(drKontr);

                // Each item gets the number, block text and 1-based Lp. The list is logged before
                // it is prepared.
                foreach (string nr_motonet_ilosc in lista_nr_motonet)
                {
                    CLZamowienie obiekt = new CLZamowienie();
                    obiekt.NrMotonet = nr_motonet_ilosc;
                    obiekt.Blokada = blokadaKontr;
                    obiekt.Lp = lp;
                    listaNrMotonetObiekt.Add(obiekt);

                    lp++;
                }


                WebServiceLogger.ZapiszPytanieWsLog(
                    listaNrMotonetObiekt,
                    int.Parse(drKontr["kontr_id"].ToString()),
                    "ZwrocStanCenyPHFilie",
                    "", "", "");


                PrzygotujListeStanCenyFilie(listaNrMotonetObiekt, drKontr);

                var result = CLZamowienie.ZwrocListeStanCenyFiliePH(listaNrMotonetObiekt);
                WebServiceLogger.ZapiszOdpowiedzWsLog(listaNrMotonetObiekt);

                return result;
            }
            catch (Exception ex)
            {
                WebServiceLogger.ZapiszWLoguBlad("ZwrocStanCeny fiks: " + fiks + " nrkl: " + nr_kontrahenta_motonet, string.Empty, ex);
                return new List<string>();
            }
        }

        /// <summary>
        /// Structured variant for API callers. Failures never throw: they are logged and the
        /// exception message goes into response.Error. That message is "AuthError" when the
        /// contractor is not found and "ClientInactive" when the contractor has any block text. On
        /// success the response carries the item list and the contractor's currency name.
        /// </summary>
        [WebMethod(Description = "Funkcja odczytuje stan towaru na magazynie, ceny: dla klienta i detaliczną oraz stawkę VAT, używane dla API PBR")]
        public GetPriceAndQuantityResponse GetPriceAndQuantity(string fiks, string nr_kontrahenta_motonet,
                                          List<string> lista_nr_motonet)
        {
            var response = new GetPriceAndQuantityResponse();
            
            try
            {
                SVKontrahent svKontr = new SVKontrahent();

                DataTable dtKontrahent = svKontr.ZaladujKontrahentaAktywny(fiks, nr_kontrahenta_motonet);

                if (dtKontrahent.Rows.Count == 0)
                {
                    throw new Exception("AuthError");
                }

                DataRow drKontr = dtKontrahent.Rows[0];
                int kontrId = int.Parse(drKontr["kontr_id"].ToString());

                string blokadaKontr = SprawdzBlokadeKontrahentaPH(drKontr);

                // Unlike the string-list variants, a blocked contractor is rejected here before
                // any item is built. Every item in the loop below therefore carries an empty block
                // text.
                if (blokadaKontr != "")
                {
                    throw new Exception("ClientInactive");
                }

                List<CLZamowienie> lista_nr_motonet_obiekt = new List<CLZamowienie>();
                int lp = 1;
                foreach (string nr_motonet_ilosc in lista_nr_motonet)
                {
                    CLZamowienie obiekt = new CLZamowienie();
                    obiekt.NrMotonet = nr_motonet_ilosc;
                    obiekt.Blokada = blokadaKontr;
                    obiekt.WierszPytanie = nr_motonet_ilosc;
                    obiekt.Lp = lp;
                    lista_nr_motonet_obiekt.Add(obiekt);
                    lp++;
                }

                WebServiceLogger.ZapiszPytanieWsLog(
                    lista_nr_motonet_obiekt,
                    kontrId,
                    "ZwrocStanCenyPH",
                    "", "", "");


                _przygotowanieListyStanCen.PrzygotujListeStanCeny(lista_nr_motonet_obiekt, drKontr);

                var items = CLZamowienie.ZwrocListeStanCenyAPI(lista_nr_motonet_obiekt);
                // The direct (int) cast needs nr_waluty to hold a boxed Int32. Any other type
                // throws and ends up in response.Error.
                string waluta = new SVKursyWalut().ZwrocNazweWaluty((int)drKontr["nr_waluty"]);
                WebServiceLogger.ZapiszOdpowiedzWsLog(lista_nr_motonet_obiekt);
                response.Items = items;
                response.Currency = waluta;
                
            }
            catch (Exception ex)
            {
                WebServiceLogger.ZapiszWLoguBlad("ZwrocStanCeny fiks: " + fiks + " nrkl: " + nr_kontrahenta_motonet, string.Empty, ex);
                response.Error = ex.Message;
            }
            
            return response;
        }


        /// <summary>
        /// Fills prices and VAT through SVCeny first, then per-branch stock through SVMagazyn. Both
        /// work in place on the same list.
        /// </summary>
        private void PrzygotujListeStanCenyFilie(List<CLZamowienie> lista_nr_motonet, DataRow dr_kontr)
        {
            SVCeny svCeny = new SVCeny();
            svCeny.ZwrocCenyVatNew(lista_nr_motonet, dr_kontr);

            SVMagazyn svMag = new SVMagazyn();
            svMag.ZwrocStanNaMagazyniePHFilie(lista_nr_motonet);
        }

        #region Zamówienie towarów

        /// <summary>
        /// Splits the order into the string form and the price list, and passes both to the shared
        /// command handler. This is the only command-based order method that passes prices; the
        /// others pass null.
        /// </summary>
        [WebMethod(Description = "Zamówienie towarów po wskazanej cenie. UWAGA! Metoda nie obsługuje bezpieczników cenowych")]
        public List<String> ZamowTowaryCena(string fiks, string nr_kontrahenta_motonet, OrderWithPrice order)
        {
            var lista_nr_motonet_ilosc = order.GetStringOrder();
            var prices = order.GetPrices();

            var outsideOrderData = new OutsideOrderData()
            {
                CzyBaselinker = false
            };
            // Client IP comes from the current HTTP request. The fourth argument is false here and
            // the two text arguments are empty.
            PurchaseProductsOnlineCommand command = new PurchaseProductsOnlineCommand(fiks, nr_kontrahenta_motonet, lista_nr_motonet_ilosc, false, "", "", false, HttpContext.Current.Request.UserHostAddress, prices);
            // 2000 is passed as the third Handle argument in every command-based order method of
            // this class.
            return _purchaseProductsOnlineCommandHandler.Handle(command, outsideOrderData, 2000);
        }

        /// <summary>
        /// Same command path as ZamowTowaryCena but without prices, and with the fourth command
        /// argument set to true.
        /// </summary>
        [WebMethod(Description = "Funkcja tymczasowa. Proszę używać ZamowTowaryPH")]
        public List<string> ZamowTowary(string fiks, string nr_kontrahenta_motonet, List<string> lista_nr_motonet_ilosc)
        {
            var outsideOrderData = new OutsideOrderData()
            {
                CzyBaselinker = false
            };
            PurchaseProductsOnlineCommand command = new PurchaseProductsOnlineCommand(fiks, nr_kontrahenta_motonet, lista_nr_motonet_ilosc, true, "", "", false, HttpContext.Current.Request.UserHostAddress,null);
            return _purchaseProductsOnlineCommandHandler.Handle(command, outsideOrderData, 2000);
        }

        /// <summary>
        /// Goes through a new PurchaseProductOnlineFacade on every call. The facade receives the
        /// mapper, logger, credentials, order lines, client IP and the order data object with
        /// CzyBaselinker set to false.
        /// </summary>
        [WebMethod(Description = "Zamówienie towarów")]
        public List<String> ZamowTowaryPH(string fiks, string nr_kontrahenta_motonet,
                                          List<string> lista_nr_motonet_ilosc)
        {
            var handler = new PurchaseProductOnlineFacade();
            var outsideOrderData = new OutsideOrderData()
            {
                CzyBaselinker = false
            };
            return handler.PurchaseproductOnline(_mapper, WebServiceLogger, fiks, nr_kontrahenta_motonet, lista_nr_motonet_ilosc, HttpContext.Current.Request.UserHostAddress, outsideOrderData, 2000);
        }

        /// <summary>
        /// Calls the comment-aware facade method with a fixed 2000 in the slot where
        /// ZamowTowaryPHUwagiLogin passes the employee id it looks up from the login.
        /// </summary>
        [WebMethod(Description = "Zamówienie towarów z podaniem uwag i znacznika odbiór osobisty")]
        public List<String> ZamowTowaryPHUwagi(string fiks, string nr_kontrahenta_motonet,
                                          List<string> lista_nr_motonet_ilosc, string uwagi, bool odbior_osobisty)
        {
            var handler = new PurchaseProductOnlineFacade();
            var outsideOrderData = new OutsideOrderData()
            {
                CzyBaselinker = false
            };

            return handler.PurchaseproductOnlineWithComments(_mapper, WebServiceLogger, fiks, nr_kontrahenta_motonet, 2000, lista_nr_motonet_ilosc, HttpContext.Current.Request.UserHostAddress, uwagi, odbior_osobisty, outsideOrderData);
        }

        [WebMethod(Description = "Zamówienie towarów z podaniem uwag, znacznika odbiór osobisty i loginu pracownika")]
        public List<String> ZamowTowaryPHUwagiLogin(string fiks, string nr_kontrahenta_motonet,
                                          List<string> lista_nr_motonet_ilosc, string uwagi, bool odbior_osobisty, string login)
        {
            var handler = new PurchaseProductOnlineFacade();
            var outsideOrderData = new OutsideOrderData()
            {
                CzyBaselinker = false
            };
            // The login is turned into a user id, which then goes into the employee slot of the
            // facade call.
            int employeeId = new SVUzytkownik().ZwrocIDUzytkownika(login);

            return handler.PurchaseproductOnlineWithComments(_mapper, WebServiceLogger, fiks, nr_kontrahenta_motonet, employeeId, lista_nr_motonet_ilosc, HttpContext.Current.Request.UserHostAddress, uwagi, odbior_osobisty, outsideOrderData);
        }

        /// <summary>
        /// Command path with "PB" as the fifth command argument and no prices.
        /// </summary>
        [WebMethod(Description = "Funkcja wewnętrzna. Proszę używać ZamowTowaryPH")]
        public List<string> ZamowTowaryPB(string fiks, string nr_kontrahenta_motonet, List<string> lista_nr_motonet_ilosc)
        {
            var outsideOrderData = new OutsideOrderData()
            {
                CzyBaselinker = false
            };
            PurchaseProductsOnlineCommand command = new PurchaseProductsOnlineCommand(fiks, nr_kontrahenta_motonet, lista_nr_motonet_ilosc, false, "PB", "", false, HttpContext.Current.Request.UserHostAddress, null);
            return _purchaseProductsOnlineCommandHandler.Handle(command, outsideOrderData, 2000);
        }

        /// <summary>
        /// Command path with "GP" as the fifth command argument and no prices.
        /// </summary>
        [WebMethod(Description = "Funkcja dla GP. Proszę używać ZamowTowaryPH")]
        public List<string> ZamowTowaryGP(string fiks, string nr_kontrahenta_motonet, List<string> lista_nr_motonet_ilosc)
        {
            var outsideOrderData = new OutsideOrderData()
            {
                CzyBaselinker = false
            };
            PurchaseProductsOnlineCommand command = new PurchaseProductsOnlineCommand(fiks, nr_kontrahenta_motonet, lista_nr_motonet_ilosc, false, "GP", "", false, HttpContext.Current.Request.UserHostAddress,null);
            return _purchaseProductsOnlineCommandHandler.Handle(command, outsideOrderData, 2000);
        }

        #endregion

        /// <summary>
        /// Delegates unchanged to PotwierdzZamowieniePH.
        /// </summary>
        [WebMethod(Description = "Funkcja tymczasowa. Proszę używać PotwierdzZamowieniePH")]
        public List<String> PotwierdzZamowienie(string fiks, string nr_kontrahenta_motonet, string zamowienie_guid)
        {
            return PotwierdzZamowieniePH(fiks, nr_kontrahenta_motonet, zamowienie_guid);
        }

        /// <summary>
        /// Confirms an order by its GUID through SVLog and returns what that call gives back. The
        /// log stores the GUID as the question and the count of returned lines as the answer. On
        /// failed authorization the list holds the authorization message, and any other error
        /// leaves the last value of ret.
        /// </summary>
        [WebMethod(Description = "Potwierdzenie zamówienia")]
        public List<String> PotwierdzZamowieniePH(string fiks, string nr_kontrahenta_motonet, string zamowienie_guid)
        {
            // Starts as an empty list, so this method never returns null, unlike most stock
            // methods.
            List<string> ret = new List<string>();

            try
            {

                SVKontrahent svKontr = new SVKontrahent();

                DataTable dtKontrahent = svKontr.ZaladujKontrahentaAktywny(fiks, nr_kontrahenta_motonet);

                if (dtKontrahent.Rows.Count == 0)
                {
                    ret = new List<string>();
                    ret.Add("Błąd autoryzacji użytkownika. Fiks: " + fiks + " Nr kontrahenta: " + nr_kontrahenta_motonet);
                    throw new Exception("Błąd autoryzacji użytkownika");
                }

                DataRow drKontr = dtKontrahent.Rows[0];

                SVLog svLog = new SVLog();
                ret = svLog.PotwierdzZamowienie(zamowienie_guid);


                List<string> pyt = new List<string>();
                List<string> odp = new List<string>();
                pyt.Add(zamowienie_guid);
                odp.Add(ret.Count.ToString());

                WebServiceLogger.ZapiszPytOdpWsLog(
                        pyt,
                        odp,
                        int.Parse(drKontr["kontr_id"].ToString()),
                        "PotwierdzZamowieniePH",
                        "", zamowienie_guid);
            }
            catch (Exception ex)
            {
                WebServiceLogger.ZapiszWLoguBlad("PotwierdzZamowienie fiks: " + fiks + " nrkl: " + nr_kontrahenta_motonet, string.Empty, ex);
            }

            return ret;
        }

        /// <summary>
        /// Delegates unchanged to ZwrocRezerwacje.
        /// </summary>
        [WebMethod(Description = "Funkcja tymczasowa. Proszę używać ZwrocRezerwacje")]
        public List<String> ZwrocDepozyty(string fiks, string nr_kontrahenta_motonet, DateTime data)
        {
            return ZwrocRezerwacje(fiks, nr_kontrahenta_motonet, data);
        }

        /// <summary>
        /// Uses ZaladujKontrahenta, which returns null rather than an empty table when not found.
        /// The request date is logged only after the reservation list is read, so a failed read is
        /// not logged as a question.
        /// </summary>
        [WebMethod(Description = "Funkcja zwraca złożone i zrealizowane rezerwacje na daną datę")]
        public List<String> ZwrocRezerwacje(string fiks, string nr_kontrahenta_motonet, DateTime data)
        {
            List<string> ret = null;

            try
            {
                DataRow drKontrahent = ZaladujKontrahenta(fiks, nr_kontrahenta_motonet);

                if (drKontrahent == null)
                {
                    ret = new List<string>();
                    ret.Add("Błąd autoryzacji użytkownika. Fiks: " + fiks + " Nr kontrahenta: " + nr_kontrahenta_motonet);
                    throw new Exception("Błąd autoryzacji użytkownika");
                }

                SVSprzedaz sprzedaz = new SVSprzedaz();
                ret = sprzedaz.ZwrocRezerwacjeZlozoneZrealizowane(drKontrahent, data);
                WebServiceLogger.ZapiszPytanieWsLog(data.ToShortDateString(), "", int.Parse(drKontrahent["kontr_id"].ToString()), "ZwrocRezerwacje", "", "");
            }
            catch (Exception ex)
            {
                WebServiceLogger.ZapiszWLoguBlad("ZwrocRezerwacje fiks: " + fiks + " nrkl: " + nr_kontrahenta_motonet, string.Empty, ex);
            }

            return ret;
        }

        /// <summary>
        /// Reads invoice numbers for one day and merges the number-to-id pairs into the shared
        /// "cacheDokument" entry in application state. This entry is what ZwrocPozycjeFaktury later
        /// uses to turn a bare number into a document id.
        /// </summary>
        [WebMethod(Description = "Funkcja odczytuje numery faktur wystawionych kontrahentowi w danym dniu")]
        public List<String> ZwrocNumeryFaktur(string fiks, string nr_kontrahenta_motonet, DateTime data)
        {
            List<string> ret = null;
            try
            {
                DataRow drKontrahent = ZaladujKontrahenta(fiks, nr_kontrahenta_motonet);

                if (drKontrahent == null)
                {
                    ret = new List<string>();
                    ret.Add("Błąd autoryzacji użytkownika. Fiks: " + fiks + " Nr kontrahenta: " + nr_kontrahenta_motonet);
                    throw new Exception("Błąd autoryzacji użytkownika");
                }

                // Passed empty and filled by ZwrocNumeryFaktur with the pairs that go into the
                // cache.
                Dictionary<string, decimal> dict = new Dictionary<string, decimal>();
                SVDokument dokument = new SVDokument();
                ret = dokument.ZwrocNumeryFaktur(data, decimal.Parse(drKontrahent["kontr_id"].ToString()), dict);

                // Application state is shared by all requests. The lock makes the check, create
                // and write on the cache one step, so two requests cannot each create their own
                // cache.
                Application.Lock();
                CLCacheDokument cache;
                cache = (CLCacheDokument)Application["cacheDokument"];
                if (cache == null)
                {
                    cache = new CLCacheDokument();
                    Application["cacheDokument"] = cache;
                }

                cache.ZapiszListeDoCache(dict);
                Application.UnLock();

                WebServiceLogger.ZapiszPytanieWsLog(data.ToString(), "", int.Parse(drKontrahent["kontr_id"].ToString()), "ZwrocNumeryFaktur", "", "");
            }
            catch (Exception ex)
            {
                WebServiceLogger.ZapiszWLoguBlad("ZwrocNumeryFaktur fiks: " + fiks + " nrkl: " + nr_kontrahenta_motonet, string.Empty, ex);
            }

            return ret;
        }

        /// <summary>
        /// Passes 0 as the document id, so ZwrocPozycje always looks the number up in the
        /// application cache. Names are included in the answer.
        /// </summary>
        [WebMethod(Description = "Funkcja odczytuje pozycje faktury o podanym numerze")]
        public List<String> ZwrocPozycjeFaktury(string fiks, string nr_kontrahenta_motonet, string numer_ksiegowy)
        {
            return ZwrocPozycje(fiks, nr_kontrahenta_motonet, numer_ksiegowy, true, 0);
        }

        /// <summary>
        /// Resolves the document id and reads the invoice lines through SVDokument. With
        /// id_dokumentu 0, the id comes from the cache filled by ZwrocNumeryFaktur. If there is no
        /// cache, id_do stays 0 and that is what SVDokument receives.
        /// </summary>
        private List<String> ZwrocPozycje(string fiks, string nr_kontrahenta_motonet, string numer_ksiegowy, bool nazwy, int id_dokumentu)
        {
            List<string> ret = null;

            try
            {
                DataRow drKontrahent = ZaladujKontrahenta(fiks, nr_kontrahenta_motonet);

                if (drKontrahent == null)
                {
                    ret = new List<string>();
                    ret.Add("Błąd autoryzacji użytkownika. Fiks: " + fiks + " Nr kontrahenta: " + nr_kontrahenta_motonet);
                    throw new Exception("Błąd autoryzacji użytkownika");
                }

                decimal id_do = id_dokumentu;
                if (id_dokumentu == 0)
                {
                    // The lock matches the one in ZwrocNumeryFaktur, so reads never overlap a
                    // cache write.
                    Application.Lock();
                    CLCacheDokument cache;
                    cache = (CLCacheDokument)Application["cacheDokument"];

                    if (cache != null)
                    {
                        id_do = cache.Get(numer_ksiegowy);
                    }
                    Application.UnLock();
                }

                SVDokument dokument = new SVDokument();
                ret = dokument.ZwrocPozycjeFaktury(numer_ksiegowy, id_do, nazwy, drKontrahent);

                WebServiceLogger.ZapiszPytanieWsLog(numer_ksiegowy, "", int.Parse(drKontrahent["kontr_id"].ToString()), "ZwrocPozycje", "", "");
            }
            catch (Exception ex)
            {
                WebServiceLogger.ZapiszWLoguBlad("ZwrocPozycje fiks: " + fiks + " nrkl: " + nr_kontrahenta_motonet + " nrks: " + numer_ksiegowy + "|" + id_dokumentu.ToString(), string.Empty, ex);
            }

            return ret;
        }

        /// <summary>
        /// Returns null when the contractor is unknown or the stored pin differs from the one
        /// given. Otherwise it returns SVDokument's table of new invoices, with the caller's IP
        /// passed along.
        /// </summary>
        [WebMethod]
        public DataTable ZwrocNoweFaktury(string motonet, string fiks, string pin)
        {
            var kontrahent = ZaladujKontrahenta(fiks, motonet);

            if(kontrahent == null || kontrahent != null && kontrahent["pin"].ToString() != pin)
            {
                return null;
            }

            SVDokument doc = new SVDokument();

            var userHostAddress = Context.Request.UserHostAddress;

            return doc.ZwrocNoweFaktury(kontrahent, userHostAddress);
            
        }

        /// <summary>
        /// Passes all credentials straight to SVDokument. No contractor lookup or pin check is done
        /// in this method.
        /// </summary>
        [WebMethod]
        public DataTable ZwrocDaneFakturyDostawcy(string numerFaktury, string motonet, string fiks, string pin)
        {
            SVDokument doc = new SVDokument();
            return doc.ZwrocDaneFakturyDostawcy(numerFaktury, motonet, fiks, pin);
        }

        /// <summary>
        /// Same pin check as ZwrocNoweFaktury. The long id is cast to int before the lookup, so
        /// values above Int32.MaxValue do not keep their value.
        /// </summary>
        [WebMethod]
        public DataTable ZwrocPozycjeFakturyDostawcy(long idFaktury, string motonet, string fiks, string pin)
        {
            var kontrahent = ZaladujKontrahenta(fiks, motonet);

            if (kontrahent == null || kontrahent != null && kontrahent["pin"].ToString() != pin)
            {
                return null;
            }

            SVDokument doc = new SVDokument();
            return doc.ZwrocPozycjeFakturyDostawcy(kontrahent, (int)idFaktury);
        }

        /// <summary>
        /// Returns silently on an unknown contractor or wrong pin. Otherwise it records receipt of
        /// the document numbered numer with the caller's IP and the flag "W".
        /// </summary>
        [WebMethod]
        public void PotwierdzenieOdbioruDokumentu(string numer, string motonet, string fiks, string pin)
        {
            var kontrahent = ZaladujKontrahenta(fiks, motonet);

            if (kontrahent == null || kontrahent != null && kontrahent["pin"].ToString() != pin)
            {
                return;
            }

            SVDokument doc = new SVDokument();

            var userHostAddress = Context.Request.UserHostAddress;

            doc.PotwierdzenieOdbioruDokumentu(kontrahent, numer, userHostAddress, "W");
        }

        /// <summary>
        /// Only checks that the contractor exists; the article data itself is read for the given
        /// list alone.
        /// </summary>
        [WebMethod]
        public string[] ZwrocDaneArtykulu(string motonet, string fiks, string[] lista)
        {
            var kontrahent = ZaladujKontrahenta(fiks, motonet);

            if (kontrahent == null)
            {
                return null;
            }

            SVArtykul a = new SVArtykul();
            return a.ZwrocDaneArtykulu(lista);
        }

        /// <summary>
        /// Echoes its input unchanged.
        /// </summary>
        [WebMethod]
        public string ZwrocString(string s)
        {
            return s;
        }

        /// <summary>
        /// Echoes its input unchanged.
        /// </summary>
        [WebMethod]
        public string Test(string s)
        {
            return s;
        }

        /// <summary>
        /// Returns whatever SVInne.TestWS produces.
        /// </summary>
        [WebMethod]
        public string[] TestWS()
        {
            SVInne siv = new SVInne();
            return siv.TestWS();
        }

        /// <summary>
        /// Despite its name, the success result is the currency symbol from the currency table row
        /// whose nr_waluty matches the contractor's. It is empty when no row matches or an
        /// exception is logged, and it is the authorization message when the contractor is not
        /// found.
        /// </summary>
        [WebMethod(Description = "Funkcja zwraca informacje o kontrahencie")]
        public string InformacjaOKontrahencie(string fiks, string nr_motonet)
        {
            SVKontrahent svKontr = new SVKontrahent();
            SVKursyWalut svKursy = new SVKursyWalut();

            string ret = "";

            try
            {
                DataTable dtKontrahent = svKontr.ZaladujKontrahentaAktywny(fiks, nr_motonet);

                if (dtKontrahent.Rows.Count == 0)
                {
                    ret = "Błąd autoryzacji użytkownika. Fiks: " + fiks + " Nr kontrahenta: " + nr_motonet;
                }
                else
                {
                    DataRow drKontr = dtKontrahent.Rows[0];
                    DataTable dtWaluty = svKursy.ZwrocTabeleWalut();

                    foreach (DataRow drWaluta in dtWaluty.Rows)
                    {
                        // Both sides go through Convert.ToInt32, so the match holds even if the
                        // two columns use different numeric types.
                        if (Convert.ToInt32(drWaluta["nr_waluty"]) == Convert.ToInt32(drKontr["nr_waluty"]))
                        {
                            ret = drWaluta["symbol"].ToString();
                            break;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                WebServiceLogger.ZapiszWLoguBlad("InformacjaOKontrahencie fiks: " + fiks + " nrkl: " + nr_motonet, string.Empty, ex);
            }

            return ret;
        }

        /// <summary>
        /// Always returns true; the answer only shows that the service responds.
        /// </summary>
        [WebMethod]
        public bool CzyDziala()
        {
            return true;
        }

        /// <summary>
        /// Function codes the service offers. Only the keys 0–3 are sent to callers by DajFunkcje;
        /// the text values stay on the server.
        /// </summary>
        readonly Dictionary<int, string> _dostepneFunkcje =
            new Dictionary<int, string> { { 0, "podstawa" }, { 1, "faktury podgląd" }, { 2, "wz podgląd" }, { 3, "limity kupieckie" } };

        /// <summary>
        /// Each instance builds its own mapper, command handler and stock preparer. The mapper must
        /// be created first because the external purchase service takes it.
        /// </summary>
        public WSMotoKlient()
        {
            _mapper = GetMapper();
            _purchaseProductsOnlineCommandHandler = new PurchaseProductsOnlineCommandHandler(WebServiceLogger, new ExternalPurchaseSelroTroService(_mapper), new MotoDB.Online.IPv4Provider());
            _przygotowanieListyStanCen = new MotoDB.Online.PrzygotowanieListyStanCen();
        }

        /// <summary>
        /// The mapper knows only the maps from UslugiZewnetrzneMapperProfile.
        /// </summary>
        private IMapper GetMapper()
        {
            var config = new MapperConfiguration(
                    cfg => cfg.AddProfile<UslugiZewnetrzneMapperProfile>());
            return config.CreateMapper();
        }

        [WebMethod]
        public int[] DajFunkcje()
        {
            return _dostepneFunkcje.Keys.ToArray();
        }

        /// <summary>
        /// Merges invoices from two sources, SVSerwis.ZwrocFaktury and ZwrocFakturyBinding, and
        /// returns the sum of both totals. Each source is paged on its own with the same Offset and
        /// Limit, so the merged array can hold up to twice Limit items.
        /// </summary>
        [WebMethod]
        public MotoDB.Serwis.Faktury.DajFakturyOdpowiedz DajFaktury(MotoDB.Serwis.Faktury.DajFakturyZadanie zadanie)
        {
            var kontrahent = UwierzytelnijKontrahenta(zadanie);

            if (kontrahent == null)
                return new MotoDB.Serwis.Faktury.DajFakturyOdpowiedz { Sukces = false, Wiadomosc = defBladUwierzytelnienia };

            var iloscFaktur = 0;

            var kontrahentId = kontrahent["kontr_id"].ToInt();

            var serwis = new SVSerwis();

            int iloscFa;
            var faktury = serwis.ZwrocFaktury(zadanie.DataOd, zadanie.DataDo, kontrahentId, zadanie.Status, zadanie.Offset, zadanie.Limit, zadanie.SortNazwa, zadanie.SortKierunek, out iloscFa);
            // Both out counts are added together in IloscFaktur, for example 12 + 3 gives 15.
            faktury.AddRange(serwis.ZwrocFakturyBinding(zadanie.DataOd, zadanie.DataDo, kontrahentId, zadanie.Status, zadanie.Offset, zadanie.Limit, zadanie.SortNazwa, zadanie.SortKierunek, out iloscFaktur));

            return new MotoDB.Serwis.Faktury.DajFakturyOdpowiedz
            {
                IloscFaktur = iloscFa + iloscFaktur,
                Faktury = faktury.ToArray()
            };
        }

        /// <summary>
        /// CzyFaktura decides whether header and lines come from the invoice readers or the Binding
        /// readers. The contractor row is passed to both readers.
        /// </summary>
        [WebMethod]
        public MotoDB.Serwis.Faktury.FakturaSzczegolyOdpowiedz DajFaktura(MotoDB.Serwis.Faktury.DajFakturaSzczegolyRequest zadanie)
        {
            var kontrahent = UwierzytelnijKontrahenta(zadanie);

            if (kontrahent == null)
                return new MotoDB.Serwis.Faktury.FakturaSzczegolyOdpowiedz { Sukces = false, Wiadomosc = defBladUwierzytelnienia };

            var serwis = new SVSerwis();

            var czyFaktura = serwis.CzyFaktura(zadanie.FakturaId);

            var fakturaNaglowek = czyFaktura ? serwis.ZwrocNaglowekFaktury(zadanie.FakturaId, kontrahent) : serwis.ZwrocNaglowekFakturyBinding(zadanie.FakturaId, kontrahent);
            var fakturaPozycje = czyFaktura ? serwis.ZwrocPozycjeFaktury(zadanie.FakturaId, kontrahent) : serwis.ZwrocPozycjeFakturyBinding(zadanie.FakturaId, kontrahent);

            return new MotoDB.Serwis.Faktury.FakturaSzczegolyOdpowiedz
            {
                Naglowek = fakturaNaglowek,
                Pozycje = fakturaPozycje.ToArray()
            };
        }

        /// <summary>
        /// Looks the invoice id up by number for this contractor. An id of 0 stops early with "Nie
        /// znaleziono FA"; otherwise it continues exactly as DajFaktura.
        /// </summary>
        [WebMethod]
        public MotoDB.Serwis.Faktury.FakturaSzczegolyOdpowiedz WyszukajFaktura(MotoDB.Serwis.Faktury.WyszukajFakturaZadanie zadanie)
        {
            var kontrahent = UwierzytelnijKontrahenta(zadanie);

            if (kontrahent == null)
                return new MotoDB.Serwis.Faktury.FakturaSzczegolyOdpowiedz { Sukces = false, Wiadomosc = defBladUwierzytelnienia };

            var serwis = new SVSerwis();
            var kontrahentId = kontrahent["kontr_id"].ToInt();

            var idFaktury = serwis.ZwrocIdFaktury(zadanie.NumerFaktury, kontrahentId);

            if (idFaktury == 0)
                return new MotoDB.Serwis.Faktury.FakturaSzczegolyOdpowiedz { Sukces = false, Wiadomosc = "Nie znaleziono FA" };

            var czyFaktura = serwis.CzyFaktura(idFaktury);
            var fakturaNaglowek = czyFaktura ? serwis.ZwrocNaglowekFaktury(idFaktury, kontrahent) : serwis.ZwrocNaglowekFakturyBinding(idFaktury, kontrahent);
            var fakturaPozycje = czyFaktura ? serwis.ZwrocPozycjeFaktury(idFaktury, kontrahent) : serwis.ZwrocPozycjeFakturyBinding(idFaktury, kontrahent);

            return new MotoDB.Serwis.Faktury.FakturaSzczegolyOdpowiedz
            {
                Naglowek = fakturaNaglowek,
                Pozycje = fakturaPozycje.ToArray()
            };
        }

        /// <summary>
        /// Returns one page of corrections in the date range, with the total count from the out
        /// parameter. Unlike DajFaktury there is only one source.
        /// </summary>
        [WebMethod]
        public MotoDB.Serwis.Korekty.DajKorektyOdpowiedz DajKorekty(MotoDB.Serwis.Korekty.DajKorektyZadanie zadanie)
        {
            var kontrahent = UwierzytelnijKontrahenta(zadanie);

            if (kontrahent == null)
                return new MotoDB.Serwis.Korekty.DajKorektyOdpowiedz { Sukces = false, Wiadomosc = defBladUwierzytelnienia };

            var kontrahentId = kontrahent["kontr_id"].ToInt();

            var serwis = new SVSerwis();

            var iloscKorekt = 0;
            var korekty = serwis.ZwrocKorekty(zadanie.DataOd, zadanie.DataDo, kontrahentId, zadanie.Offset, zadanie.Limit, zadanie.SortNazwa, zadanie.SortKierunek, out iloscKorekt);

            return new MotoDB.Serwis.Korekty.DajKorektyOdpowiedz
            {
                IloscKorekt = iloscKorekt,
                Korekty = korekty.ToArray()
            };
        }

        /// <summary>
        /// Reads the header and lines of one correction by id. The contractor row goes to both
        /// reads.
        /// </summary>
        [WebMethod]
        public MotoDB.Serwis.Korekty.KorektaSzczegolyOdpowiedz DajKorekta(MotoDB.Serwis.Korekty.DajKorektaSzczegolyRequest zadanie)
        {
            var kontrahent = UwierzytelnijKontrahenta(zadanie);

            if (kontrahent == null)
                return new MotoDB.Serwis.Korekty.KorektaSzczegolyOdpowiedz { Sukces = false, Wiadomosc = defBladUwierzytelnienia };

            var serwis = new SVSerwis();

            var korektaNaglowek = serwis.ZwrocNaglowekKorekty(zadanie.KorektaId, kontrahent);
            var korektaPozycje = serwis.ZwrocPozycjeKorekty(zadanie.KorektaId, kontrahent);

            return new MotoDB.Serwis.Korekty.KorektaSzczegolyOdpowiedz
            {
                Naglowek = korektaNaglowek,
                Pozycje = korektaPozycje.ToArray()
            };
        }

        /// <summary>
        /// Turns a correction number into an id for this contractor. An id of 0 ends with "Nie
        /// znaleziono korekty"; otherwise it reads like DajKorekta.
        /// </summary>
        [WebMethod]
        public MotoDB.Serwis.Korekty.KorektaSzczegolyOdpowiedz WyszukajKorekta(MotoDB.Serwis.Korekty.WyszukajKorektaZadanie zadanie)
        {
            var kontrahent = UwierzytelnijKontrahenta(zadanie);

            if (kontrahent == null)
                return new MotoDB.Serwis.Korekty.KorektaSzczegolyOdpowiedz { Sukces = false, Wiadomosc = defBladUwierzytelnienia };

            var serwis = new SVSerwis();
            var kontrahentId = kontrahent["kontr_id"].ToInt();

            var idKorekty = serwis.ZwrocIdKorekty(zadanie.NumerKorekty, kontrahentId);

            if (idKorekty == 0)
                return new MotoDB.Serwis.Korekty.KorektaSzczegolyOdpowiedz { Sukces = false, Wiadomosc = "Nie znaleziono korekty" };

            var korektaNaglowek = serwis.ZwrocNaglowekKorekty(idKorekty, kontrahent);
            var korektaPozycje = serwis.ZwrocPozycjeKorekty(idKorekty, kontrahent);

            return new MotoDB.Serwis.Korekty.KorektaSzczegolyOdpowiedz
            {
                Naglowek = korektaNaglowek,
                Pozycje = korektaPozycje.ToArray()
            };
        }

        

        /// <summary>
        /// The count and the page come from two separate SVSerwis calls with the same date range.
        /// IloscWz is therefore the full total, not the page size.
        /// </summary>
        [WebMethod]
        public MotoDB.Serwis.Wz.DajWzListaOdpowiedz DajWzLista(MotoDB.Serwis.Wz.DajWzListaZadanie zadanie)
        {
            var kontrahent = UwierzytelnijKontrahenta(zadanie);

            if (kontrahent == null)
                return new MotoDB.Serwis.Wz.DajWzListaOdpowiedz { Sukces = false, Wiadomosc = defBladUwierzytelnienia };

            var kontrahentId = kontrahent["kontr_id"].ToInt();

            var serwis = new SVSerwis();
            var ilosc = serwis.DajIloscWz(kontrahentId, zadanie.DataOd, zadanie.DataDo);
            var wzList = serwis.DajWzLista(kontrahentId, zadanie.DataOd, zadanie.DataDo, zadanie.SortNazwa, zadanie.SortKierunek, zadanie.Limit, zadanie.Offset);

            return new MotoDB.Serwis.Wz.DajWzListaOdpowiedz
            {
                IloscWz = ilosc,
                ListaWz = wzList.ToArray()
            };
        }

        /// <summary>
        /// Returns the goods-issue header with its lines, placed in PozycjeNierozliczone.
        /// </summary>
        [WebMethod]
        public MotoDB.Serwis.Wz.DajWzSzczegolyOdpowiedz DajWzSzczegoly(MotoDB.Serwis.Wz.DajWzSzczegolyZadanie zadanie)
        {
            var kontrahent = UwierzytelnijKontrahenta(zadanie);

            if (kontrahent == null)
                return new MotoDB.Serwis.Wz.DajWzSzczegolyOdpowiedz { Sukces = false, Wiadomosc = defBladUwierzytelnienia };

            var serwis = new SVSerwis();

            var wz = serwis.DajWzSzczegolyNaglowek(zadanie.WzId, kontrahent);
            var pozycje = serwis.DajWzSzczegolyPozycje(zadanie.WzId, kontrahent);

            return new MotoDB.Serwis.Wz.DajWzSzczegolyOdpowiedz
            {
                Wz = wz,
                PozycjeNierozliczone = pozycje.ToArray()
            };
        }

        /// <summary>
        /// Reads the credit limit and the used amount, then splits the difference into what is
        /// still available and what is over the limit. Only one of the two can be above zero. If
        /// SVKontrahent reports failure, the call ends with an error message.
        /// </summary>
        [WebMethod]
        public MotoDB.Serwis.LimityKupieckie.DajDaneKupieckieOdpowiedz DajDaneKupieckie(MotoDB.Serwis.LimityKupieckie.DajDaneKupieckieZadanie zadanie)
        {
            var kontrahent = UwierzytelnijKontrahenta(zadanie);

            if (kontrahent == null)
                return new MotoDB.Serwis.LimityKupieckie.DajDaneKupieckieOdpowiedz { Sukces = false, Wiadomosc = defBladUwierzytelnienia };

            var svKontrahent = new SVKontrahent();

            decimal limitKupiecki, limitKupieckiWykorzystany;
            if (!svKontrahent.ZwrocLimityKupieckie(kontrahent, out limitKupiecki, out limitKupieckiWykorzystany))
                return new MotoDB.Serwis.LimityKupieckie.DajDaneKupieckieOdpowiedz { Sukces = false, Wiadomosc = "Błąd podczas odpytania o limity." };

            // Example: limit 1000 and used 1200 gives 200 over the limit and 0 available. Limit
            // 1000 and used 300 gives 0 over and 700 available. When they are equal, both are 0.
            var pozostaloWykorzystania = (limitKupiecki < limitKupieckiWykorzystany
                ? limitKupieckiWykorzystany - limitKupiecki
                : 0);
            var pozostaloDoLimitu = (limitKupiecki > limitKupieckiWykorzystany
                ? limitKupiecki - limitKupieckiWykorzystany
                : 0);

            return new MotoDB.Serwis.LimityKupieckie.DajDaneKupieckieOdpowiedz
            {
                LimitKupiecki = limitKupiecki,
                LimitKupieckiWykorzystany = limitKupieckiWykorzystany,
                LimitKupieckiPozostaly = pozostaloDoLimitu,
                LimitKupieckiPrzekroczony = pozostaloWykorzystania
            };
        }

        /// <summary>
        /// Shared check for the request-object methods. Returns the first active contractor row for
        /// the request's Fiks and NrMotonet, or null when none exists.
        /// </summary>
        private DataRow UwierzytelnijKontrahenta(MotoDB.Serwis.UwierzytelnienieZadanie zadanie)
        {
            var svKontr = new SVKontrahent();

            var dtKontrahent = svKontr.ZaladujKontrahentaAktywny(zadanie.Fiks, zadanie.NrMotonet);
            if (dtKontrahent.Rows.Count == 0)
                return null;

            return dtKontrahent.Rows[0];
        }

        /// <summary>
        /// Returns the contractor's block text from SVKontrahent. The ref flag is a local and is
        /// dropped. Callers treat an empty string as not blocked.
        /// </summary>
        protected string SprawdzBlokadeKontrahentaPH(DataRow dr)
        {
            bool blokowac = false;
            SVKontrahent svk = new SVKontrahent();
            return svk.ZwrocBlokadeKontrahentaPH(dr, ref blokowac);
        }

        /// <summary>
        /// Authorizes through ContractorDownloadInvoiceAuth, reads invoices for that contractor
        /// with the caller's IP, and maps them to WSAPI models. Any exception is rethrown as a
        /// plain Exception with the same message, so only the message text reaches the SOAP fault.
        /// </summary>
        [WebMethod]
        public SelroTro.ProfiBiznesWS.WSAPIModels.Faktura[] PobierzFaktury(string fiks, string motonet)
        {
            try
            {
                var kontr = new Credentials.AuthorizationMethod().ContractorDownloadInvoiceAuth(fiks, motonet);

                InvoiceWSAPIService invoiceWSAPIService = new InvoiceWSAPIService();
                var faktury = invoiceWSAPIService.GetInvoice(kontr.ID, Context.Request.UserHostAddress);
                return WSAPIModels.WSAPIMapper.MapToWSAPIModel(faktury);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Same flow as PobierzFaktury, but for invoice corrections.
        /// </summary>
        [WebMethod]
        public SelroTro.ProfiBiznesWS.WSAPIModels.Korekta[] PobierzKorekty(string fiks, string motonet)
        {
            try
            {
                var kontr = new Credentials.AuthorizationMethod().ContractorDownloadInvoiceAuth(fiks, motonet);

                InvoiceCorrectionWSAPIService invoiceCorrectionWSAPIService = new InvoiceCorrectionWSAPIService();
                var korekty = invoiceCorrectionWSAPIService.GetInvoiceCorrection(kontr.ID, Context.Request.UserHostAddress);
                return WSAPIModels.WSAPIMapper.MapToWSAPIModel(korekty);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Same flow for goods issues. aktualizujStatusPobrania is passed through to GetGoodsIssue.
        /// </summary>
        [WebMethod]
        public SelroTro.ProfiBiznesWS.WSAPIModels.WydanieMagazynowe[] PobierzWydanieMagazynowe(string fiks, string motonet, bool aktualizujStatusPobrania)
        {
            try
            {
                var kontr = new Credentials.AuthorizationMethod().ContractorDownloadInvoiceAuth(fiks, motonet);

                GoodsIssueWSAPIService goodsIssueWSAPIService= new GoodsIssueWSAPIService();
                var wydanieMag = goodsIssueWSAPIService.GetGoodsIssue(kontr.ID, Context.Request.UserHostAddress, aktualizujStatusPobrania);
                return WSAPIModels.WSAPIMapper.MapToWSAPIModel(wydanieMag);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Marks one document as downloaded for the authorized contractor, recording the caller's
        /// IP.
        /// </summary>
        [WebMethod]
        public void UstawStatusPobraniaWydaniaMagazynowego(string fiks, string motonet, int dokumentId)
        {
            try
            {
                var kontr = new Credentials.AuthorizationMethod().ContractorDownloadInvoiceAuth(fiks, motonet);
                DownloadLogService dls = new DownloadLogService();
                dls.SetDownloadStatusDone(dokumentId, Context.Request.UserHostAddress, kontr.ID);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Runs the daily update for the current local time, but only when download authorization
        /// returns a contractor.
        /// </summary>
        [WebMethod]
        public void BusinesssInteligenceDailyUpdate(string fiks, string motonet)
        {
            try
            {
                var kontr = new Credentials.AuthorizationMethod().ContractorDownloadInvoiceAuth(fiks, motonet);

                if (kontr != null)
                {
                    new BussinessInteligence().DailyUpdate(DateTime.Now);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Same call as UstawStatusPobraniaWydaniaMagazynowego, sharing the same DownloadLogService
        /// method.
        /// </summary>
        [WebMethod]
        public void UstawStatusPobraniaKorekty(string fiks, string motonet, int dokumentId)
        {
            try
            {
                var kontr = new Credentials.AuthorizationMethod().ContractorDownloadInvoiceAuth(fiks, motonet);
                DownloadLogService dls = new DownloadLogService();
                dls.SetDownloadStatusDone(dokumentId, Context.Request.UserHostAddress, kontr.ID);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Compares the contractor's logistic minimum with the net value of unshipped documents
        /// created since that minimum's CreateDate. The answer is Ok when the minimum is still
        /// higher, for example minimum 500 and reservations 300. It is NoContent when reservations
        /// reach it, for example 600. A failed basic authorization is turned into NotFound rather
        /// than a fault.
        /// </summary>
        [WebMethod]
        public SelroTro.ProfiBiznesWS.WSAPIModels.KwotaMinimalnaResponse ZwrocKwoteMinimalna(string fiks, string motonet)
        {
            try
            {
                Authorization.Models.Contractor kontr = null;
                try
                {
                    kontr = new Credentials.AuthorizationMethod().ContractorBasicAuth(fiks, motonet);
                }
                catch
                {
                    return new WSAPIModels.KwotaMinimalnaResponse()
                    {
                        status = WSAPIModels.Status.NotFound
                    };
                }
                var contractor = new MotoDB.LogisticMinimum.Service.MLContractorHandler().GetContractor(kontr.ID);
                // Takes the entry under key 0 of MinLogicDictionary. A missing key throws and is
                // rethrown as a fault by the outer catch.
                var mlMinimumValue = contractor.MinLogicDictionary[0]; 
                var rezerwacje = new MotoDB.LogisticMinimum.Service.MLDocumentsHandler().GetUnshippedDocuments(kontr.ID, mlMinimumValue.CreateDate);
                var sumaRezerwacji = rezerwacje.Sum(s => s.NetValue);

                
                var statusResponse = WSAPIModels.Status.NoContent;
                
                if (mlMinimumValue.Value > sumaRezerwacji)
                    statusResponse = WSAPIModels.Status.Ok;

                return new WSAPIModels.KwotaMinimalnaResponse()
                {
                    KwotaMinimalnaWartosc = new WSAPIModels.KwotaMinimalna()
                    {
                        KwotaMinimalnaKlienta = mlMinimumValue.Value,
                        KwotaRezerwacji = sumaRezerwacji
                    },
                    status = statusResponse,        
                };
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
        
        /// <summary>
        /// Passes the prefixes and users straight to ProfiPowerRepository and wraps the values in
        /// the response. There is no contractor lookup in this method.
        /// </summary>
        [WebMethod]
        public GetProfiPowerReportResponse GetProfiPowerReport(string[] profiPowerPrefiks, ProfiPowerUsers[] profiPowerUsers)
        {
            GetProfiPowerReportResponse response = new GetProfiPowerReportResponse();
                    
            response.ProfiPowerValues = new ProfiPowerRepository().GetProfiPowerValue(profiPowerPrefiks, profiPowerUsers);

            return response;
        }

        /// <summary>
        /// Builds the contest report for the id, the period's start and end dates, and the
        /// prefixes, returned as an array.
        /// </summary>
        [WebMethod]
        public GetContestSummaryResponse GetContestSummary(int contestId, DateTimePeriod dateTimePeriod, string[] prefixes)
        {
            var responseMessage = new GetContestSummaryResponse();
            ContestService contestService = new ContestService();

            responseMessage.ContrahentSummaryValues = contestService.GenerateContestRaport(contestId, dateTimePeriod.startDate, dateTimePeriod.endDate, prefixes).ToArray();

            return responseMessage;
        }

        /// <summary>
        /// Returns null when download authorization gives no contractor. Otherwise it reads the
        /// document by id, scoped to that contractor's id.
        /// </summary>
        [WebMethod]
        public Responses.GetDocumentByIDResponse GetDocumentByID(Requests.AuthRequest authRequest, int id)
        {
            var kontr = new Credentials.AuthorizationMethod().ContractorDownloadInvoiceAuth(authRequest.Fiks, authRequest.Motonet);

            if (kontr != null)
            {
                var document = new Prints.DocumentReader();

                return new Responses.GetDocumentByIDResponse
                { 
                    Document = document.GetDocumentByID(kontr.ID, id) 
                };
            }

            return null;
        }

        /// <summary>
        /// Same authorization as GetDocumentByID. The headers are filtered by type, month and year
        /// for the authorized contractor.
        /// </summary>
        [WebMethod]
        public Responses.GetDocumentsHeadersResponse GetDocumentsHeaders(Requests.AuthRequest authRequest, string type, int month, int year)
        {
            var kontr = new Credentials.AuthorizationMethod().ContractorDownloadInvoiceAuth(authRequest.Fiks, authRequest.Motonet);

            if (kontr != null)
            {
                var document = new Prints.DocumentReader();

                return new Responses.GetDocumentsHeadersResponse
                {
                    DocumentsHeaders = document.GetDocumentsHeaders(kontr.ID, type, month, year)
                };
            }

            return null;
        }

        /// <summary>
        /// Returns null when basic authorization fails. Otherwise it imports the payments as given,
        /// and the contractor id is not passed to the import.
        /// </summary>
        [WebMethod]
        public ImportPaymentsResponse ImportPayments(Requests.AuthRequest authRequest, Payment[] payments)
        {
            if (new Credentials.AuthorizationMethod().ContractorBasicAuth(authRequest.Fiks, authRequest.Motonet) == null)
                return null;

            var importPayments = new SVWierzytelnosc();

            return importPayments.ImportPayments(payments);
        }

        /// <summary>
        /// Returns null when basic authorization fails. Otherwise it forwards the log to
        /// OptiSyncService and returns its response.
        /// </summary>
        [WebMethod]
        public ImportLogResponse ImportLog(Requests.AuthRequest authRequest, Log log)
        {
            if (new Credentials.AuthorizationMethod().ContractorBasicAuth(authRequest.Fiks, authRequest.Motonet) == null)
                return null;

            var service = new OptiSyncService();
            return service.ImportLog(log);
        }
    }
}

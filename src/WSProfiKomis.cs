/*
 * Exposes SOAP web methods that drive consignment processing for a branch: reporting sold
 * consignment items to the MP service, downloading unfetched consignment invoices and turning them
 * into PzD and PZ documents, re-linking sources, an emergency re-linking run and deleting
 * consignment items. Each method first checks a fixed numeric key, then resolves the consignment
 * branch and its source branch from the fiks and motonet codes through SVUzytkownik.CzyFiliaKomis,
 * sets the static CLOgolne branch and data-direction settings, and only then calls SVKomis or the
 * MP clients. Progress goes into a timestamped string list that is returned to the caller, while
 * failures also go to the SVLog field and to an e-mail built from a StringBuilder that collects
 * the run's messages. The string[] methods catch every exception, so their callers get a log array
 * rather than a SOAP fault; the two boolean methods have no try block, so their exceptions
 * propagate.
 */
using System.Web.Services;
using SelroTro.MotoDB;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Text;
using System.Net.Mail;
using System.Threading;


namespace SelroTro.ProfiBiznesWS
{
    /// <summary>
    /// Reprezentuje klasę obsługującą obsłudzę sprzedaży w modelu komisowym
    /// </summary>
    [WebService(Namespace = "http://uslugi.example/")]
    public class WSProfiKomis : SelroTro.ProfiBiznesWS.WSBazowy
    {
        /// <summary>
        /// Shared by all web methods of this instance; it receives error records made of the method
        /// name, a message and the exception, or null when there is none.
        /// </summary>
        SVLog sv = new SVLog();

        /// <summary>
        /// Reports sold consignment items of the source branch to MP. After the key and branch
        /// checks it looks up the MP supplier for the source branch and confirms the MP service
        /// answers. It then asks SVKomis.PrzygotujSprzedane for items, passing the source branch
        /// id, ileDniWstecz and naDate, and sends them with ZafakturujSprzedazKomis, passing
        /// domawianie through. An empty item list ends the run with a log entry only, with no mail
        /// or error record.
        /// </summary>
        [WebMethod]
        public string[] ZglosSprzedazKomisowa(int klucz, string fiks, string motonet, int ileDniWstecz,DateTime naDate, bool domawianie)
        {
            // Returned to the caller on every path; entries are appended in order, so the array
            // reads as a chronological trace of the run.
            List<string> log = new List<string>();
            // Collects the text of the error e-mail: the start line plus whatever error line a
            // failing branch appends. It is only sent when something fails.
            StringBuilder sw = new StringBuilder();
            // Declared outside the try block so the catch block can still put it in the mail
            // subject; if the exception comes before CzyFiliaKomis, it is still empty.
            string prefixFiliaKomis = "";

            try
            {
                string tekst = "";

                // Any value other than the fixed key ends the call with a single log entry and no
                // mail or error record.
                if (klucz != 5894783)
                {
                    WpiszDoLogu(log, "Błędny klucz");
                    return log.ToArray();
                }

                SVKomis s = new SVKomis();
                SVUzytkownik u = new SVUzytkownik();

                int idFiliaKomis = 0;
                int idFiliaZrodlo;

                // Outputs, in order: the consignment branch prefix used in messages, the
                // consignment branch id and the source branch id. Only the prefix and the source
                // branch id are used further in this method.
                if (u.CzyFiliaKomis(fiks, motonet, out prefixFiliaKomis, out idFiliaKomis, out idFiliaZrodlo) == false)
                {
                    WpiszDoLogu(log, "Brak wybranej filii komisowej");
                    return log.ToArray();
                }
                else
                {
                    // The arguments are swapped against their indexes, so the text begins with the
                    // current time and ends with the branch prefix.
                    tekst = String.Format("{1} Rozpoczęcie zgłaszania sprzedaży komisowej dla {0}", prefixFiliaKomis, DateTime.Now);

                    sw.Append(tekst);
                    sw.AppendLine();

                    WpiszDoLogu(log, "Rozpoczęcie zgłaszania sprzedaży komisowej dla " + prefixFiliaKomis);

                    // These are static members of CLOgolne, set before the supplier lookup and the
                    // SVKomis calls below, so those calls run with the source branch selected and
                    // the MOTONET direction.
                    SelroTro.Ogolne.CLOgolne.AktualnieWybranaFilia = idFiliaZrodlo;
                    SelroTro.Ogolne.CLOgolne.KierunekDane = SelroTro.Ogolne.ZwrotnicaRodzaj.MOTONET;

                    // The supplier record supplies both MP endpoint addresses and the consignment
                    // fiks, motonet and pin values used to build the MP clients.
                    SelroTro.ObiektyDanych.CLDostawcaOnLine dostawca =  SelroTro.ObiektyDanych.CLDostawcaOnLine.ZwrocDostawceMPF(idFiliaZrodlo);

                    if (dostawca == null)
                    {
                        tekst = "Wystąpił błąd podczas zgłaszania sprzedaży komisowej - brak dostawcy dla filii";

                        sw.AppendFormat("{0} {1}", DateTime.Now, tekst);

                        // The mail goes out before the error record is written.
                        // WyslijMailBledowKomisu swallows send failures, so a mail problem does
                        // not skip the steps after it.
                        WyslijMailBledowKomisu(sw.ToString(), prefixFiliaKomis);

                        sv.ZapiszBlad("ZglosSprzedazKomisowa", tekst, null);

                        WpiszDoLogu(log, tekst);

                        return log.ToArray();
                    }

                    SelroTro.UslugiZewnetrzne.CLDostawcaKomisMP ws = 
                        new SelroTro.UslugiZewnetrzne.CLDostawcaKomisMP(dostawca.WS1, dostawca.WS2, dostawca.KomisFiks, dostawca.KomisMotonet, dostawca.KomisPin);

                    SelroTro.UslugiZewnetrzne.CLDostawcaFakturaMP wsFaktur = 
                        new SelroTro.UslugiZewnetrzne.CLDostawcaFakturaMP(dostawca.WS1, dostawca.WS2, dostawca.KomisFiks, dostawca.KomisMotonet, dostawca.KomisPin);

                    // The literal "aaa" from ZwrocAktywnyAdresWS is the case this method reports
                    // as the MP service not responding; any other value lets the run continue.
                    if (ws.ZwrocAktywnyAdresWS() == "aaa")
                    {
                        tekst = "Wystąpił błąd podczas zgłaszania sprzedaży komisowej - WS w MP nie odpowiada";

                        sw.AppendFormat("{0} {1}", DateTime.Now, tekst);

                        WyslijMailBledowKomisu(sw.ToString(), prefixFiliaKomis);

                        sv.ZapiszBlad("ZglosSprzedazKomisowa", tekst, null);

                        WpiszDoLogu(log, tekst);

                        return log.ToArray();
                    }

                    // These are the ids of items prepared for reporting. An empty array is a
                    // normal outcome, not an error.
                    string[] pozWymaganeDoZgloszenia = s.PrzygotujSprzedane(idFiliaZrodlo, ileDniWstecz, naDate);
                    if (pozWymaganeDoZgloszenia.Length == 0)
                    {
                        WpiszDoLogu(log, "Brak pozycji sprzedanych z dostawy komisowej");
                        return log.ToArray();
                    }

                    WpiszDoLogu(log, "Wysyłanie sprzedaży do MP");

                    // Any exception raised by this call is handled by the catch block below, which
                    // logs it, records it and mails it.
                    ws.ZafakturujSprzedazKomis(pozWymaganeDoZgloszenia, domawianie);
                    WpiszDoLogu(log, "Zakończono wysyłanie sprzedaży do MP");

                    return log.ToArray();
                }
            }
            catch (Exception ex)
            {
                // Exception entries are added directly, without the timestamp that WpiszDoLogu
                // adds, and include the stack trace for the caller.
                log.Add("Wystąpił wyjątek podczas zgłaszania sprzedaży");
                log.Add(ex.Message);
                log.Add(ex.StackTrace);

                sv.ZapiszBlad("ZglosSprzedazKomisowa", "Wystąpił wyjątek podczas zgłaszania sprzedaży komisu", ex);

                // The blank line separates the exception text from the start line already in the
                // mail body.
                sw.AppendLine();
                sw.Append("Wystąpił wyjątek podczas zgłaszania sprzedaży komisu");
                sw.AppendLine();
                sw.Append(ex.Message);

                WyslijMailBledowKomisu(sw.ToString(), prefixFiliaKomis);

                return log.ToArray();
            }
        }

        /// <summary>
        /// Downloads consignment invoices not yet fetched from MP, creates PzD documents for them
        /// and then a PZ for each PzD. It shares the key, branch, supplier and MP-availability
        /// checks of ZglosSprzedazKomisowa. After the download, an authorization failure or a
        /// non-empty Blad text in the response stops the run with a mail and an error record.
        /// </summary>
        [WebMethod]
        public string[] PobierzFakturyKomisowe(int klucz, string fiks, string motonet)
        {
            List<string> log = new List<string>();
            StringBuilder sw = new StringBuilder();
            string prefixFiliaKomis = "";

            try
            {
                string tekst = "";

                if (klucz != 5894783)
                {
                    WpiszDoLogu(log, "Błędny klucz");
                    return log.ToArray();
                }

                SVKomis s = new SVKomis();
                SVUzytkownik u = new SVUzytkownik();

                int filiaKomisId = 0;
                int filiaZrodloId;

                if (u.CzyFiliaKomis(fiks, motonet, out prefixFiliaKomis, out filiaKomisId, out filiaZrodloId) == false)
                {
                    WpiszDoLogu(log, "Brak wybranej filii komisowej");
                    return log.ToArray();
                }
                else
                {
                    tekst = String.Format("{1} Rozpoczęcie pobierania faktur dla {0}", prefixFiliaKomis, DateTime.Now);

                    sw.Append(tekst);
                    sw.AppendLine();

                    WpiszDoLogu(log, "Rozpoczęcie pobierania faktur dla " + prefixFiliaKomis);

                    SelroTro.Ogolne.CLOgolne.AktualnieWybranaFilia = filiaZrodloId;
                    SelroTro.Ogolne.CLOgolne.KierunekDane = SelroTro.Ogolne.ZwrotnicaRodzaj.MOTONET;

                    SelroTro.ObiektyDanych.CLDostawcaOnLine dostawca = 
                        SelroTro.ObiektyDanych.CLDostawcaOnLine.ZwrocDostawceMPF(filiaZrodloId);

                    if (dostawca == null)
                    {
                        tekst = "Wystąpił błąd podczas pobierania faktur - brak dostawcy dla filii";

                        sw.AppendFormat("{0} {1}", DateTime.Now, tekst);

                        WyslijMailBledowKomisu(sw.ToString(), prefixFiliaKomis);

                        sv.ZapiszBlad("PobierzFakturyKomisowe", tekst, null);

                        WpiszDoLogu(log, tekst);

                        return log.ToArray();
                    }

                    SelroTro.UslugiZewnetrzne.CLDostawcaKomisMP ws = 
                        new SelroTro.UslugiZewnetrzne.CLDostawcaKomisMP(dostawca.WS1, dostawca.WS2, dostawca.KomisFiks, dostawca.KomisMotonet, dostawca.KomisPin);

                    // The invoice client is handed to CLDokumentyDostawcy.DodanieFaktur below,
                    // while the consignment client only checks availability and fetches the
                    // invoice list.
                    SelroTro.UslugiZewnetrzne.CLDostawcaFakturaMP wsFaktur = 
                        new SelroTro.UslugiZewnetrzne.CLDostawcaFakturaMP(dostawca.WS1, dostawca.WS2, dostawca.KomisFiks, dostawca.KomisMotonet, dostawca.KomisPin);

                    // On "aaa" the run stops before any invoice is read.
                    if (ws.ZwrocAktywnyAdresWS() == "aaa")
                    {
                        tekst = "Wystąpił błąd podczas pobierania faktur - WS w MP nie odpowiada";

                        sw.AppendFormat("{0} {1}", DateTime.Now, tekst);

                        WyslijMailBledowKomisu(sw.ToString(), prefixFiliaKomis);

                        sv.ZapiszBlad("PobierzFakturyKomisowe", tekst, null);

                        WpiszDoLogu(log, tekst);

                        return log.ToArray();
                    }

                    WpiszDoLogu(log, "Pobieranie niepobranych FA komisowych z MP");
                    // The response is read once; its Dokumenty, Autoryzacja and Blad members are
                    // checked below.
                    SelroTro.UslugiZewnetrzne.NiepobraneDokumentyOdpowiedz niepobrane = ws.OdczytajFakturyKomisoweNiepobrane();
                    // The count is logged before the authorization check, so it appears in the log
                    // even for a response that then fails authorization.
                    WpiszDoLogu(log, String.Format("Pobrano {0} faktur z MP", niepobrane.Dokumenty.Length));

                    if (niepobrane.Autoryzacja == false)
                    {
                        tekst = "Błąd autoryzacji podczas pobierania faktur";

                        sw.AppendFormat("{0} {1}", DateTime.Now, tekst);

                        WyslijMailBledowKomisu(sw.ToString(), prefixFiliaKomis);

                        sv.ZapiszBlad("PobierzFakturyKomisowe", tekst, null);

                        WpiszDoLogu(log, tekst);

                        return log.ToArray();
                    }

                    // Any Blad text other than the empty string is treated as an MP-side error and
                    // ends the run before documents are created.
                    if (niepobrane.Blad != "")
                    {
                        sw.AppendFormat("{0} {1}", DateTime.Now, niepobrane.Blad);

                        WyslijMailBledowKomisu(sw.ToString(), prefixFiliaKomis);

                        sv.ZapiszBlad("PobierzFakturyKomisowe", niepobrane.Blad, null);
                        WpiszDoLogu(log, niepobrane.Blad);
                        return log.ToArray();
                    }

                    // With no documents the method skips to the closing log entry, which is a
                    // normal outcome, not a failure.
                    if (niepobrane.Dokumenty.Length > 0)
                    {
                        SelroTro.ObiektyDanych.CLDokumentyDostawcy dokumenty = 
                            new SelroTro.ObiektyDanych.CLDokumentyDostawcy(false);
                        // Sets the contractor from the supplier record on the document object
                        // before any invoice is added to it.
                        dokumenty.UstawKontrahenta(dostawca.KontrId);

                        WpiszDoLogu(log, "tworzenie PzD dla pobranych faktur");
                        bool potrzebnePlaceniePrzezKaseTmp;
                        // Returns the ids of the PzD documents created from the downloaded
                        // invoices; the PZ loop below works from these ids.
                        string[] pzdIds = dokumenty.DodanieFaktur(wsFaktur, niepobrane, true, true, out potrzebnePlaceniePrzezKaseTmp);
                        WpiszDoLogu(log, "koniec tworzenia PzD");

                        // PZ documents are created one PzD at a time in the returned order. The
                        // first failure returns immediately, so later PzD ids get no PZ in this
                        // run, and this method leaves PZ documents created earlier in the loop as
                        // they are.
                        foreach (string pzdId in pzdIds)
                        {
                            WpiszDoLogu(log, "początek tworzenia PZ dla PzD: " + pzdId);
                            // Filled by UtworzPZ through ref; this method only uses the boolean
                            // result.
                            int pzId = 0;
                            if (s.UtworzPZ(pzdId, ref pzId) == false)
                            {
                                // This branch mails the error but writes no SVLog record, unlike
                                // the other failure branches.
                                WpiszDoLogu(log, "Wystąpił błąd podczas obsługi komisowej 4. Problem z utworzeniem PZ");

                                sw.AppendFormat("{0} Wystąpił błąd podczas obsługi komisowej 4", DateTime.Now);
                                WyslijMailBledowKomisu(sw.ToString(), prefixFiliaKomis);
                                return log.ToArray();
                            }
                            WpiszDoLogu(log, "koniec tworzenia PZ");
                        }
                    }
                    WpiszDoLogu(log, "Zakonczenie pobierania faktur komisowych");
                    return log.ToArray();
                    
                }
            }
            catch (Exception ex)
            {
                log.Add("Wystąpił wyjątek podczas pobierania faktur komisowych");
                log.Add(ex.Message);
                log.Add(ex.StackTrace);

                sv.ZapiszBlad("PobierzFakturyKomisowe", "Wystąpił wyjątek podczas pobierania faktur komisowych", ex);

                sw.AppendLine();
                sw.Append("Wystąpił wyjątek podczas pobierania faktur komisowych");
                sw.AppendLine();
                sw.Append(ex.Message);

                WyslijMailBledowKomisu(sw.ToString(), prefixFiliaKomis);

                return log.ToArray();
            }
        }

        /// <summary>
        /// Runs SVKomis.AwaryjnePrzepinanieKomisuNaZielonePZ for the consignment branch id. sukces
        /// starts true and becomes false only for a wrong key, an unknown branch or an exception.
        /// Unlike the sales and invoice methods, it does not look up the MP supplier.
        /// </summary>
        [WebMethod]
        public string[] AwaryjnePrzepinanieKomisu(int klucz, string fiks, string motonet, out bool sukces)
        {
            List<string> log = new List<string>();
            StringBuilder sw = new StringBuilder();
            string prefixFiliaKomis = "";
            // Set before the try block so the out parameter holds a value on every return path, as
            // C# requires.
            sukces = true;

            try
            {
                string tekst = "";

                if (klucz != 5894783)
                {
                    sukces = false;
                    WpiszDoLogu(log, "Błędny klucz");
                    return log.ToArray();
                }

                SVKomis s = new SVKomis();
                SVUzytkownik u = new SVUzytkownik();

                int filiaKomisIdTmp = 0;
                int filiaZrodloIdTmp;

                if (u.CzyFiliaKomis(fiks, motonet, out prefixFiliaKomis, out filiaKomisIdTmp, out filiaZrodloIdTmp) == false)
                {
                    sukces = false;
                    WpiszDoLogu(log, "Brak wybranej filii komisowej");
                    return log.ToArray();
                }
                else
                {
                    tekst = String.Format("{1} Rozpoczęcie przepinania awaryjnego (po starych błedach) dla {0}", prefixFiliaKomis, DateTime.Now);

                    sw.Append(tekst);
                    sw.AppendLine();

                    WpiszDoLogu(log, "Rozpoczęcie przepinania awaryjnego (po starych błedach) dla " + prefixFiliaKomis);

                    // The static branch is the source branch, while the call below receives the
                    // consignment branch id.
                    SelroTro.Ogolne.CLOgolne.AktualnieWybranaFilia = filiaZrodloIdTmp;
                    SelroTro.Ogolne.CLOgolne.KierunekDane = SelroTro.Ogolne.ZwrotnicaRodzaj.MOTONET;

                    s.AwaryjnePrzepinanieKomisuNaZielonePZ(filiaKomisIdTmp);

                    WpiszDoLogu(log, "koniec awaryjnego przepinania komisu");

                    return log.ToArray();
                }
            }
            catch (Exception ex)
            {
                sukces = false;

                log.Add("Wystąpił wyjątek podczas awaryjnego przepinania komisu");
                log.Add(ex.Message);
                log.Add(ex.StackTrace);

                sv.ZapiszBlad("AwaryjnePrzepinanieKomisu", "Wystąpił wyjątek podczas awaryjnego przepinania komisu", ex);

                sw.AppendLine();
                sw.Append("Wystąpił wyjątek podczas awaryjnego przepinania komisu");
                sw.AppendLine();
                sw.Append(ex.Message);

                WyslijMailBledowKomisu(sw.ToString(), prefixFiliaKomis);

                return log.ToArray();
            }
        }

        /// <summary>
        /// Calls SVKomis.PrzepiszZrodla for the consignment branch. A false result is logged and
        /// mailed; an exception is also recorded in SVLog. No MP service is contacted.
        /// </summary>
        [WebMethod]
        public string[] PrzepnijZrodlaKomisowe(int klucz, string fiks, string motonet)
        {
            List<string> log = new List<string>();
            StringBuilder sw = new StringBuilder();
            string prefixFiliaKomis = "";

            try
            {
                string tekst = "";

                if (klucz != 5894783)
                {
                    WpiszDoLogu(log, "Błędny klucz");
                    return log.ToArray();
                }

                SVKomis s = new SVKomis();
                SVUzytkownik u = new SVUzytkownik();

                int filiaKomisIdTmp = 0;
                int filiaZrodloIdTmp;

                if (u.CzyFiliaKomis(fiks, motonet, out prefixFiliaKomis, out filiaKomisIdTmp, out filiaZrodloIdTmp) == false)
                {
                    WpiszDoLogu(log, "Brak wybranej filii komisowej");
                    return log.ToArray();
                }
                else
                {
                    tekst = String.Format("{1} Rozpoczęcie przepinania źródeł dla {0}", prefixFiliaKomis, DateTime.Now);

                    sw.Append(tekst);
                    sw.AppendLine();

                    WpiszDoLogu(log, "Rozpoczęcie przepinania źródeł dla " + prefixFiliaKomis);

                    SelroTro.Ogolne.CLOgolne.AktualnieWybranaFilia = filiaZrodloIdTmp;
                    SelroTro.Ogolne.CLOgolne.KierunekDane = SelroTro.Ogolne.ZwrotnicaRodzaj.MOTONET;

                    // Receives the consignment branch id, not the source branch id held in the
                    // static setting above.
                    if (s.PrzepiszZrodla(filiaKomisIdTmp) == false)
                    {
                        WpiszDoLogu(log, "Wystąpił błąd podczas obsługi komisowej. Problem z przepinaniem źródeł");

                        sw.AppendFormat("{0} Wystąpił błąd podczas obsługi komisowej. Problem z przepinaniem źródeł ", DateTime.Now);

                        WyslijMailBledowKomisu(sw.ToString(), prefixFiliaKomis);

                        return log.ToArray();
                    }

                    WpiszDoLogu(log, "Zakonczenie przepinania źródeł");
                    return log.ToArray();

                }
            }
            catch (Exception ex)
            {
                log.Add("Wystąpił wyjątek podczas przepinania źródeł");
                log.Add(ex.Message);
                log.Add(ex.StackTrace);

                sv.ZapiszBlad("PrzepnijZrodlaKomisowe", "Wystąpił wyjątek podczas przepinania źródeł", ex);

                sw.AppendLine();
                sw.Append("Wystąpił wyjątek podczas przepinania źródeł");
                sw.AppendLine();
                sw.Append(ex.Message);

                WyslijMailBledowKomisu(sw.ToString(), prefixFiliaKomis);

                return log.ToArray();
            }
        }


        /// <summary>
        /// Wysłanie maila do pracownika z info o błędach w obsłudze komisowej
        /// </summary>
        /// <param name="tresc"></param>
        /// <param name="filiaNazwa"></param>
        private void WyslijMailBledowKomisu(string tresc, string filiaNazwa)
        {
            // The branch prefix passed in ends the subject, so mails from different consignment
            // branches can be told apart; an empty prefix leaves only the fixed text.
            string tytul = String.Format("Błędy obsługi komisowej {0}", filiaNazwa);
            string serwer = "smtp.poczta.example";
            string konto = "komis.konto";
            // The built-in password is used only when the setting read below is missing or empty.
            string haslo = @"HASLO_SMTP_PLACEHOLDER";

            // Read on each call through a new SVInne instance; a non-empty value replaces the
            // built-in password for this mail.
            string zmianaHasla = new SVInne().OdczytajWartoscUstawienia("komis_blad_mail_pass");
            if (!String.IsNullOrEmpty(zmianaHasla))
            {
                haslo = zmianaHasla;
            }

            // Obiekt odpowiada za przygotowanie maila
            MailMessage msg = new MailMessage();
            // Sender and recipient are the same fixed address, and the mail has a single
            // recipient.
            msg.From = new System.Net.Mail.MailAddress("komis@firma.example", "Obsługa komisowa");

            string adres = "komis@firma.example";

            MailAddress adresat = new MailAddress(adres);
            msg.To.Add(adresat);

            msg.Subject = tytul;
            msg.Body = tresc;

            SmtpClient client = new SmtpClient();
            // adres e-mail i hasło do konta
            client.Credentials = new System.Net.NetworkCredential(konto, haslo);
            // adres serwera, 
            client.Host = serwer;
            // Port 587 is the standard mail submission port.
            client.Port = 587;

            // Up to three send attempts, with a 2000 ms pause before each retry, so a failing
            // server blocks the calling web method for at least about 4 seconds plus the send
            // timeouts. Only the third failure is recorded in SVLog, and no send failure reaches
            // the caller. This matters because callers invoke this method from inside their own
            // catch blocks.
            try
            {
                client.Send(msg);
            }
            catch
            {
                try
                {
                    Thread.Sleep(2000);
                    client.Send(msg);
                }
                catch
                {
                    try
                    {
                        Thread.Sleep(2000);
                        client.Send(msg);
                    }
                    catch (Exception exx)
                    {
                       sv.ZapiszBlad("WyslijMailBledowKomisu",
                           String.Format("Nie udało się wysłać maila pod adres: {0}", adres), exx);
                    }
                }
            }
        }

        /// <summary>
        /// Guarded by a different fixed number than the string[] methods. After resolving the
        /// branches, it selects the source branch and returns the result of
        /// SVKomis.PrzygotoawnieKomisu for it. It sets the static branch but not KierunekDane, and
        /// it has no try block, so exceptions reach the SOAP caller.
        /// </summary>
        [WebMethod]
        public bool Przygotowanie(int numer, string motonet, string fiks)
        {
            if (numer != 29873029)
            {
                return false;
            }

            // Receives the third output of CzyFiliaKomis, the source branch, which matches
            // filiaZrodloId in the other methods.
            int idFilia;
            string prefixFilia;
            int idKomisFilia;

            if (new SVUzytkownik().CzyFiliaKomis(fiks, motonet, out prefixFilia, out idKomisFilia, out idFilia) == false)
            {
                return false;
            }

            SelroTro.Ogolne.CLOgolne.AktualnieWybranaFilia = idFilia;
            return new SVKomis().PrzygotoawnieKomisu(idFilia);
        }

        /// <summary>
        /// Uses the same number check as Przygotowanie, then delegates entirely to
        /// SVKomis.PrzyjmijDostawyKomisoweAdmin. It takes no branch codes and sets no static branch
        /// settings before the call.
        /// </summary>
        [WebMethod]
        public bool PrzyjmijDostawyKomisoweAdmin(int numer)
        {
            if (numer != 29873029)
            {
                return false;
            }

            return new SVKomis().PrzyjmijDostawyKomisoweAdmin();
        }

        /// <summary>
        /// Has SVKomis.SprawdzSkasowanePozycje process deleted consignment items, passing the
        /// active MP address, the source branch and the supplier's consignment values. The outcome
        /// is reported both in the log and in sukces, which that call can set to false through ref.
        /// </summary>
        [WebMethod]
        public string[] SkasujPozycjeZKomisu(int klucz, string fiks, string motonet, out bool sukces)
        {
            List<string> log = new List<string>();
            sukces = true;
            StringBuilder sw = new StringBuilder();
            string prefixFiliaKomis = "";

            try
            {
                string tekst = "";

                if (klucz != 5894783)
                {
                    sukces = false;
                    WpiszDoLogu(log, "Błędny klucz");
                    return log.ToArray();
                }

                SVKomis s = new SVKomis();
                SVUzytkownik u = new SVUzytkownik();

                int filiaKomisIdTmp = 0;
                int filiaZrodloIdTmp;

                if (u.CzyFiliaKomis(fiks, motonet, out prefixFiliaKomis, out filiaKomisIdTmp, out filiaZrodloIdTmp) == false)
                {
                    sukces = false;
                    WpiszDoLogu(log, "Brak wybranej filii komisowej");
                    return log.ToArray();
                }
                else
                {
                    tekst = String.Format("{1} Rozpoczęcie usuwanie pozycji z komisu {0}", prefixFiliaKomis, DateTime.Now);

                    sw.Append(tekst);
                    sw.AppendLine();

                    WpiszDoLogu(log, " Rozpoczęcie usuwanie pozycji z komisu dla " + prefixFiliaKomis);

                    SelroTro.Ogolne.CLOgolne.AktualnieWybranaFilia = filiaZrodloIdTmp;
                    SelroTro.Ogolne.CLOgolne.KierunekDane = SelroTro.Ogolne.ZwrotnicaRodzaj.MOTONET;

                    SelroTro.ObiektyDanych.CLDostawcaOnLine dostawca =
                        SelroTro.ObiektyDanych.CLDostawcaOnLine.ZwrocDostawceMPF(filiaZrodloIdTmp);

                    // The client is built only to obtain the active address; that address string,
                    // not the client, is passed to SprawdzSkasowanePozycje.
                    string wsAktywnyAdres = (new SelroTro.UslugiZewnetrzne.CLDostawcaKomisMP(dostawca.WS1, dostawca.WS2, dostawca.KomisFiks, dostawca.KomisMotonet, dostawca.KomisPin)).ZwrocAktywnyAdresWS();
                    // Here the "aaa" check also clears sukces, so the caller sees the failure
                    // without reading the log.
                    if (wsAktywnyAdres == "aaa")
                    {
                        sukces = false;
                        tekst = "Wystąpił błąd podczas usuwania pozycji z komisu - WS w MP nie odpowiada";

                        sw.AppendFormat("{0} {1}", DateTime.Now, tekst);

                        WyslijMailBledowKomisu(sw.ToString(), prefixFiliaKomis);

                        sv.ZapiszBlad("SkasujPozycjeZKomisu", tekst, null);

                        WpiszDoLogu(log, tekst);

                        return log.ToArray();
                    }

                    // The returned messages are logged and mailed only when sukces comes back
                    // false; on success they are not added to the log.
                    string[] komunikaty = s.SprawdzSkasowanePozycje(wsAktywnyAdres, filiaZrodloIdTmp, dostawca.KomisFiks,
                        dostawca.KomisMotonet, dostawca.KomisPin, ref sukces);

                    if (sukces == false)
                    {
                        WpiszDoLogu(log, "Nie udało się wykonać usuwania pozycji z komisu !!!");
                        // Uses the array overload, so each message becomes its own timestamped
                        // entry, and a null array adds nothing.
                        WpiszDoLogu(log, komunikaty);

                        sw.AppendLine();
                        foreach (string kom in komunikaty)
                        {
                            sw.Append(kom);
                            sw.AppendLine();
                        }

                        WyslijMailBledowKomisu(sw.ToString(), prefixFiliaKomis);

                        return log.ToArray();
                    }

                    WpiszDoLogu(log, "Wykonano usuwanie pozycji komisowych");
                    return log.ToArray();

                }
            }
            catch (Exception ex)
            {
                // Any exception thrown after the key check, including one from the supplier lookup
                // or SprawdzSkasowanePozycje, ends with sukces false.
                sukces = false;

                log.Add("Wystąpił wyjątek podczas usuwania pozycji komisu");
                log.Add(ex.Message);
                log.Add(ex.StackTrace);

                sv.ZapiszBlad("SkasujPozycjeZKomisu", "Wystąpił wyjątek podczas usuwania pozycji komisu", ex);

                sw.AppendLine();
                sw.Append("Wystąpił wyjątek podczas usuwania pozycji komisu");
                sw.AppendLine();
                sw.Append(ex.Message);

                WyslijMailBledowKomisu(sw.ToString(), prefixFiliaKomis);

                return log.ToArray();
            }
        }

        /// <summary>
        /// Prefixes each entry with DateTime.Now, formatted in the current culture, and a colon,
        /// for example "&lt;time&gt;: Błędny klucz".
        /// </summary>
        private void WpiszDoLogu(List<string> log, string kom)
        {
            log.Add(DateTime.Now.ToString() + ": " + kom);
        }

        /// <summary>
        /// Each element gets its own DateTime.Now call, so timestamps within one batch can differ
        /// slightly. A null array is ignored rather than throwing.
        /// </summary>
        private void WpiszDoLogu(List<string> log, string[] kom)
        {
            if (kom == null)
            {
                return;
            }

            foreach (string kom1 in kom)
            {
                log.Add(DateTime.Now.ToString() + ": " + kom1);
            }
        }
    }
}

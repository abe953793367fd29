/*
 * Serves offer and price-list files to client programs and returns discount data for a contractor.
 * Each file method splits the incoming number on '|' into a number and a currency. It then builds
 * a file name from a fixed directory, a fixed stem and the currency, and reads the file through
 * PobierzPlikZCache from WSBazowy. Large files go out in two steps: a size call returns the byte
 * count and package count, and each package is then fetched by index from the same file. Download
 * calls look up the contractor by fiks and motonet number only to put its id in the request log;
 * exceptions go to the error log.
 */
using System;
using System.Data;
using System.IO;
using System.Web.Services;
using SelroTro.MotoDB;



namespace SelroTro.ProfiBiznesWS
{
    [WebService(Namespace = "http://selrotro.pl/")]
    public class WSMotoOferta : SelroTro.ProfiBiznesWS.WSBazowy
    {
        #region metody prywatne

        /// <summary>
        /// Shared body of the price-list download. metoda is only the name written to the request
        /// log, which lets ZwrocCennik record itself as ZalogujPobranieCennika. Returns the whole
        /// bazah004 file for the currency, or null when anything in the try block throws, including
        /// contractor id text that int.Parse cannot read.
        /// </summary>
        private byte[] zwrocCennik(string fiks, string motonet, string wersja, string metoda)
        {
            string waluta = "";
            CLCachePlik cache = null;
            try
            {
                // The version text must contain at least one '|'. With no separator, Split returns
                // a single element and the call is refused; segments after the second are ignored.
                string[] wersjatab = wersja.Split(new char[] { '|' });
                if (wersjatab.GetLength(0) == 1)
                {
                    throw new Exception("Nieprawidłowy numer autoryzacyjny: " + wersja);
                }
                wersja = wersjatab[0];
                // Path.GetFileName keeps only the last path segment, so any directory part is
                // dropped before the currency is joined into the file name. For example
                // "3.1|x/EUR" gives waluta "EUR" and the file bazah004EUR.exe.
                waluta = Path.GetFileName(wersjatab[1]);
                // The marker value "aaa" is replaced by PLN, giving bazah004PLN.exe.
                if (waluta == "aaa")
                    waluta = "PLN";
                string sciezka;
                // sciezka comes back from the cache lookup and is used only in the log text below.
                cache = PobierzPlikZCache(pathOfertaPH + "bazah004" + waluta + ".exe", out sciezka, false);
                DataRow kontrahent = ZaladujKontrahenta(fiks, motonet);
                int kontr_id = 0;
                // A contractor that is not found leaves kontr_id at 0, so the file is still
                // returned and the log entry carries id 0.
                if (kontrahent != null)
                    kontr_id = int.Parse(kontrahent["kontr_id"].ToString());
                WebServiceLogger.ZapiszPytanieWsLog("", "WS " + wersja + " " + waluta + " " + sciezka, kontr_id, metoda, "", "");
            }
            catch (Exception ex)
            {
                WebServiceLogger.ZapiszWLoguBlad("PobierzOferteCenyMC", string.Empty, ex);
                return null;
            }
            // Reached only when the whole try block ran, so cache has been assigned by
            // PobierzPlikZCache.
            return cache.ZwrocPlik();
        }

        #endregion metody prywatne

        #region metody publiczne

        /// <summary>
        /// Funkcja zwraca rozmiar oferty oraz liczbę paczek, w której oferta będzie zwracana
        /// </summary>
        /// <param name="numer"></param>
        /// <param name="liczba_paczek"></param>
        /// <returns></returns>
        [WebMethod(Description = "Funkcja zwracająca rozmiar oferty oraz liczbę paczek, w której oferta będzie zwracana")]
        public int ZwrocRozmiarOferty(string numer, out int liczba_paczek)
        {
            string waluta = "";
            CLCachePlik cache = null;
            try
            {
                // Uses the same '|' parsing and currency rule as the price-list download, on the
                // bazah002 stem. ZwrocPaczkeOferty reads that same file from pathOfertaPH, so both
                // calls see the same file.
                string[] numertab = numer.Split(new char[] { '|' });
                if (numertab.GetLength(0) == 1)
                {
                    throw new Exception("Nieprawidłowy numer autoryzacyjny: " + numer);
                }
                numer = numertab[0];
                waluta = Path.GetFileName(numertab[1]);
                if (waluta == "aaa")
                    waluta = "PLN";
                string sciezka;
                cache = PobierzPlikZCache(pathOfertaPH + "bazah002" + waluta + ".exe", out sciezka, false);
            }
            catch (Exception ex)
            {
                WebServiceLogger.ZapiszWLoguBlad("ZwrocRozmiarOferty", string.Empty, ex);
            }
            // Returns the file size and sets liczba_paczek from the cached file. This call does no
            // contractor lookup and writes no request log.
            return cache.ZwrocWielkoscPliku_LiczbePaczek(out liczba_paczek);
        }

        /// <summary>
        /// Funkcja zwraca kolejną paczkę danych oferty
        /// </summary>
        /// <param name="numer"></param>
        /// <param name="numer_paczki"></param>
        /// <returns></returns>
        [WebMethod(Description = "Funkcja zwracająca kolejną paczkę danych oferty")]
        public byte[] ZwrocPaczkeOferty(string fiks, string motonet, string numer, int numer_paczki)
        {
            string waluta = "";
            CLCachePlik cache = null;
            try
            {
                string[] numertab = numer.Split(new char[] { '|' });
                if (numertab.GetLength(0) == 1)
                {
                    throw new Exception("Nieprawidłowy numer autoryzacyjny: " + numer);
                }
                numer = numertab[0];
                waluta = Path.GetFileName(numertab[1]);
                if (waluta == "aaa")
                    waluta = "PLN";
                string sciezka;
                // Same file as ZwrocRozmiarOferty; numer_paczki is handed to ZwrocPlikCzesc as
                // given, with no range check here.
                cache = PobierzPlikZCache(pathOfertaPH + "bazah002" + waluta + ".exe", out sciezka, false);
                if (numer_paczki == 0)   //przy 0 zwracanej paczce - logujemy, co i komu wysłaliśmy
                {
                    // Only package 0 triggers the lookup, so a download of many packages costs one
                    // contractor query and one log entry.
                    DataRow kontrahent = ZaladujKontrahenta(fiks, motonet);
                    int kontr_id = 0;
                    if (kontrahent != null)
                        kontr_id = int.Parse(kontrahent["kontr_id"].ToString());
                    WebServiceLogger.ZapiszPytanieWsLog("WS " + numer + " " + waluta + " " + sciezka, "", kontr_id, "ZalogujPobranieOferty", "", "");
                }
            }
            catch (Exception ex)
            {
                WebServiceLogger.ZapiszWLoguBlad("ZwrocRozmiarOferty", string.Empty, ex);
            }
            // The null-conditional returns null when the cache lookup never ran, for example after
            // a number without '|'. Otherwise the requested package is returned.
            return cache?.ZwrocPlikCzesc(numer_paczki);
        }

        /// <summary>
        /// Funkcja zwraca cennik w postaci pliku *.exe
        /// </summary>
        /// <param name="fiks"></param>
        /// <param name="motonet"></param>
        /// <param name="wersja"></param>
        /// <returns></returns>
        [WebMethod(Description = "Funkcja zwracająca cennik w ramach oferty")]
        public byte[] ZwrocCennik(string fiks, string motonet, string wersja)
        {
            // Passes the log name of the separate ZalogujPobranieCennika method instead of its
            // own.
            return zwrocCennik(fiks, motonet, wersja, "ZalogujPobranieCennika");
        }

        [WebMethod]
        public string ZalogujPobranieOferty(string fiks, string motonet, string wersja, string plik)
        {
            // Returns "aaa" unless the version has exactly three '|'-separated parts and the
            // middle one equals a fixed literal; otherwise it returns an empty string. For example
            // "1.0|7294|x" gives "" and "1.0|7294" gives "aaa". fiks, motonet and plik are not
            // read.
            string[] wersjatab = wersja.Split(new char[] { '|' });
            if (wersjatab.Length != 3)
            {
                return "aaa";
            }
            if (wersjatab[1] != "7294")
            {
                return "aaa";
            }
            return "";
        }

        [WebMethod]
        public string ZalogujPobranieCennika(string fiks, string motonet, string wersja, string plik)
        {
            // Same check and same results as ZalogujPobranieOferty.
            string[] wersjatab = wersja.Split(new char[] { '|' });
            if (wersjatab.Length != 3)
            {
                return "aaa";
            }
            if (wersjatab[1] != "7294")
            {
                return "aaa";
            }
            return "";
        }

        /// <summary>
        /// Funkcja zwraca wszystkie grupy rabatowe kontrahenta wraz z wartością
        /// </summary>
        /// <param name="fiks"></param>
        /// <param name="nr_kontrahenta_motonet"></param>
        /// <returns></returns>
        [WebMethod(Description = "Funkcja zwraca numery grup rabatowych i wartość procentową przypisaną do podanego kontrahenta")]
        public System.Collections.Generic.List<string> PobierzSiatkeRabatow(string fiks, string nr_kontrahenta_motonet)
        {
            // wynik stays null if the contractor lookup itself throws, and null is then returned.
            System.Collections.Generic.List<string> wynik = null;
            SVRabaty svr = new SVRabaty();
            try
            {
                DataRow kontrahent = ZaladujKontrahenta(fiks, nr_kontrahenta_motonet);
                if (kontrahent == null)
                {
                    // The message is stored in the result before the throw. The catch below logs
                    // the failure, and the caller still receives a one-element list with the
                    // message instead of null.
                    wynik = new System.Collections.Generic.List<string>();
                    wynik.Add("Błąd autoryzacji użytkownika. Fiks: " + fiks + " Nr kontrahenta: " + nr_kontrahenta_motonet);
                    throw new Exception("Błąd autoryzacji użytkownika");
                }
                int kontr_id = int.Parse(kontrahent["kontr_id"].ToString());
                wynik = svr.ZwrocRabatyKontrahenta(kontr_id, 0, true);
                string sciezka;
                // If the "fiks|number" pair occurs anywhere in KlientCenyDetal.txt, every discount
                // is reported as 0. The check is a substring search on the whole text, not a
                // per-line comparison.
                CLCachePlik cache = PobierzPlikZCache(WSBazowy.pathMotoBiznesWS + "KlientCenyDetal.txt", out sciezka, true);
                if (cache != null && cache.ZwrocPlikTekst().Contains(fiks + "|" + nr_kontrahenta_motonet))
                {
                    System.Collections.Generic.List<string> listaZRabatamiZero = new System.Collections.Generic.List<string>();
                    foreach (string s in wynik)
                    {
                        // Each entry is split on '|' and its second field is replaced; for example
                        // "G12|15" becomes fields G12 and 0 before ZbudujStringDoListy rebuilds
                        // it. An entry without '|' throws here, and the caller then gets the
                        // unzeroed list, because wynik is reassigned only after the loop.
                        string[] stab = s.Split(new char[] { '|' });
                        stab[1] = "0";
                        listaZRabatamiZero.Add(ZbudujStringDoListy(stab));
                    }
                    wynik = listaZRabatamiZero;
                }
                // The request is logged only when everything above succeeded; failures are
                // recorded by the catch instead.
                WebServiceLogger.ZapiszPytanieWsLog("", "", kontr_id, "PobierzSiatkeRabatow", "", "");
            }
            catch (Exception ex)
            {
                WebServiceLogger.ZapiszWLoguBlad("PobierzSiatkeRabatow fiks: " + fiks + " nrkl: " + nr_kontrahenta_motonet, string.Empty, ex);
            }
            return wynik;
        }

        /// <summary>
        /// Funkcja zwraca słownik grup rabatowych
        /// </summary>
        /// <param name="fiks"></param>
        /// <param name="nr_kontrahenta_motonet"></param>
        /// <returns></returns>
        [WebMethod(Description = "Funkcja zwraca definicję słownika grup rabatowych")]
        public System.Collections.Generic.List<string> ZwrocGrupyRabatowe(string fiks, string nr_kontrahenta_motonet)
        {
            System.Collections.Generic.List<string> wynik = null;
            SVRabaty svr = new SVRabaty();
            try
            {
                // The contractor is looked up only for the log id. The dictionary is returned even
                // when no contractor matches, and kontr_id is then 0.
                DataRow kontrahent = ZaladujKontrahenta(fiks, nr_kontrahenta_motonet);
                int kontr_id = 0;
                if (kontrahent != null)
                    kontr_id = int.Parse(kontrahent["kontr_id"].ToString());
                wynik = svr.ZwrocGrupyRabatowe();
                WebServiceLogger.ZapiszPytanieWsLog("", "", kontr_id, "ZwrocGrupyRabatowe", "", "");
            }
            catch (Exception ex)
            {
                WebServiceLogger.ZapiszWLoguBlad("ZwrocGrupyRabatowe fiks: " + fiks + " nrkl: " + nr_kontrahenta_motonet, string.Empty, ex);
            }
            // null when the lookup or the dictionary load threw.
            return wynik;
        }

        /// <summary>
        /// Funkcja zwraca rozmiar cennika oraz liczbę paczek, w której cennik będzie zwracany
        /// </summary>
        /// <param name="numer"></param>
        /// <param name="liczba_paczek"></param>
        /// <returns></returns>
        [WebMethod(Description = "Funkcja zwracająca rozmiar oferty oraz liczbę paczek, w której oferta będzie zwracana")]
        public int ZwrocRozmiarCennika(string numer, out int liczba_paczek)
        {
            string waluta = "";
            CLCachePlik cache = null;
            try
            {
                // Same parsing as ZwrocRozmiarOferty. The bazah004 file here comes from
                // pathOfertaMP, while zwrocCennik reads bazah004 from pathOfertaPH.
                string[] numertab = numer.Split(new char[] { '|' });
                if (numertab.GetLength(0) == 1)
                {
                    throw new Exception("Nieprawidłowy numer autoryzacyjny: " + numer);
                }
                numer = numertab[0];
                waluta = Path.GetFileName(numertab[1]);
                if (waluta == "aaa")
                    waluta = "PLN";
                string sciezka;
                cache = PobierzPlikZCache(pathOfertaMP + "bazah004" + waluta + ".exe", out sciezka, false);
            }
            catch (Exception ex)
            {
                WebServiceLogger.ZapiszWLoguBlad("ZwrocRozmiarCennika", string.Empty, ex);
            }
            return cache.ZwrocWielkoscPliku_LiczbePaczek(out liczba_paczek);
        }

        /// <summary>
        /// Funkcja zwraca rozmiar cennika detalicznego oraz liczbę paczek, w której cennik będzie zwracany
        /// </summary>
        /// <param name="numer"></param>
        /// <param name="liczba_paczek"></param>
        /// <returns></returns>
        [WebMethod(Description = "Funkcja zwracająca rozmiar oferty oraz liczbę paczek, w której oferta będzie zwracana")]
        public int ZwrocRozmiarCennikaGP(string numer, out int liczba_paczek)
        {
            CLCachePlik cache = null;
            try
            {
                // The number must still contain '|', but the file is always cennikGP.zip; the
                // currency part does not change which file is measured.
                string[] numertab = numer.Split(new char[] { '|' });
                if (numertab.GetLength(0) == 1)
                {
                    throw new Exception("Nieprawidłowy numer autoryzacyjny: " + numer);
                }
                numer = numertab[0];
                string waluta = numertab[1];
                if (waluta == "aaa")
                    waluta = "PLN";
                string sciezka;
                cache = PobierzPlikZCache(pathOfertaGP + "cennikGP.zip", out sciezka, false);
            }
            catch (Exception ex)
            {
                WebServiceLogger.ZapiszWLoguBlad("ZwrocRozmiarCennika", string.Empty, ex);
            }
            return cache.ZwrocWielkoscPliku_LiczbePaczek(out liczba_paczek);
        }

        [WebMethod(Description = "Funkcja zwraca cennik detaliczny wg ustalonego formatu")]
        public byte[] zwrocCennikGP(string fiks, string motonet, string wersja)
        {
            string waluta = "";
            CLCachePlik cache = null;
            try
            {
                // The currency is taken without Path.GetFileName here. It only goes into the log
                // text, and the file is always cennikGP.zip.
                string[] wersjatab = wersja.Split(new char[] { '|' });
                if (wersjatab.GetLength(0) == 1)
                {
                    throw new Exception("Nieprawidłowy numer autoryzacyjny: " + wersja);
                }
                wersja = wersjatab[0];
                waluta = wersjatab[1];
                if (waluta == "aaa")
                    waluta = "PLN";
                string sciezka;
                cache = PobierzPlikZCache(pathOfertaGP + "cennikGP.zip", out sciezka, false);
                System.Collections.Generic.List<string> logotab = new System.Collections.Generic.List<string>();
                logotab.Add("WS " + wersja + " " + waluta + " " + sciezka);
                DataRow kontrahent = ZaladujKontrahenta(fiks, motonet);
                int kontr_id = 0;
                if (kontrahent != null)
                    kontr_id = int.Parse(kontrahent["kontr_id"].ToString());
                // The log text goes in the first argument, as in ZwrocPaczkeOferty; zwrocCennik
                // puts it in the second.
                WebServiceLogger.ZapiszPytanieWsLog("WS " + wersja + " " + waluta + " " + sciezka, "", kontr_id, "ZwrocCennikGP", "", "");
            }
            catch (Exception ex)
            {
                WebServiceLogger.ZapiszWLoguBlad("zwrocCennikGP", string.Empty, ex);
                // On any exception this method returns null without reaching the cache object.
                return null;
            }
            return cache.ZwrocPlik();
        }

        #endregion metody publiczne

        #region metody testowe

        [WebMethod]
        public string Test(string numer)
        {
            // Returns exactly what was sent, with no authorization, file access or logging.
            return numer;
        }

        #endregion metody testowe
    }
}

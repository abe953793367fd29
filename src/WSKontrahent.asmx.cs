/*
 * Exposes contractor operations as ASMX web methods: lookup and paging, saving and updating,
 * discounts, branch and sub-contractor links, edit locks, EDI settings and transmissions, postal
 * code (PNA) dictionaries and MotoProfit values. Every web method except CzyBlokadaKontrahenta
 * first calls the inherited SprawdzAutoryzacje. When that returns false, the method returns a
 * fixed value without reaching any service. Otherwise it creates a fresh service object (mostly
 * SVKontrahent, also SVRabaty, SVSprzedaz, SVWierzytelnosc, DiscountRepository or EnovaService)
 * and returns its result unchanged, so this class keeps no state between calls. Its only logic of
 * its own is parsing discount strings into a dictionary before they are saved.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using SelroTro.MotoCls;
using SelroTro.MotoDB;
using System.Collections.Generic;
using SelroTro.MotoCls.Kontrahent;
using SelroTro.MotoDB.Dtos;
using SelroTro.MotoDB.Kontrahent.Models;
using PBR.Discounts.Repository.Models;
using PBR.Discounts.Repository.Repositories;
using PBR.Enova.Export;


namespace SelroTro.ProfiBiznesWS
{
    /// <summary>
    /// Summary description for WSKontrahent
    /// </summary>
    [WebService(Namespace = "http://partswholesale.example/")]
    public class WSKontrahent : WSBazowy
    {
        #region Web Methods

        /// <summary>
        /// Załaduj stronę kontrahentów.
        /// </summary>
        /// <param name="sort">Kolumna sortowania.</param>
        /// <param name="wartosc_sortu">Wartość do sortowania.</param>
        /// <param name="kontr_id">Id kontrahenta dla sortowania.</param>
        /// <param name="ile">Ile wierszy w stronie.</param>
        /// <param name="dol_gora">Kierunek sortowania.</param>
        /// <param name="aktywni_wszyscy">Flaga aktywni/wszyscy.</param>
        /// <param name="typ">0-Liczba, 1-Tekst, 2-Data.</param>
        /// <param name="nr_obslugi">Numer obsługi.</param>
        /// <param name="ostatnia">Załaduj ostatnią stronę.</param>
        /// <param name="filtr">Fraza filtra.</param>
        /// <returns>Strona kontrahentów / null</returns>
        [WebMethod]
        public string[] ZaladujKontrahentowStrona(string sort, string wartosc_sortu, int kontr_id, int ile, bool dol_gora,
            bool aktywni_wszyscy, int typ, int nr_obslugi, bool ostatnia, string filtr, MotoDB.Dtos.ContractorSearchCriteria searchCriteria)
        {
            // The authorization gate comes before anything else, so a rejected caller never causes
            // a database query for the page.
            if (!SprawdzAutoryzacje())
            {
                // Null is the failure value here, and it is also the documented result for a page
                // that could not be loaded, so callers cannot tell the two cases apart.
                return null;
            }
            SVKontrahent s = new SVKontrahent();
            // All eleven arguments, including searchCriteria, go to SVKontrahent in the same order
            // and unchanged; this method adds no sorting, paging or filtering of its own.
            return s.ZaladujKontrahentowStrona(sort, wartosc_sortu, kontr_id, ile, dol_gora, aktywni_wszyscy, typ, nr_obslugi, ostatnia, filtr, searchCriteria);
        }

        /// <summary>
        /// Załaduj kontrahenta po numerze id.
        /// </summary>
        /// <param name="kontr_id">Numer id kontrahenta.</param>
        /// <returns>Dane kontrahenta - lub null, jeśli nie takiego numeru</returns>
        [WebMethod]
        public DataTable ZaladujKontrahenta(int kontr_id)
        {
            if (!SprawdzAutoryzacje())
            {
                // Null here matches the documented result for an id that does not exist.
                return null;
            }
            SVKontrahent s = new SVKontrahent();
            // Calls the int overload of SVKontrahent.ZaladujKontrahenta; ZaladujKontrahentaPoSkrot
            // reaches the same service method name through its string overload.
            return s.ZaladujKontrahenta(kontr_id);
        }

        /// <summary>
        /// Załaduj kontrahenta po skrócie.
        /// </summary>
        /// <param name="skrot">Skrót kontrahenta</param>
        /// <returns>Dane kontrahenta</returns>
        [WebMethod]
        public DataTable ZaladujKontrahentaPoSkrot(string skrot)
        {
            // The same gate and null result as the id lookup above.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            SVKontrahent s = new SVKontrahent();
            // The string argument selects the overload that looks the contractor up by
            // abbreviation instead of by id.
            return s.ZaladujKontrahenta(skrot);
        }

        /// <summary>
        /// Załaduj nazwy wszystkich kontrahentów ze skrótami.
        /// </summary>
        /// <param name="tylko_aktywni">Czy załadować tylko aktywnych.</param>
        /// <param name="nr_obslugi">Numer obsługi.</param>
        /// <returns>Zwraca datatable z danymi lub null.</returns>
        [WebMethod]
        public DataTable ZaladujWszystkichKontrahentow(bool tylko_aktywni, int nr_obslugi)
        {
            if (!SprawdzAutoryzacje())
            {
                // Null on a failed check; the service may also return null, as the summary notes.
                return null;
            }
            SVKontrahent s = new SVKontrahent();
            // Both flags pass through untouched, so filtering by active state and by service
            // number happens entirely in the service.
            return s.ZaladujWszystkichKontrahentow(tylko_aktywni, nr_obslugi);
        }

        /// <summary>
        /// Zapisz kontrahenta.
        /// </summary>
        /// <param name="values">Obiekty klasy CLInsert z parametrami.</param>
        /// <param name="skrot">Skrot.</param>
        /// <param name="rabaty">Rabaty w formacie: baza|rabat|priorytet. Priorytet z zakresu [0,3] o ile mamy do czynienia ze skidką produktową.</param>
        /// <param name="brak_bezpiecznika">Identyfikatory baz, dla których nie ma bezpiecznika.</param>
        /// <param name="min_marza">Tablica baz MARZA dla kontrahenta o postaci: baza|min_marza.</param>
        /// <param name="uzytid">Identyfikator użytkownika zapisującego.</param>
        /// <param name="kontr_id">Identyfikator utworzonego kontrahenta.</param>
        /// <returns>Status.</returns>
        [WebMethod]
        public char ZapiszKontrahenta(ContractorInsertParameterDto[] values, string skrot, List<string> rabaty,
                                      int[] brak_bezpiecznika, string[] min_marza, int uzytid,
                                      DcKontrOdbiorca odbiorca,
                                      out int kontr_id)
        {
            // An out parameter must be assigned before any return, so -1 is set first. A caller
            // that gets the ' ' status after a failed authorization therefore also sees kontr_id =
            // -1.
            kontr_id = -1;
            if (!SprawdzAutoryzacje())
            {
                // A space character is the failure status; every other status character comes from
                // SVKontrahent.ZapiszKontrahenta.
                return ' ';
            }
            // Re-keys the discount strings by base id, so the service receives at most one entry
            // per base.
            var rabatyDict = new Dictionary<int, String>();
            // Each entry must have the form base|discount|priority. A null list makes the foreach
            // throw. An entry with fewer than three segments throws IndexOutOfRangeException, and
            // a non-numeric base makes Int32.Parse throw FormatException. All of these happen
            // before anything is saved.
            foreach(var rabat in rabaty){
                var segments = rabat.Split('|');
                // Example: "5|12.5|2" becomes key 5 with value "12.5|2". The indexer overwrites
                // instead of adding, so with duplicate base ids the last entry in the list wins,
                // and any segments after the third are dropped.
                rabatyDict[Int32.Parse(segments[0])] = segments[1] + "|" + segments[2];
            }
            SVKontrahent s = new SVKontrahent();
            // The raw list is replaced by the parsed dictionary; the id of the new contractor
            // comes back from the service through the out argument.
            return s.ZapiszKontrahenta(values, skrot, rabatyDict, brak_bezpiecznika, min_marza, uzytid, odbiorca,
                                       out kontr_id);
        }

        /// <summary>
        /// Importuj rabaty kontrahenta.
        /// </summary>
        /// <param name="kontr_id">Identyfikator kontrahenta.</param>
        /// <param name="rabaty">Rabaty w formacie: baza|rabat|priorytet. Priorytet z zakresu [0,3] o ile mamy do czynienia ze skidką produktową.</param>
        /// <returns>Status.</returns>
        [WebMethod]
        public bool ImportujRabatyKontrahenta(int kontr_id, List<string> rabaty)
        {
            if (!SprawdzAutoryzacje())
            {
                // False on a failed check is the same value as a failed import.
                return false;
            }
            // Same base|discount|priority parsing as in ZapiszKontrahenta, with the same
            // exceptions for malformed entries and last-wins behaviour for duplicate bases.
            var rabatyDict = new Dictionary<int, String>();
            foreach (var rabat in rabaty)
            {
                var segments = rabat.Split('|');
                rabatyDict[Int32.Parse(segments[0])] = segments[1] + "|" + segments[2];
            }
            // Importing discounts goes to SVRabaty, not SVKontrahent.
            SVRabaty s = new SVRabaty();
            // The dictionary is keyed by base id and holds "discount|priority" strings.
            return s.ImportujRabatyKontrahenta(kontr_id, rabatyDict);
        }

        /// <summary>
        /// Zwraca MotoProfit mnożnik.
        /// </summary>
        /// <param name="kontr_id">Id kontrahenta.</param>
        /// <returns>MotoProfit mnożnik.</returns>
        [WebMethod]
        public decimal? ZwrocMotoProfitMnoznik(int kontr_id)
        {
            if (!SprawdzAutoryzacje())
            {
                // The nullable return type lets null mark a failed authorization without clashing
                // with any real multiplier, including zero.
                return null;
            }
            SVKontrahent s = new SVKontrahent();
            // The multiplier comes straight from the service for the given contractor id.
            return s.ZwrocMotoProfitMnoznik(kontr_id);
        }
        
        /// <summary>
        /// Zwraca MotoProfit segment.
        /// </summary>
        /// <param name="kontr_id">Id kontrahenta.</param>
        /// <returns>MotoProfit segment.</returns>
        [WebMethod]
        public string ZwrocMotoProfitSegment(int kontr_id)
        {
            if (!SprawdzAutoryzacje())
            {
                // Null on a failed check; a contractor without a segment may also come back from
                // the service as null.
                return null;
            }
            SVKontrahent s = new SVKontrahent();
            // Companion to ZwrocMotoProfitMnoznik; both values are written together by
            // SaveMotoProfit.
            return s.ZwrocMotoProfitSegment(kontr_id);
        }

        /// <summary>
        /// Załaduj słownik sposobów płatności.
        /// </summary>
        /// <returns>Słownik sposobów płatności.</returns>
        [WebMethod]
        public DataTable ZaladujSlownikSposobPlatnosci()
        {
            if (!SprawdzAutoryzacje())
            {
                // Dictionary loads return null on a failed check, so callers must handle a null
                // table.
                return null;
            }
            SVKontrahent s = new SVKontrahent();
            // No argument is needed; the whole payment-method dictionary comes from SVKontrahent.
            return s.ZaladujSlownikSposobPlatnosci();
        }

        /// <summary>
        /// Załaduj słownik obsługi.
        /// </summary>
        /// <returns>Słownik obsługi/null.</returns>
        [WebMethod]
        public DataTable ZaladujSlownikObsluga()
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            SVKontrahent s = new SVKontrahent();
            // The service dictionary is returned as is, with no caching in this class.
            return s.ZaladujSlownikObsluga();
        }

        /// <summary>
        /// Załaduj słownik wielkości faktora.
        /// </summary>
        /// <returns>Załadować nazwy faktorów.</returns>
        [WebMethod]
        public List<string> ZaladujSlownikFaktor()
        {
            if (!SprawdzAutoryzacje())
            {
                // Null on a failed check instead of an empty list, so callers must test for null
                // before iterating.
                return null;
            }
            SVKontrahent s = new SVKontrahent();
            // Factor names come back as a plain list of strings.
            return s.ZaladujSlownikFaktor();
        }

        /// <summary>
        /// Usuń kontrahenta o podanym numerze id.
        /// </summary>
        /// <param name="kontr_id">Numer id kontrahenta.</param>
        /// <returns>Status usunięcia.</returns>
        [WebMethod]
        public bool UsunKontrahenta(int kontr_id)
        {
            if (!SprawdzAutoryzacje())
            {
                // False on a failed check reads the same as a deletion that failed.
                return false;
            }
            SVKontrahent s = new SVKontrahent();
            // Deletion rules, for example refusing a contractor that still has documents, live in
            // the service; SprawdzCzyIstniejaDokumentyKontrahenta is the separate check for
            // documents.
            return s.UsunKontrahenta(kontr_id);
        }

        /// <summary>
        /// Pobierz okres przeterminowania - w celu wyświetlenia go w headerze strony
        /// dodawania/edytowania kontrahenta.
        /// </summary>
        /// <param name="kontr_id">Numer kontrahenta lub -1</param>
        /// <param name="nip">Numer NIP</param>
        /// <param name="filia">Fikcyjny identyfikator filii WZ_DETALE - w szczególności -1</param>
        /// <param name="wz_kwota">Potencjalna kwota wierzytelności do ustawienia w ograniczeniach.</param>
        /// <returns>NULL - gdy nie wiemy, -, + okres przeterminowania.</returns>
        [WebMethod]
        public string ZwrocAktualnePrzeterminowanie(int kontr_id, string nip, bool wz_jako_wierzytelnosc, int filia,
            out decimal wz_kwota)
        {
            // wz_kwota must be assigned before the early return, so -1 is what callers see when
            // authorization fails. On success the service overwrites it through the out argument.
            wz_kwota = -1;
            if (!SprawdzAutoryzacje())
            {
                // Null here is the same value the summary uses for "we don't know".
                return null;
            }
            SVKontrahent s = new SVKontrahent();
            // All five values, including the out amount, are handled by the service; kontr_id may
            // be -1 for a contractor that is not saved yet.
            return s.ZwrocAktualnePrzeterminowanie(kontr_id, nip, wz_jako_wierzytelnosc, filia, out wz_kwota);
        }

        /// <summary>
        /// Aktualizuj pola danego kontrahenta aktywnie.
        /// </summary>
        ///<param name="kontr_id">Id kontrahenta aktualizowanego.</param>
        ///<param name="lista_update">Wartości z bazy dla których aktualizujemy (pole_id,wartosc).</param>
        ///<param name="skrot">Nowa wartość skrotu.</param>
        ///<param name="stary_skrot">Stara wartość skrótu.</param>
        ///<param name="sprawdzaj_skrot">Czy sprawdzać unikalność skrótu.</param>
        ///<param name="record_update">W którym wierszu update.</param>
        ///<param name="uzyt_id">Kto aktualizuje.</param>
        ///<param name="f_hist">Flaga mówi o tym czy aktualizujemy z historyką czy nie.</param>
        [WebMethod]
        public Char AktualizujKontrahenta(int kontr_id, List<ContractorUpdateParameterDto> lista_update, string skrot,
            string stary_skrot, bool sprawdzaj_skrot, int record_update, int uzyt_id, String f_hist,
            DcKontrOdbiorca odbiorca)
        {
            if (!SprawdzAutoryzacje())
            {
                // A space character is the failure status, the same convention as
                // ZapiszKontrahenta.
                return ' ';
            }
            var service = new SVKontrahent();
            // Unlike ZapiszKontrahenta, no discount parsing is done here. The typed update list,
            // both abbreviations and the uniqueness flag go to the service as they are, and it
            // decides whether the abbreviation change is allowed.
            return service.AktualizujKontrahenta(kontr_id, lista_update, skrot, stary_skrot, sprawdzaj_skrot,
                                                 record_update, uzyt_id, f_hist, odbiorca);
        }

        /// <summary>
        /// Metoda pobierająca rabaty kontrahenta, tzn. bazy i wartości rabatów.
        /// </summary>
        /// <param name="kontr_id">Numer kontrahenta.</param>
        /// <param name="baza">Numer bazy, tutaj to działa jako typ jaki zwracamy.</param>
        /// <returns>0-wszystkie wartości, 1-tylko nazwy, 2-s_indeksy, 3-rabat,4-zeruj,5-czas,6-offer_date, 7-id,8-froma,9-to,10-kurs,11-indeks_oryg,12-priorytet. Jeśli coś nie tak to NULL.</returns>
        [WebMethod]
        public List<string> ZwrocRabatyKontrahenta(int kontr_id, int baza, bool zerowac_ujemne)
        {
            if (!SprawdzAutoryzacje())
            {
                // Null on a failed check, which the summary also lists as the result when
                // something goes wrong.
                return null;
            }
            SVRabaty s = new SVRabaty();
            // The baza argument selects which part of the discount data the list holds (0 for all
            // values, 1 for names, and so on, as the summary lists), and zerowac_ujemne goes to
            // SVRabaty unchanged.
            return s.ZwrocRabatyKontrahenta(kontr_id, baza, zerowac_ujemne);
        }

        /// <summary>
        /// Typed counterpart of ZwrocRabatyKontrahenta. It takes the same three arguments but reads
        /// through DiscountRepository and returns DiscountDBO objects instead of strings.
        /// </summary>
        [WebMethod]
        public DiscountDBO[] GetDiscountsForContrahent(int kontr_id, int baza, bool zerowac_ujemne)
        {
            if (!SprawdzAutoryzacje())
            {
                // Same null-on-failure result as the string-based discount method.
                return null;
            }
            DiscountRepository r = new DiscountRepository();
            // A new repository is created per call, so nothing is cached between requests.
            return r.GetDiscountsForContrahent(kontr_id, baza, zerowac_ujemne);
        }

        /// <summary>
        /// Powiedź filie kontrahenta poprzez podanie numeru NIP.
        /// </summary>
        /// <param name="kontr_id">Numer NIP.</param>
        /// <returns>Numery id filii.</returns>
        [WebMethod]
        public string[] ZwrocFilieKontrahentaNIP(decimal kontr_id)
        {
            if (!SprawdzAutoryzacje())
            {
                // Null on a failed check; otherwise an array of branch ids from the service.
                return null;
            }
            SVKontrahent s = new SVKontrahent();
            // The decimal argument is forwarded without conversion or validation.
            return s.ZwrocFilieKontrahentaNIP(kontr_id);
        }

        /// <summary>
        /// Zwróć filie kontrahenta poprzez podanie numeru FIKS.
        /// </summary>
        /// <param name="kontr_id">Numer FIKS.</param>
        /// <returns>Tablica numerów</returns>
        [WebMethod]
        public string[] ZwrocFilieKontrahentaFIKS(decimal kontr_id)
        {
            if (!SprawdzAutoryzacje())
            {
                // Same null-on-failure convention as the NIP variant above.
                return null;
            }
            SVKontrahent s = new SVKontrahent();
            // The FIKS number is forwarded as a decimal, like the NIP in the variant above.
            return s.ZwrocFilieKontrahentaFIKS(kontr_id);
        }

        /// <summary>
        /// Zwróć wierzytelnsći wybranego kontrahenta.
        /// </summary>
        /// <param name="kontr_id">Numery id kontrahentów.</param>
        /// <param name="obsluga_id">Id obslugi.</param>
        /// <returns>Lista wierzytelności do tego kontrahenta.</returns>
        [WebMethod]
        public DataTable ZwrocWierzytelnosciKontrahenta(int[] kontr_id, int obsluga_id, int sposob_plat)
        {
            if (!SprawdzAutoryzacje())
            {
                // Null on a failed check.
                return null;
            }
            SVWierzytelnosc s = new SVWierzytelnosc();
            // Several contractor ids can be passed at once; receivables lookup goes to
            // SVWierzytelnosc, together with the service and payment-method filters.
            return s.ZwrocWierzytelnosciKontrahenta(kontr_id, obsluga_id, sposob_plat);
        }

        /// <summary>
        /// Metoda jest do autouzupełniania kontrahenta.
        /// </summary>
        /// <param name="prefiks">Numer prefiksu.</param>
        /// <returns>Lista nazw.</returns>
        [WebMethod]
        public string[] DajListeKontrahentow(string prefiks)
        {
            if (!SprawdzAutoryzacje())
            {
                // Null instead of an empty array, so an autocomplete client must handle null.
                return null;
            }
            SVKontrahent s = new SVKontrahent();
            // Matching on the prefix is done entirely by the service.
            return s.DajListeKontrahentow(prefiks);
        }

        /// <summary>
        /// Zwróć skrót kraju kontrahenta.
        /// </summary>
        /// <param name="kontr_id">Id kontrahenta.</param>
        /// <returns>Kraj do którego należy kontrahent.</returns>
        [WebMethod]
        public string ZwrocKontrahentKraj(int kontr_id)
        {
            if (!SprawdzAutoryzacje())
            {
                // Null on a failed check; otherwise the country abbreviation string from the
                // service.
                return null;
            }
            SVKontrahent s = new SVKontrahent();
            // Direct pass-through of the contractor id.
            return s.ZwrocKontrahentKraj(kontr_id);
        }

        /// <summary>
        /// Ustaw informację, że właśnie edytuję danego kontrahenta targetowego.
        /// </summary>
        /// <param name="kontr_id">Id kontrahenta.</param>
        /// <param name="uzyt_id">Id użytkownika.</param>
        /// <returns>Czy udało się zablokować.</returns>
        [WebMethod]
        public String ZablokujKontrahentaDoEdycji(int kontr_id, int uzyt_id)
        {
            if (!SprawdzAutoryzacje())
            {
                // Null on a failed check; the string from the service tells whether the lock was
                // taken.
                return null;
            }
            SVSprzedaz s = new SVSprzedaz();
            // Taking, releasing and checking locks (this method, ZwolnijKontrahentaDoEdycji and
            // SprawdzBlokadeKontrahentaDoEdycji) go through SVSprzedaz. Listing and clearing locks
            // (ZaladujZablokowanychKontrahentow and OdblokujKontrahenta) go through SVKontrahent.
            return s.ZablokujKontrahentaDoEdycji(kontr_id, uzyt_id);
        }

        /// <summary>
        /// Ustaw informację że kontrahent został odblokowany.
        /// </summary>
        /// <param name="kontr_id">Numer id kontrahenta.</param>
        [WebMethod]
        public void ZwolnijKontrahentaDoEdycji(int kontr_id)
        {
            if (!SprawdzAutoryzacje())
            {
                // In a void method a failed check returns silently, so the caller gets no sign
                // that the lock was not released.
                return;
            }
            SVSprzedaz s = new SVSprzedaz();
            // Releases by contractor id only; no user id is passed, unlike
            // ZablokujKontrahentaDoEdycji.
            s.ZwolnijKontrahentaDoEdycji(kontr_id);
        }

        /// <summary>
        /// Sprawdź czy można edytować danego kontrahenta czy nie jest edytowany przez innego użytkownika.
        /// </summary>
        /// <param name="kontr_id">Id kontrahenta do sprawdzenia.</param>
        /// <returns></returns>
        [WebMethod]
        public String SprawdzBlokadeKontrahentaDoEdycji(int kontr_id)
        {
            if (!SprawdzAutoryzacje())
            {
                // Null on a failed check, distinct from whatever string the service returns for a
                // locked or free contractor.
                return null;
            }
            SVSprzedaz s = new SVSprzedaz();
            // Reads the lock state set by ZablokujKontrahentaDoEdycji through the same SVSprzedaz
            // service.
            return s.SprawdzBlokadeKontrahentaDoEdycji(kontr_id);
        }

        /// <summary>
        /// Załaduj zablokowanych edycją kontrahentów.
        /// </summary>
        /// <returns>Dane.</returns>
        [WebMethod]
        public DataTable ZaladujZablokowanychKontrahentow()
        {
            if (!SprawdzAutoryzacje())
            {
                // Null on a failed check.
                return null;
            }
            SVKontrahent s = new SVKontrahent();
            // Lists the current edit locks; OdblokujKontrahenta removes one of them.
            return s.ZaladujZablokowanychKontrahentow();
        }

        /// <summary>
        /// Usuń blokadę do edycji kontrahenta o podanym id.
        /// </summary>
        /// <param name="kontr_id">Numer id kontrahenta.</param>
        [WebMethod]
        public void OdblokujKontrahenta(int kontr_id)
        {
            if (!SprawdzAutoryzacje())
            {
                // Returns silently on a failed check; the lock stays in place.
                return;
            }
            SVKontrahent s = new SVKontrahent();
            // Clears the lock through SVKontrahent instead of the SVSprzedaz path used by
            // ZwolnijKontrahentaDoEdycji.
            s.OdblokujKontrahenta(kontr_id);
        }

        /// <summary>
        /// Zwraca tablicę numerów kontrahentów.
        /// </summary>
        /// <returns>Tablica numerów kontrahentów</returns>
        [WebMethod]
        public int[] ZwrocListeKontr_id()
        {
            if (!SprawdzAutoryzacje())
            {
                // Null on a failed check.
                return null;
            }
            SVKontrahent s = new SVKontrahent();
            // The web method name differs from the service method it calls, QueryContractorIds.
            return s.QueryContractorIds();
        }

        /// <summary>
        /// Sprawdź czy w tabeli KONTRAHENT istnieje kontrahent, do którego odsyłają wszystkie rekordy w kolumnie KONTR_MPF
        /// i jacyś inni kontrahenci.
        /// </summary>
        /// <returns>Dane do wyświetlenia na ekranie e.g. Backup.</returns>
        [WebMethod]
        public DataTable SprawdzKontrahentaMPF()
        {
            if (!SprawdzAutoryzacje())
            {
                // Null on a failed check.
                return null;
            }
            SVKontrahent s = new SVKontrahent();
            // Takes no arguments; the check covers the whole contractor table.
            return s.SprawdzKontrahentaMPF();
        }

        /// <summary>
        /// Pobierz wszystkie dane na temat kontrahentów o takim właśnie numerze NIP.
        /// </summary>
        /// <param name="nip">Numer NIP kontrahenta.</param>
        /// <returns>Datatable z danymi lub null</returns>
        [WebMethod]
        public DataTable SprawdzNIP(string nip)
        {
            if (!SprawdzAutoryzacje())
            {
                // Null on a failed check.
                return null;
            }
            SVKontrahent s = new SVKontrahent();
            // The NIP string is forwarded without normalising or validating it here.
            return s.SprawdzNIP(nip);
        }

        /// <summary>
        /// Sprawdź FIKS.
        /// </summary>
        /// <param name="fiks">Numer FIKS.</param>
        /// <returns>Dane kontrahenta(ów) z numerem FIKS</returns>
        [WebMethod]
        public DataTable SprawdzFiks(string fiks)
        {
            if (!SprawdzAutoryzacje())
            {
                // Null on a failed check.
                return null;
            }
            SVKontrahent s = new SVKontrahent();
            // The FIKS string is passed as text here, while ZwrocFilieKontrahentaFIKS takes it as
            // a decimal.
            return s.SprawdzFiks(fiks);
        }

        /// <summary>
        /// Pobierz dane kontrahentów według typu - dostawca/swój, i kraju.
        /// </summary>
        /// <param name="rodzaj">Typ - wszyscy, dostawcy, swoi.</param>
        /// <returns>Dane datatable</returns>
        [WebMethod]
        public DataTable ZaladujKontrahentowRodzajKraj(string rodzaj)
        {
            if (!SprawdzAutoryzacje())
            {
                // Null on a failed check.
                return null;
            }
            SVKontrahent s = new SVKontrahent();
            // The rodzaj string is interpreted by the service.
            return s.ZaladujKontrahentowRodzajKraj(rodzaj);
        }

        /// <summary>
        /// Załaduj historyczne informacje o kontrahencie o podanym dniu i numerze id.
        /// </summary>
        /// <param name="kontr_id">Numer id kontrahenta.</param>
        /// <param name="data">Numer dnia.</param>
        /// <returns>Dane opisujące historyczny stan.</returns>
        [WebMethod]
        public DataTable ZaladujDaneHistKontr(int kontr_id, DateTime data)
        {
            if (!SprawdzAutoryzacje())
            {
                // Null on a failed check.
                return null;
            }
            SVKontrahent s = new SVKontrahent();
            // The full DateTime is forwarded; any truncation to a day happens in the service.
            return s.ZaladujDaneHistKontr(kontr_id, data);
        }

        /// <summary>
        /// Załaduj nazwy wszystkich kontrahentów.
        /// </summary>
        /// <param name="nr_obslugi">Numer obsługi.</param>
        /// <returns>Nazwy kontrahentów z danej obsługi od administratora /null.</returns>
        [WebMethod]
        public DataTable ZaladujNazwyWszystkichKontrahentow(int nr_obslugi)
        {
            if (!SprawdzAutoryzacje())
            {
                // Null on a failed check.
                return null;
            }
            SVKontrahent s = new SVKontrahent();
            // Forwards the service number only.
            return s.ZaladujNazwyWszystkichKontrahentow(nr_obslugi);
        }

        /// <summary>
        /// Załaduj kontrahentów do eksportu.
        /// </summary>
        /// <param name="aktywni_wszyscy">Czy tylko wszyscy.</param>
        /// <param name="nr_obslugi">Numer obsługi.</param>
        /// <param name="admin">Czy użytkownik jest adminem.</param>
        /// <returns>Data table z kolumnami: KONTR_KONTR_ID,KONTR_SKROT, KONTR_NAZWA, KONTR_ULICA, KONTR_ULICA_NR,   KONTR_DROGA_INSTALACJI,
        ///                                  KONTR_MIEJSCOWOSC,  KONTR_KOD,  KONTR_PANSTWO, KONTR_NIP, KONTR_NIP_ - podatnik, KONTR_REGON,
        ///                                  KONTR_NR_KLIENTA, KONTR_UWAGI dla danego kontrahenta.</returns>
        [WebMethod]
        public DataTable EksportKontrahentow(bool aktywni_wszyscy, int nr_obslugi, bool admin)
        {
            if (!SprawdzAutoryzacje())
            {
                // Null on a failed check.
                return null;
            }
            SVKontrahent s = new SVKontrahent();
            // The admin flag comes from the caller and is forwarded unchecked, together with the
            // active-or-all switch and the service number.
            return s.EksportKontrahentow(aktywni_wszyscy, nr_obslugi, admin);
        }

        /// <summary>
        /// Zapisz wielkość motoProfit.
        /// </summary>
        /// <param name="nip">Numer nip.</param>
        /// <param name="dateFrom">Data od.</param>
        /// <param name="segment">Segment.</param>
        /// <param name="multiplier">Mnożnik.</param>
        [WebMethod]
        public void SaveMotoProfit(string nip, DateTime dateFrom, string segment, decimal multiplier)
        {
            if (!SprawdzAutoryzacje())
            {
                // Void method: a failed check returns silently and nothing is saved.
                return;
            }
            SVKontrahent s = new SVKontrahent();
            // Writes the segment and multiplier that ZwrocMotoProfitSegment and
            // ZwrocMotoProfitMnoznik later read back, keyed by NIP and starting date.
            s.SaveMotoProfit(nip, dateFrom, segment, multiplier);
        }

        /// <summary>
        /// Metoda kopiuje danego kontrahenta oraz jego rabaty.
        /// </summary>
        /// <param name="kontr_id">Id kontrahenta.</param>
        /// <param name="uzyt_id">Id użytkownika.</param>
        /// <returns>Numer id nowego kontrahenta lub -1, jeśli tok się nie powiódł.</returns>
        [WebMethod]
        public int KopiujKontrahenta(int kontr_id, int uzyt_id)
        {
            if (!SprawdzAutoryzacje())
            {
                // -1 is the same value the summary gives for a failed copy.
                return -1;
            }
            SVKontrahent s = new SVKontrahent();
            // Copying the contractor together with its discounts happens in the service; the user
            // id is forwarded as is.
            return s.KopiujKontrahenta(kontr_id, uzyt_id);
        }

        /// <summary>
        /// Metoda do zwracania historii kontrahenta.
        /// </summary>
        /// <param name="iKontr_id">Numer id kontrahenta.</param>
        /// <returns>Historia kontrahenta od najnowszej lub null.</returns>
        [WebMethod]
        public string[] DajHistorieKontrahenta(int iKontr_id)
        {
            if (!SprawdzAutoryzacje())
            {
                // Null on a failed check.
                return null;
            }
            SVKontrahent s = new SVKontrahent();
            // Entries come back as strings, newest first according to the summary.
            return s.DajHistorieKontrahenta(iKontr_id);
        }

        /// <summary>
        /// Metoda do usuwania historii kontrahenta.
        /// </summary>
        /// <param name="iKontr_id">Numer id kontrahenta.</param>
        /// <param name="iDataDo">Data do.</param>
        /// <returns>Czy udało się usunąć</returns>
        [WebMethod]
        public bool UsunZHistoriiKontrahenta(int iKontr_id, DateTime iDataDo)
        {
            if (!SprawdzAutoryzacje())
            {
                // False on a failed check reads the same as a failed deletion.
                return false;
            }
            SVKontrahent s = new SVKontrahent();
            // Removes history entries up to iDataDo.
            return s.UsunZHistoriiKontrahenta(iKontr_id, iDataDo);
        }

        /// <summary>
        /// Zmienia IdKontrahenta oferty na podspodzie sprawdzając czy pozycja taka istniała/i nie ma. Zwraca przeliczony indeks.
        /// </summary>
        /// <param name="poz_id">Id pozycji edytowanej.</param>
        /// <param name="kontr_id_new">Id kontrahenta docelowego.</param>
        /// <param name="nr_waluty">Waluta docelowa.</param>
        /// <param name="uzyt_id">Id użytkownika</param>
        /// <param name="przelicz_cene">Potwierdzenie przelicznia ceny.</param>
        /// <returns>Zwraca przeliczony indeks dla partnera od nowa.</returns>
        [WebMethod]
        public decimal ZmienKontrahentaOczek(int poz_id, int kontr_id_new, int nr_waluty, int uzyt_id, bool przelicz_cene)
        {
            if (!SprawdzAutoryzacje())
            {
                // -1 as a decimal is returned on a failed check instead of a recalculated index.
                return -1;
            }
            SVKontrahent s = new SVKontrahent();
            // The service moves the position to the new contractor and, when przelicz_cene is
            // true, recalculates the price in the given currency.
            return s.ZmienKontrahentaOczek(poz_id, kontr_id_new, nr_waluty, uzyt_id, przelicz_cene);
        }

        /// <summary>
        /// Metoda zmienia profil rabatowy kontrahenta.
        /// </summary>
        /// <param name="kontr_id">Id kontrahenta.</param>
        /// <param name="nr_profilu">Numer nowego profilu.</param>
        /// <param name="uzyt_id">Id użytkownika.</param>
        /// <param name="old_prof">Id starego profilu.</param>
        [WebMethod]
        public void ZmienProfilRabatKontr(int kontr_id, int nr_profilu, int uzyt_id, int old_prof)
        {
            if (!SprawdzAutoryzacje())
            {
                // Void method: a failed check leaves the profile unchanged without telling the
                // caller.
                return;
            }
            SVKontrahent s = new SVKontrahent();
            // Both the new and the old profile number are passed to the service.
            s.ZmienProfilRabatKontr(kontr_id, nr_profilu, uzyt_id, old_prof);
        }

        /// <summary>
        /// Metoda kasuje indywidualne rabaty kontrahenta.
        /// </summary>
        /// <param name="kontr_id">Id kontrahenta.</param>
        [WebMethod]
        public void UsunRabatyIndywidualne(int kontr_id)
        {
            if (!SprawdzAutoryzacje())
            {
                // Void method: a failed check leaves the individual discounts in place without
                // telling the caller.
                return;
            }
            SVRabaty s = new SVRabaty();
            // Individual discounts are deleted through SVRabaty.
            s.UsunRabatyIndywidualne(kontr_id);
        }

        /// <summary>
        /// Zapisuje rabaty kontrahenta.
        /// </summary>
        /// <param name="kontr_id">Id kontrahenta.</param>
        /// <param name="rabaty">Lista rabatów.</param>
        /// <param name="brak_bezpiecznika">Identyfikatory baz, dla których nie ma bezpiecznika.</param>
        /// <param name="min_marza">Tablica baz MARZA dla kontrahenta o postaci: baza|min_marza.</param>
        /// <returns>Czy udało się zapisać.</returns>
        [WebMethod]
        public bool ZapiszRabatyKontrahenta(int kontr_id, List<string> rabaty, int[] brak_bezpiecznika, string[] min_marza)
        {
            if (!SprawdzAutoryzacje())
            {
                // False on a failed check reads the same as a failed save.
                return false;
            }
            // Builds the same base-keyed dictionary as ZapiszKontrahenta before saving.
            var rabatyDict = new Dictionary<int, String>();
            foreach (var rabat in rabaty)
            {
                // Entries with fewer than three '|' segments or a non-numeric base throw before
                // any discount is written, and duplicate bases keep the last value.
                var segments = rabat.Split('|');
                rabatyDict[Int32.Parse(segments[0])] = segments[1] + "|" + segments[2];
            }
            SVRabaty s = new SVRabaty();
            // brak_bezpiecznika and min_marza pass through unparsed; only the discount list is
            // reshaped here.
            return s.ZapiszRabatyKontrahenta(kontr_id, rabatyDict, brak_bezpiecznika, min_marza);
        }

        /// <summary>
        /// Załaduj statusy spółek.
        /// </summary>
        /// <param name="odwrocony">Zmiana z 0-nie jest - 1-jest, na 0-jest - 1-nie jest.</param>
        /// <returns>Statusy spółek lub null</returns>
        [WebMethod]
        public string[] ZwrocStatusySpolek(bool odwrocony)
        {
            if (!SprawdzAutoryzacje())
            {
                // Null on a failed check.
                return null;
            }
            SVKontrahent s = new SVKontrahent();
            // The odwrocony flag selects the inverted 0/1 meaning described in the summary; the
            // inversion is done by the service.
            return s.ZwrocStatusySpolek(odwrocony);
        }

        /// <summary>
        /// Zwraca numery Pesel.
        /// </summary>
        /// <param name="kontrId">Numer id kontrahenta.</param>
        /// <returns>Numery PESEL.</returns>
        [WebMethod]
        public string[] ZwrocNumeryPesel(int kontrId)
        {
            if (!SprawdzAutoryzacje())
            {
                // Null on a failed check.
                return null;
            }
            SVKontrahent s = new SVKontrahent();
            // Returns every PESEL number stored for the contractor.
            return s.ZwrocNumeryPesel(kontrId);
        }

        /// <summary>
        /// Zapisuje numery PESEL.
        /// </summary>
        /// <param name="kontrId">Id kontrahenta.</param>
        /// <param name="numeryPesel">Numery pesel.</param>
        /// <param name="uzytId">Id użytkownika.</param>
        /// <returns></returns>
        [WebMethod]
        public bool ZapiszNumeryPesel(int kontrId, string[] numeryPesel, int uzytId)
        {
            if (!SprawdzAutoryzacje())
            {
                // False on a failed check.
                return false;
            }
            SVKontrahent s = new SVKontrahent();
            // The whole array is handed to the service together with the user id.
            return s.ZapiszNumeryPesel(kontrId, numeryPesel, uzytId);
        }

        /// <summary>
        /// Wyznacza kolejny numer Motonet.
        /// </summary>
        /// <returns>Numer MOTONET.</returns>
        [WebMethod]
        public string WyznaczNrMotonet()
        {
            if (!SprawdzAutoryzacje())
            {
                // An empty string is the failure value, so callers must not treat it as a valid
                // number.
                return "";
            }
            SVKontrahent s = new SVKontrahent();
            // The next MOTONET number is produced by SVKontrahent.
            return s.WyznaczNrMotonet();
        }

        /// <summary>
        /// Sprawdza poprawność formatu numeru MOTONET.
        /// </summary>
        /// <param name="motonet">Nr motonet.</param>
        /// <returns>Czy poprawny czy nie.</returns>
        [WebMethod]
        public bool SprawdzNumerMotonet(string motonet)
        {
            if (!SprawdzAutoryzacje())
            {
                // False on a failed check reads the same as an invalid format.
                return false;
            }
            SVKontrahent s = new SVKontrahent();
            // Format validation happens in the service.
            return s.SprawdzNumerMotonet(motonet);
        }

        /// <summary>
        /// Zwraca główną filię po FIKSie.
        /// </summary>
        /// <param name="fiks">Fiks kontrahenta do sprawdzenia.</param>
        /// <returns>NIP kontrahenta.</returns>
        [WebMethod]
        public string ZwrocKontrahentaGlownaFilia(string fiks)
        {
            if (!SprawdzAutoryzacje())
            {
                // Empty string on a failed check.
                return "";
            }
            SVKontrahent s = new SVKontrahent();
            // Despite the method name, the summary documents the returned string as a NIP.
            return s.ZwrocKontrahentaGlownaFilia(fiks);
        }

        /// <summary>
        /// Zwraca dane edi kontrahenta.
        /// </summary>
        /// <param name="kontrId">Id kontrahenta do sprawdzenia.</param>
        /// <returns>Dane id kontrahenta lub null.</returns>
        [WebMethod]
        public DataTable ZwrocEdiKontrahenta(int kontrId)
        {
            if (!SprawdzAutoryzacje())
            {
                // Null on a failed check.
                return null;
            }
            SVKontrahent s = new SVKontrahent();
            // EDI data is read for a single contractor id.
            return s.ZwrocEdiKontrahenta(kontrId);
        }

        /// <summary>
        /// Zapisz edi kontrahenta.
        /// </summary>
        /// <param name="kontrId">Id kontrahenta.</param>
        /// <param name="skrot">Skrót.</param>
        /// <param name="nazwa">Nazwa kontrahenta.</param>
        /// <param name="ediId">Identyfikator EDI kontrahenta.</param>
        /// <param name="ediIdType">Typ identyfikatora EDI kontrahenta.</param>
        /// <param name="miejscowosc">Miejscowość.</param>
        /// <param name="kod">Kod pocztowy.</param>
        /// <param name="ulicaNr">Ulica i numer budynku kontrahenta.</param>
        /// <param name="panstwo">Państwo.</param>
        /// <param name="nip">Nip.</param>
        /// <param name="aktywny">Czy wysyłamy do kontrahenta.</param>
        /// <param name="ediIdNasze"> Nasz identyfikator EDI - wysyłany.</param>
        /// <param name="ediIdTypeNasze">Nasz typ identyfikatora EDI.</param>
        /// <param name="dodatkoweDane">Dodatkowe dane odbiorcy.</param>
        /// <returns><0 - coś nie tak, </returns>
        [WebMethod]
        public int ZapiszEdiKontrahenta(int kontrId, string skrot, string nazwa,
            string ediId, string ediIdType, string miejscowosc, string kod,
            string ulicaNr, string panstwo, string nip, bool aktywny,
            string ediIdNasze, string ediIdTypeNasze, string dodatkoweDane, string wymianaTyp, string login,
            string haslo, string apiId, string kodUmowy, string host)
        {
            if (!SprawdzAutoryzacje())
            {
                // -1 is the failure value; the summary documents negative results as errors.
                return -1;
            }
            SVKontrahent s = new SVKontrahent();
            // Twenty positional string and flag arguments are forwarded in the same order.
            // Reordering parameters here without matching the service signature would silently
            // swap fields of the same type.
            return s.ZapiszEdiKontrahenta(kontrId, skrot, nazwa, ediId,
                ediIdType, miejscowosc, kod, ulicaNr, panstwo, nip, aktywny,
                ediIdNasze, ediIdTypeNasze, dodatkoweDane, wymianaTyp, login, haslo,
                apiId, kodUmowy, host);
        }

        /// <summary>
        /// Zwraca spis kontrahentów nadających się na transmisję EDI.
        /// </summary>
        /// <returns>Datatable lub null.</returns>
        [WebMethod]
        public DataTable DajKontrahentowEdi()
        {
            if (!SprawdzAutoryzacje())
            {
                // Null on a failed check.
                return null;
            }
            SVKontrahent s = new SVKontrahent();
            // Takes no arguments.
            return s.DajKontrahentowEdi();
        }

        /// <summary>
        /// Zapisuje transmisję.
        /// </summary>
        /// <param name="unb_0020">Unikalny numer wymiany EDI.</param>
        /// <param name="dialekt">Wariant edi.</param>
        /// <param name="dataUtworzenia">Data utworzenia transmisji.</param>
        /// <param name="dataTransmisji">Data i czas transmisji.</param>
        /// <param name="nadawcaId">Źródło.</param>
        /// <param name="odbiorcaId">Id odbiorcy.</param>
        /// <param name="kontekst">Nagłówek np. ORDERS.</param>
        /// <param name="transmisja"></param>
        /// <param name="status"></param>
        /// <param name="powiazana">Id transmisji powiązanej.</param>
        /// <param name="dokId">Dokument, który został powiązany z transmisją.</param>
        /// <param name="uzytkownikId">Id użytkownika.</param>
        /// <returns>Właściwy identyfikator edi lub 0 o ile nie powiedzie się.</returns>
        [WebMethod]
        public int ZapiszEdiTransmisja(string unb_0020, string dialekt, DateTime dataUtworzenia, DateTime dataTransmisji, int nadawcaId, int odbiorcaId,
                                       string kontekst, string transmisja, string status, int powiazana, int dokId, int uzytkownikId)
        {
            if (!SprawdzAutoryzacje())
            {
                // -1 on a failed check, distinct from the 0 the summary gives for a failed save.
                return -1;
            }
            SVKontrahent s = new SVKontrahent();
   
            // Every field of the transmission is forwarded as given, including the linked
            // transmission and document ids.
            return s.ZapiszEdiTransmisja(
                unb_0020, dialekt, dataUtworzenia, dataTransmisji, nadawcaId,
                odbiorcaId, kontekst, transmisja, status, powiazana, dokId, uzytkownikId);
        }

        /// <summary>
        /// Zwraca transmisję EDI.
        /// </summary>
        /// <param name="transmisjaId">-1 oznacza bez warunku na transmisja_id.</param>
        /// <param name="unb_0020">Unikalny znak rozpoznawczy</param>
        /// <param name="nadawcaId">Identyfikator nadawcy.</param>
        /// <param name="odbiorcaId">Identyfikator odbiorcy.</param>
        /// <param name="kontekst">Kontekst np. "ORDERS".</param>
        /// <param name="status">Status trasmisji.</param>
        /// <param name="powiazana">Transmisja powiązana.</param>
        /// <param name="dokid">Numer dokumentu</param>
        /// <returns></returns>
        [WebMethod]
        public DataTable ZwrocEdiTransmisje(int transmisjaId, string unb_0020, int nadawcaId, int odbiorcaId,
            String kontekst, string status, int powiazana, int dokid)
        {
            if (!SprawdzAutoryzacje())
            {
                // Null on a failed check.
                return null;
            }
            SVKontrahent s = new SVKontrahent();
            // Filters pass through unchanged; per the summary, transmisjaId = -1 means no
            // condition on the transmission id.
            return s.ZwrocEdiTransmisje(transmisjaId, unb_0020, nadawcaId, odbiorcaId,
                kontekst, status, powiazana, dokid);
        }

        /// <summary>
        /// Zwraca mapowanie jednostek miar kontrahenta.
        /// </summary>
        /// <param name="kontrId">Identyfikator kontrahenta.</param>
        [WebMethod]
        public DataTable ZwrocEdiMapowanieJednostekMiar(int kontrId)
        {
            if (!SprawdzAutoryzacje())
            {
                // Null on a failed check.
                return null;
            }
            SVKontrahent s = new SVKontrahent();
            // Reads the unit mapping for one contractor.
            return s.ZwrocEdiMapowanieJednostekMiar(kontrId);
        }

        /// <summary>
        /// Zapisuje mapowanie jednostek miar kontrahenta.
        /// </summary>
        /// <param name="kontrId">Identyfikator kontrahenta.</param>
        /// <param name="idJednostki">Id jednostki.</param>
        /// <param name="nazwa">Nazwa jednostki.</param>
        [WebMethod]
        public void ZapiszEdiMapowanieJednostekMiar(int kontrId, int idJednostki, string nazwa)
        {
            if (!SprawdzAutoryzacje())
            {
                // Void method: a failed check means the mapping is not saved and the caller is not
                // told.
                return;
            }
            SVKontrahent s = new SVKontrahent();
            // One unit id and name pair is stored per call.
            s.ZapiszEdiMapowanieJednostekMiar(kontrId, idJednostki, nazwa);
        }

        /// <summary>
        /// Zwraca listę miejscowości dla kodu PNA.
        /// </summary>
        /// <param name="kodPna">Kod pocztowy.</param>
        /// <returns>Lista miejscowości lub null.</returns>
        [WebMethod]
        public DataTable ZwrocListeMiejscowosciDlaKodu(string kodPna)
        {
            if (!SprawdzAutoryzacje())
            {
                // Null on a failed check.
                return null;
            }
            SVKontrahent s = new SVKontrahent();
            // Reverse of ZwrocListeKodowDlaMiejscowosci: postal code to towns.
            return s.ZwrocListeMiejscowosciDlaKodu(kodPna);
        }

        /// <summary>
        /// Zwraca listę kodów dla miejscowości.
        /// </summary>
        /// <param name="miejscowosc">Miejscowość.</param>
        /// <returns>Tablica wszystkich kodów występujących w systemie dla miejscowości.</returns>
        [WebMethod]
        public DataTable ZwrocListeKodowDlaMiejscowosci(string miejscowosc)
        {
            if (!SprawdzAutoryzacje())
            {
                // Null on a failed check.
                return null;
            }
            SVKontrahent s = new SVKontrahent();
            // Town to postal codes.
            return s.ZwrocListeKodowDlaMiejscowosci(miejscowosc);
        }

        /// <summary>
        /// Metoda zwraca stronę PNA.
        /// </summary>
        /// <param name="odNumeru">Od którego rekordu.</param>
        /// <param name="rozmiar">Ile rekordów.</param>
        /// <param name="kolumnaSortowania">Kolumna po której chcemy posortować.</param>
        /// <param name="kierunekSortowania">Kierunek sortowania</param>
        /// <param name="filtr">Filtr tekstowy.</param>
        /// <returns>DataTable zawierający dane.</returns>
        [WebMethod]
        public DataTable ZwrocStronePna(int odNumeru, int rozmiar, string kolumnaSortowania, string kierunekSortowania,
            string filtr)
        {
            if (!SprawdzAutoryzacje())
            {
                // Null on a failed check.
                return null;
            }
            SVKontrahent s = new SVKontrahent();
            // Sort column and direction arrive as free strings and go to the service unchecked.
            return s.ZwrocStronePna(odNumeru, rozmiar, kolumnaSortowania, kierunekSortowania, filtr);
        }

        /// <summary>
        /// Zwraca listę województw.
        /// </summary>
        /// <returns>Lista województw</returns>
        [WebMethod]
        public DataTable ZwrocWojewodztwa()
        {
            if (!SprawdzAutoryzacje())
            {
                // Null on a failed check.
                return null;
            }
            SVKontrahent s = new SVKontrahent();
            // Takes no arguments.
            return s.ZwrocWojewodztwa();
        }

        /// <summary>
        /// Sprawdza unikalność konfiguracji PNA.
        /// </summary>
        /// <param name="kod">Kod pocztowy.</param>
        /// <param name="miejscowosc">Miejscowosć.</param>
        /// <param name="gmina">Gmina</param>
        /// <returns>Czy dane unikalne</returns>
        [WebMethod]
        public bool SprawdzUnikalnoscPna(string kod, string miejscowosc, string gmina)
        {
            if (!SprawdzAutoryzacje())
            {
                // False on a failed check, the same value as "not unique".
                return false;
            }
            SVKontrahent s = new SVKontrahent();
            // The code, town and municipality triple is checked; ZapiszNowyPna does not call this
            // itself.
            return s.SprawdzUnikalnoscPna(kod, miejscowosc, gmina);
        }
        
        /// <summary>
        /// Zapisuje nową wartość PNA.
        /// </summary>
        /// <param name="kod">Kod pocztowy.</param>
        /// <param name="miejscowosc">Miejscowość.</param>
        /// <param name="gmina">Gmina.</param>
        /// <param name="powiat">Powiat.</param>
        /// <param name="wojewodztwo">Wojewodztwo.</param>
        /// <returns>Czy udało się zapisać poprawnie</returns>
        [WebMethod]
        public bool ZapiszNowyPna(string kod, string miejscowosc, string gmina, string powiat, string wojewodztwo)
        {
            if (!SprawdzAutoryzacje())
            {
                // False on a failed check.
                return false;
            }
            SVKontrahent s = new SVKontrahent();
            // Adds a new postal code entry; uniqueness is checked separately through
            // SprawdzUnikalnoscPna.
            return s.ZapiszNowyPna(kod, miejscowosc, gmina, powiat, wojewodztwo);
        }

        /// <summary>
        /// Aktualizuje istniejącą wartość PNA.
        /// </summary>
        /// <param name="staryPna">Stary kod pocztowy.</param>
        /// <param name="staraMiejscowosc">Stara miejscowość.</param>
        /// <param name="staraGmina">Stara gmina.</param>
        /// <param name="nowyPna">Nowy kod pocztowy.</param>
        /// <param name="nowaMiejscowosc">Nowa miejscowość.</param>
        /// <param name="nowaGmina">Nowa gmina.</param>
        /// <param name="nowyPowiat">Nowy powiat.</param>
        /// <param name="noweWojewodztwo">Nowe województwo.</param>
        /// <returns>Czy udało się zapisać poprawnie</returns>
        [WebMethod]
        public bool AktualizujIstnejacyPna(string staryPna, string staraMiejscowosc, string staraGmina,
            string nowyPna, string nowaMiejscowosc, string nowaGmina, string nowyPowiat, string noweWojewodztwo)
        {
            if (!SprawdzAutoryzacje())
            {
                // False on a failed check.
                return false;
            }
            SVKontrahent s = new SVKontrahent();
            // The old code, town and municipality identify the row, and the five new values
            // replace it.
            return s.AktualizujIstnejacyPna(staryPna, staraMiejscowosc, staraGmina,
                nowyPna, nowaMiejscowosc, nowaGmina, nowyPowiat, noweWojewodztwo);
        }

        /// <summary>
        /// Metoda sprawdza wykorzystanie PNA w bazie.
        /// </summary>
        /// <param name="kod">Kod pocztowy.</param>
        /// <param name="miejscowosc">Miejscowosć.</param>
        /// <returns>Czy wykorzystany</returns>
        [WebMethod]
        public bool SprawdzWykorzystaniePna(string kod, string miejscowosc)
        {
            if (!SprawdzAutoryzacje())
            {
                // False on a failed check, the same value as "not used".
                return false;
            }
            SVKontrahent s = new SVKontrahent();
            // Checks whether the code and town pair is in use.
            return s.SprawdzWykorzystaniePna(kod, miejscowosc);
        }

        /// <summary>
        /// Metoda usuwa wpis PNA.
        /// </summary>
        /// <param name="kod">Kod do usunięcia.</param>
        /// <param name="miejscowosc">Miejscowość do usunięcia.</param>
        /// <param name="gmina">Gmina do usunięcia.</param>
        /// <returns>Czy udało się usunąć.</returns>
        [WebMethod]
        public bool UsunPna(string kod, string miejscowosc, string gmina)
        {
            if (!SprawdzAutoryzacje())
            {
                // False on a failed check.
                return false;
            }
            SVKontrahent s = new SVKontrahent();
            // The entry is identified by code, town and municipality; SprawdzWykorzystaniePna
            // checks usage separately.
            return s.UsunPna(kod, miejscowosc, gmina);
        }

        /// <summary>
        /// Sprawdza poprawność wprowadzonych danych: kodu i miejscowości.
        /// </summary>
        /// <param name="kod">Kod pocztowy.</param>
        /// <param name="miejscowosc">Miejscowość.</param>
        /// <returns>0 - gdy wszystko OK. 1 - gdy nie ma kodu dla miejscowosci. 2 - gdy nie ma miejscowości dla kodu. 3 - gdy jako miejscowość ustawiamy nr kodu</returns>
        [WebMethod]
        public int SprawdzPoprawnoscKodMiejscowosc(string kod, string miejscowosc)
        {
            if (!SprawdzAutoryzacje())
            {
                // -1 lies outside the documented result codes 0 to 3, so it marks a failed
                // authorization unambiguously.
                return -1;
            }
            SVKontrahent s = new SVKontrahent();
            // The code and town are checked against each other by the service.
            return s.SprawdzPoprawnoscKodMiejscowosc(kod, miejscowosc);
        }

        /// <summary>
        /// Zwraca informację o aktywności kontrahenta.
        /// </summary>
        /// <param name="kontr_id">Identyfikator kontrahenta</param>
        /// <returns>Aktywność kontrahenta lub pusty tekst.</returns>
        [WebMethod]
        public string ZwrocKontrahentAktywny(int kontr_id)
        {
            if (!SprawdzAutoryzacje())
            {
                // Empty string on a failed check, the same value the summary gives for "no data".
                return "";
            }
            SVKontrahent s = new SVKontrahent();
            // The activity flag is returned as a string.
            return s.ZwrocKontrahentAktywny(kontr_id);
        }

        /// <summary>
        /// Sprawdza numer kontrahenta MPF
        /// </summary>
        /// <returns>Kontrahent_id - gdy jest, -1 - gdy nie ma</returns>
        [WebMethod]
        public int ZwrocKontrahentaMpf()
        {
            if (!SprawdzAutoryzacje())
            {
                // 0 on a failed check, distinct from the -1 the summary gives for "no MPF
                // contractor".
                return 0;
            }
            SVKontrahent s = new SVKontrahent();
            // Takes no arguments.
            return s.ZwrocKontrahentaMpf();
        }

        /// <summary>
        /// Raport rezerwacji zależnych.
        /// </summary>
        /// <param name="kontrId">Id kontrahenta.</param>
        /// <returns>Raport porównawczy ilości blokad i ilości z zleceń i specyfikacji.</returns>
        [WebMethod]
        public string[] RaportRezerwacjiZaleglych(int kontrId)
        {
            if (!SprawdzAutoryzacje())
            {
                // Null on a failed check.
                return null;
            }
            SVKontrahent s = new SVKontrahent();
            // Reservation report for one contractor id.
            return s.RaportRezerwacjiZaleglych(kontrId);
        }

        /// <summary>
        /// Zwraca dostawców.
        /// </summary>
        /// <param name="tylko_zagraniczni">Czy tylko zagraniczni.</param>
        /// <returns>Dane.</returns>
        [WebMethod]
        public DataTable ZwrocDostawcow(bool tylko_zagraniczni)
        {
            if (!SprawdzAutoryzacje())
            {
                // Null on a failed check.
                return null;
            }
            SVKontrahent s = new SVKontrahent();
            // The flag limits the result to foreign suppliers.
            return s.ZwrocDostawcow(tylko_zagraniczni);
        }

        /// <summary>
        /// Zwraca NIP kontrahenta.
        /// </summary>
        /// <param name="kontr_id">Id kontrahenta.</param>
        /// <returns>Numer NIP.</returns>
        [WebMethod]
        public string ZwrocKontrahentNIP(int kontr_id)
        {
            if (!SprawdzAutoryzacje())
            {
                // Null on a failed check.
                return null;
            }
            SVKontrahent s = new SVKontrahent();
            // The NIP is returned as a string.
            return s.ZwrocKontrahentNIP(kontr_id);
        }

        /// <summary>
        /// Pobiera listę marz grupowych.
        /// </summary>
        /// <param name="kontr_id">Id kontrahenta.</param>
        /// <returns>Lista marz grupowych.</returns>
        [WebMethod]
        public CLKontrGrupaMarza[] ZaladujKontrGrupaMarza(int kontr_id)
        {
            if (!SprawdzAutoryzacje())
            {
                // Null on a failed check.
                return null;
            }
            SVKontrahent s = new SVKontrahent();
            // Group margins come back as typed CLKontrGrupaMarza objects.
            return s.ZaladujKontrGrupaMarza(kontr_id);
        }

        /// <summary>
        /// Zwraca dane odbiorcy.
        /// </summary>
        /// <param name="kontrId">Id kontrahenta.</param>
        /// <returns>Dane odbiorcy lub null</returns>
        [WebMethod]
        public DcKontrOdbiorca ZwrocDaneOdbiorcy(int kontrId)
        {
            if (!SprawdzAutoryzacje())
            {
                // Null on a failed check, the same value as "no recipient data".
                return null;
            }
            SVKontrahent s = new SVKontrahent();
            // Returns the same DcKontrOdbiorca type that ZapiszKontrahenta and
            // AktualizujKontrahenta accept.
            return s.ZwrocDaneOdbiorcy(kontrId);
        }

        /// <summary>
        /// Czy istnieją jakieś dokumenty dla danego kontrahenta.
        /// </summary>
        /// <param name="kontr_id">Id kontrahenta.</param>
        /// <returns>Czy istnieją jakieś dokumenty dla danego kontrahenta.</returns>
        [WebMethod]
        public bool SprawdzCzyIstniejaDokumentyKontrahenta(int kontr_id)
        {
            if (!SprawdzAutoryzacje())
            {
                // True on a failed check, the same value as "documents exist".
                return true;
            }
            SVKontrahent s = new SVKontrahent();
            // Direct pass-through of the contractor id.
            return s.SprawdzCzyIstniejaDokumentyKontrahenta(kontr_id);
        }

        /// <summary>
        /// Pobiera wszystkie filie kontrahenta i informację, czy ma powiązane dok jakieś.
        /// </summary>
        /// <param name="value">Prefix.</param>
        /// <returns>Tablica filii.</returns>
        [WebMethod]
        public KontrahentFilie[] ZwrocWszystkieFilie(string value)
        {
            if (!SprawdzAutoryzacje())
            {
                // A failed check yields an array of length one whose single element is the default
                // value of KontrahentFilie, not an empty array or null.
                return new KontrahentFilie[1];
            }
            SVKontrahent s = new SVKontrahent();
            // The value is used as a prefix for the branch search, as documented above.
            return s.ZwrocWszystkieFilie(value);
        }

        #endregion Web Methods

        #region Autoryzacja

        /// <summary>
        /// Zapisuje wyjątek w logu.
        /// </summary>
        /// <param name="funkcja">Nazwa funkcji z kodem bezpośrędniego generowania wyjątku</param>
        /// <param name="opis">Opis wyjątku z tego miejsca</param>
        /// <param name="ex">Przechwycony i przekazany obiektu wyjątku.</param>
        protected void ZapiszWLoguBlad(string funkcja, string opis, Exception ex)
        {
            // A new SVLog is created for each logged error.
            SVLog s = new SVLog();
            // The function name, description and exception are forwarded without change.
            s.ZapiszBlad(funkcja, opis, ex);
        }

        /// <summary>
        /// Metoda sprawdza blokadę kontrahenta.
        /// </summary>
        /// <param name="kontr_id">Id kontrahenta.</param>
        /// <returns>Czy jest blokada.</returns>
        [WebMethod]
        public bool CzyBlokadaKontrahenta(int kontr_id)
        {
            // Passes kontr_id straight to SVKontrahent and returns its answer.
            SVKontrahent s = new SVKontrahent();
            return s.CzyBlokadaKontrahenta(kontr_id);
        }

        #endregion Autoryzacja

        #region Fill in Adresowa

        /// <summary>
        /// Returns the ids of contractors with the given NIP; the active flag restricts the result.
        /// Null on a failed check.
        /// </summary>
        [WebMethod]
        public int[] GetContractorsIdByNip(string nip, bool active)
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            var svKontrahent = new SVKontrahent();
            return svKontrahent.GetContractorsIdByNip(nip, active);
        }

        /// <summary>
        /// Returns -1 on a failed check, otherwise the free FIKS number chosen by SVKontrahent.
        /// </summary>
        [WebMethod]
        public int GetFreeFiks()
        {
            if (!SprawdzAutoryzacje())
            {
                return -1;
            }
            var svKontrahent = new SVKontrahent();
            return svKontrahent.GetFreeFiks();
        }

        /// <summary>
        /// Links a sub-contractor to a central contractor. False on a failed check, otherwise the
        /// result from the service.
        /// </summary>
        [WebMethod]
        public Boolean AddSubContrahent(int contrahentId, int subContrahentId)
        {
            if (!SprawdzAutoryzacje())
            {
                return false;
            }
            var service = new SVKontrahent();
            return service.AddSubContrahent(contrahentId, subContrahentId);
        }

        /// <summary>
        /// Lists the sub-contractors of a central contractor; null on a failed check.
        /// </summary>
        [WebMethod]
        public int[] GetSubContrahents(int contrahentId)
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            var service = new SVKontrahent();
            // LINQ ToArray turns the sequence from the service into the int[] this web method
            // returns.
            return service.GetSubContrahents(contrahentId).ToArray();
        }

        /// <summary>
        /// Returns the central contractor for a given contractor, the reverse of GetSubContrahents;
        /// -1 on a failed check.
        /// </summary>
        [WebMethod]
        public int GetCentral(int kontr_id)
        {
            if (!SprawdzAutoryzacje())
            {
                return -1;
            }
            var service = new SVKontrahent();
            return service.GetCentral(kontr_id);
        }

        /// <summary>
        /// Sets a new FIKS on the given sub-contractors and returns the ids from the service. Null
        /// on a failed check.
        /// </summary>
        [WebMethod]
        public int[] UpdateSubContrahentsFiks(int[] ids, string newFiks)
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            var service = new SVKontrahent();
            // The service result is turned into an array with LINQ ToArray before being returned.
            return service.UpdateSubContrahentsFiks(ids, newFiks).ToArray();
        }

        /// <summary>
        /// Removes all sub-contractor links under a central id, while DeleteSubContrahent removes a
        /// single one. False on a failed check.
        /// </summary>
        [WebMethod]
        public bool DeleteSubContrahents(int centralId)
        {
            if (!SprawdzAutoryzacje())
            {
                return false;
            }
            var service = new SVKontrahent();
            return service.DeleteSubContrahents(centralId);
        }

        /// <summary>
        /// Removes one sub-contractor link; false on a failed check.
        /// </summary>
        [WebMethod]
        public bool DeleteSubContrahent(int subContrahent)
        {
            if (!SprawdzAutoryzacje())
            {
                return false;
            }
            var service = new SVKontrahent();
            return service.DeleteSubContrahent(subContrahent);
        }

        /// <summary>
        /// Returns the discount profile table, for all contractors or a subset chosen by the flag.
        /// Null on a failed check.
        /// </summary>
        [WebMethod]
        public DataTable ReturnContractorDiscountProfile(bool allContractors)
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            var service = new SVKontrahent();
            return service.ReturnContractorDiscountProfile(allContractors);
        }

        /// <summary>
        /// Reads a contractor's FIKS through EnovaService, using the connection parameters supplied
        /// by the caller. Empty string on a failed check.
        /// </summary>
        [WebMethod]
        public String FetchContractorFiks(int contractorId, String getFiksAddress, String url, int port,
            String virtualHost, String username, String password)
        {
            if (!SprawdzAutoryzacje())
            {
                return "";
            }
            var service = new EnovaService();
            // All seven arguments go to EnovaService unchanged; this class does not store or
            // inspect them.
            return service.FetchContractorFiks(contractorId, getFiksAddress, url, port, virtualHost, username, password);
        }

        #endregion
    }
}

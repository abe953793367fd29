using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Services;
using System.Data;
using SelroTro.MotoDB;
using SelroTro.MotoCls;
using SelroTro.Ogolne.Abstractions;
using SelroTro.Ogolne.Abstractions.Slowniki;
using SelroTro.Ogolne.Dto.Slowniki;
using SelroTro.MotoDB.ProceduryVATGTU;
using SelroTro.Ogolne.Models.Documents;
using SelroTro.MotoCls.DodatkoweProceduryVAT;
using SelroTro.MotoCls.ColorMarkerModel;
using SelroTro.MotoDB.ColorMarkerDB;
using SelroTro.MotoDB.Slowniki.GrupyRabatowe;
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.Ogolne.Slowniki.Models;
using SelroTro.MotoDB.Slowniki.GrupyRabatowe.Abstract;
using SelroTro.Ogolne.Slowniki.Abstract;
using Newtonsoft.Json;
using SelroTro.MotoDB.Kontrahent.DiscoutGroup;
using SelroTro.MotoDB.Kontrahent.Models;
using SelroTro.MotoDB.GrupyRabatowe.Services;

namespace SelroTro.ProfiBiznesWS
{
    /// <summary>
    /// Every web method checks authorization first and never reaches the data layer without it.
    /// Older methods signal a refusal with a sentinel value (null, false, ' ', 0, -1 or an empty
    /// string). The JSON-based methods further down throw UnauthorizedAccessException instead.
    /// </summary>
    [WebService(Namespace = "http://dictionaries.example/")]
    public class WSSlowniki : WSBazowy
    {
        /// <summary>
        /// The handler is shared by the methods that use this field. ASMX creates a new service
        /// instance for each request, so it lives only for one call.
        /// </summary>
        private IDictionaryDiscoutGroupExtensions _dictionaryDiscoutGroupExtensions;

        public WSSlowniki()
        {
            // This is built in the constructor, so every request pays for it, including requests
            // for methods that never touch the field.
            _dictionaryDiscoutGroupExtensions = new DictionaryDiscoutGroupHandler(new SimpleConnectionHandler());
        }

        /// <summary>
        /// Funkcja zwraca słownik grup rabatowych
        /// </summary>
        /// <returns>Zwraca słownik grup rabatowych</returns>
        [WebMethod]
        public List<string> ZwrocSlownikGrupyRabatowe(int baza)
        {
            if (!SprawdzAutoryzacje())
                return null;

            // The baza argument is not passed to SVRabaty.
            return (new SVRabaty()).ZwrocGrupyRabatowe();
        }

        /// <summary>
        /// Funkcja zwraca listę wartości rabatów dla profili
        /// </summary>
        /// <returns>Zwraca listę wartości rabatów dla profili</returns>
        [WebMethod]
        public string[] ZwrocWartoscRabatowDlaProfili()
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new SVRabaty()).ZwrocWartoscRabatowDlaProfili();
        }

        /// <summary>
        /// Funkcja zwraca listę wartości rabatów dla wybranego profilu
        /// </summary>
        /// <returns>Zwraca listę wartości rabatów dla wybranego profilu</returns>
        [WebMethod]
        public string[] ZwrocWartoscRabatowDlaProfilu(int nrProf)
        {
            if (!SprawdzAutoryzacje())
                return null;

            // This uses the overload that takes a profile number and returns values for that
            // profile only.
            return (new SVRabaty()).ZwrocWartoscRabatowDlaProfili(nrProf);
        }

        /// <summary>
        /// Funkcja zapisuje grupę rabatową o nazwie nazwaGrupy; zwraca 'true' jeśli zapis się powiódł
        /// </summary>
        /// <param name="nazwaGrupy">nazwa grupy rabatowej</param>
        /// <returns>Zwraca 'true' jeśli zapis się powiódł</returns>
        [WebMethod]
        public bool ZapiszGrupeRabatowa(string nazwaGrupy)
        {
            if (!SprawdzAutoryzacje())
                return false;

            return (new SVRabaty()).ZapiszGrupeRabatowa(nazwaGrupy);
        }

        /// <summary>
        /// Funkcja edytuje grupę rabatową o id nrGrupy; zwraca 'true' jeśli edycja się powiodła
        /// </summary>
        /// <param name="nrGrupy">id edytowanej grupy rabatowej</param>
        /// <param name="nazwaGrupy">nazwa grupy rabatowej</param>
        /// <returns>zwraca 'true' jeśli edycja się powiodła</returns>
        [WebMethod]
        public bool EdytujGrupeRabatowa(int nrGrupy, string nazwaGrupy)
        {
            if (!SprawdzAutoryzacje())
                return false;

            return (new SVRabaty()).EdytujGrupeRabatowa(nrGrupy, nazwaGrupy);
        }

        /// <summary>
        /// Funkcja edytuje grupę rabatową o id nrGrupy; zwraca 'true' jeśli edycja się powiodła
        /// </summary>
        /// <param name="nrGrupy">id edytowanej grupy rabatowej</param>
        /// <param name="prawoEdycji">prawo edycji grupy rabatowej</param>
        /// <returns>zwraca 'true' jeśli edycja się powiodła</returns>
        [WebMethod]
        public bool EdytujGrupeRabatowaPrawo(int nrGrupy, char prawoEdycji)
        {
            if (!SprawdzAutoryzacje())
                return false;

            // This overload takes a char edit right instead of a name.
            return (new SVRabaty()).EdytujGrupeRabatowa(nrGrupy, prawoEdycji);
        }

        /// <summary>
        /// Funkcja usuwa grupę rabatową
        /// </summary>
        /// <param name="nrGrupy">id grupy rabatowej do usunięcia</param>
        /// <returns>zwraca znacznik wyniku usunięcia</returns>
        [WebMethod]
        public char UsunGrupeRabatowa(int nrGrupy)
        {
            // A space is the refusal marker. Any other character comes from the delete routine
            // itself.
            if (!SprawdzAutoryzacje())
                return ' ';

            return (new SVRabaty()).UsunGrupeRabatowa(nrGrupy);
        }

        /// <summary>
        /// Sprawdza czy grupa rabatowa ma podpięcia i zwraca informację o nich w formie listy stringów:
        /// ["parametry_profili;"][nazwy_kategorii_z_allokacji;","][nazwy_kontrahentów;","][nazwy_grup_rabatowych_w_KC;","][nazwy_grup_rabatowych_w_FMM;","][nazwy_grup_rabatowych_w_FMM_sprzedawcy:]
        /// Jeśli grupa rabatowa nie ma podpięć - zwraca pustą listę.
        /// </summary>
        /// <param name="nrGrupy">id grupy rabatowej</param>
        /// <returns>Jeśli grupa rabatowa nie ma podpięć - zwraca pustą listę. W przeciwnym razie:
        /// ["parametry_profili;"][nazwy_kategorii_z_allokacji;","][nazwy_kontrahentów;","][nazwy_grup_rabatowych_w_KC;","][nazwy_grup_rabatowych_w_FMM;","][nazwy_grup_rabatowych_w_FMM_sprzedawcy:]</returns>
        [WebMethod]
        public string SprawdzPodpiecieGrupyRabatowej(int nrGrupy)
        {
            // Without authorization this returns an empty string, the same value that means the
            // group has no attachments.
            if (!SprawdzAutoryzacje())
                return "";

            return (new SVRabaty()).SprawdzPodpiecieGrupyRabatowej(nrGrupy);
        }

        /// <summary>
        /// Funkcja zwraca słownik profili rabatowych
        /// </summary>
        /// <returns>Zwraca słownik profili rabatowych</returns>
        [WebMethod]
        public string[] ZwrocProfileRabatowe(bool odwrocony, string indeks)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new SVRabaty()).ZwrocProfileRabatowe(odwrocony, indeks);
        }

        /// <summary>
        /// Funkcja zwraca słownik profili rabatowych wraz ze znacznikami
        /// </summary>
        /// <returns>Zwraca słownik profili rabatowych wraz ze znacznikami</returns>
        [WebMethod]
        public string[] ZwrocProfileRabatoweZeZnacznikiem()
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new SVRabaty()).ZwrocProfileRabatoweZeZnacznikiem();
        }

        /// <summary>
        /// Funkcja zwraca słownik profili wykorzystywanych w koszyku
        /// </summary>
        /// <returns>Zwraca słownik profili wykorzystywanych w koszyku</returns>
        [WebMethod]
        public string[] ZwrocProfileRabatoweDlaKoszyka()
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new SVRabaty()).ZwrocProfileRabatoweDlaKoszyka();
        }

        [WebMethod]
        public int CountNewDiscountGroups()
        {
            // Without authorization this returns zero, the same value as when there are no new
            // groups.
            if (!SprawdzAutoryzacje())
                return 0;

            return (new SVRabaty()).CountNewDiscountGroups();
        }

        [WebMethod]
        public void UpdateAllNewDiscountGroups()
        {
            // The call returns without signalling anything, both on refusal and on success.
            if (!SprawdzAutoryzacje())
                return;

            (new SVRabaty()).UpdateAllNewDiscountGroups();
        }

        /// <summary>
        /// Funkcja zwraca wartość rabatu dla nr_grupy_rabatowej i nr_profilu z tabeli slow_rab
        /// </summary>
        /// <returns>Zwraca wartość rabatu dla nr_grupy_rabatowej i nr_profilu z tabeli slow_rab </returns>
        [WebMethod]
        public int ZwrocWartoscRabatu(int nr_grupy_rabatowej, int nr_profilu)
        {
            // Without authorization this returns zero, the same value as a real zero discount.
            if (!SprawdzAutoryzacje())
                return 0;

            return (new SVRabaty()).ZwrocWartoscRabatu(nr_grupy_rabatowej, nr_profilu);
        }

        /// <summary>
        /// Funkcja dodaje profil rabatowy o znaczniku 'znam', jeśli w bazie nie ma już profilu rabatowego o podanej nazwie
        /// </summary>
        /// <returns>Zwraca true, jeśli profil rabatowy został dodany</returns>
        [WebMethod]
        public bool DodajProfilRabatowy(string nazwa, string znacznik)
        {
            if (!SprawdzAutoryzacje())
                return false;

            return (new SVRabaty()).DodajProfilRabatowy(nazwa, znacznik);
        }

        /// <summary>
        /// Funkcja edytuje profil rabatowy o znaczniku 'znam' (w przypadku kiedy została zmieniona nazwa, sprawdzane jest czy w bazie nie ma już profilu rabatowego o podanej nazwie)
        /// </summary>
        /// <returns>Zwraca true, jeśli profil rabatowy został edytowany</returns>
        [WebMethod]
        public bool EdytujProfilRabatowy(int nrProfRab, string nazwa, string znacznik)
        {
            if (!SprawdzAutoryzacje())
                return false;

            return (new SVRabaty()).EdytujProfilRabatowy(nrProfRab, nazwa, znacznik);
        }

        /// <summary>
        /// Funkcja usuwa z bazy profil rabatowy i odpowiednie wartości rabatów przypisane do grup rabatowych (w tabeli slow_rab)
        /// </summary>
        [WebMethod]
        public bool UsunProfilRabatowy(int nrProfRab)
        {
            if (!SprawdzAutoryzacje())
                return false;

            return (new SVRabaty()).UsunProfilRabatowy(nrProfRab);
        }

        [WebMethod]
        public bool EdytujWartoscRabatu(int nrGrupy, int nrProfilu, decimal wartosc)
        {
            if (!SprawdzAutoryzacje())
                return false;

            return (new SVRabaty()).EdytujWartoscRabatu(nrGrupy, nrProfilu, wartosc);
        }

        [WebMethod]
        public bool EdytujWartoscRabatu_ksztaltowanieCeny(DiscoutGroupUnitName unit)
        {
            if (!SprawdzAutoryzacje())
                return false;

            // A fresh handler is built here instead of using the shared field.
            IDictionaryDiscoutGroupHandler handler = new DictionaryDiscoutGroupHandler(new SimpleConnectionHandler());
            // This returns true once Edit returns without throwing. Exceptions from the handler
            // propagate to the caller as a SOAP fault rather than a false result.
            handler.Edit(unit); 

            return true;
        }

        /// <summary>
        /// Funkcja zwraca tabelę walut
        /// </summary>
        /// <returns>Zwraca tabelę walut</returns>
        [WebMethod]
        public DataTable ZwrocTabeleWaluty()
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new SVKursyWalut()).ZwrocTabeleWalut();
        }

        /// <summary>
        /// Funkcja zapisuje waluty do bazy
        /// </summary>
        /// <returns>Zwraca true jeśli zapis sie powiódł</returns>
        [WebMethod]
        public bool ZapiszWalute(string symbol, string panstwo, char aktywna)
        {
            if (!SprawdzAutoryzacje())
                return false;

            return (new SVKursyWalut()).ZapiszWalute(symbol, panstwo, aktywna);
        }

        /// <summary>
        /// Funkcja edytuje walutę o nr_waluty
        /// </summary>
        /// <returns>Zwraca true jeśli zapis sie powiódł</returns>
        [WebMethod]
        public bool EdytujWalute(int nr_waluty, string symbol, string panstwo, char aktywna)
        {
            if (!SprawdzAutoryzacje())
                return false;

            return (new SVKursyWalut()).EdytujWalute(nr_waluty, symbol, panstwo, aktywna);
        }

        /// <summary>
        /// Funkcja usuwa walutę o nr_ Waluty
        /// </summary>
        /// <returns>Zwraca true jeśli usunięcie się powiodło</returns>
        [WebMethod]
        public bool UsunWalute(int nr_Waluty)
        {
            if (!SprawdzAutoryzacje())
                return false;

            return (new SVKursyWalut()).UsunWalute(nr_Waluty);
        }

        /// <summary>
        /// Funkcja ustawia domyslną walutę o podanym numerze
        /// </summary>
        /// <param name="nr_waluty">Numer waluty</param>
        /// <returns>Zwraca true jeśli zapis sie powiódł</returns>
        [WebMethod]
        public bool UstawDomyslnaWalute(int nr_waluty)
        {
            if (!SprawdzAutoryzacje())
                return false;

            return (new SVKursyWalut()).UstawDomyslnaWalute(nr_waluty);
        }

        /// <summary>
        /// Funkcja zwraca slownik VAT, gdzie w liscie na pierwszym miejscu znajduja sie informacje o vacie zwrotnym "0;00" a na drugim morzliwe stawki VAT w postaci 23;01|8;03
        /// </summary>
        /// <returns>Zwraca liste podanych stawek VAT </returns>
        [WebMethod]
        public List<string> ZwrocSlownikVat()
        {
            if (!SprawdzAutoryzacje())
                return null;

            return new SVCeny().ZwrocSlownikVAT();
        }

        /// <summary>
        /// Funkcja zwraca listę przeliczników w postaci prefiks|współczynnik (na podstawie slownikPrefiksow)
        /// </summary>
        /// <returns>Zwraca liste przeliczników </returns>
        [WebMethod]
        public List<string> ZwrocPrzelicznikiPrefiks()
        {
            if (!SprawdzAutoryzacje())
                return null;

            // Each entry becomes "prefix|factor". The decimal is turned into text with the
            // server's current culture, so the separator follows that culture. For example, key
            // "k" with factor 1000 gives "k|1000", and a factor of 0.5 may give "k|0,5". Entries
            // come out in the dictionary's enumeration order.
            List<string> lista = new List<string>();
            Dictionary<string, decimal> slownikPrefiksow = (new SVCeny()).ZwrocPrzelicznikiPrefiks();
            // An empty dictionary gives an empty list, not null. Null is returned only when
            // authorization fails.
            foreach (string str in slownikPrefiksow.Keys)
                lista.Add(str + "|" + slownikPrefiksow[str]);
            return lista;
        }

        /// <summary>
        /// Funkcja zwraca lista jednostek miary
        /// </summary>
        /// <returns>Zwraca liste podanych jednostek miary </returns>
        [WebMethod]
        public string[] ZwrocSlownikJednostkiMiar()
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new SVArtykul()).ZwrocSlownikJednostkiMiar();
        }

        /// <summary>
        /// Funkcja zwraca dane o faktorach
        /// </summary>
        /// <returns>Zwraca liste o faktorach </returns>
        [WebMethod]
        public string[] ZwrocListeFaktor()
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new SVFaktor()).ZwrocListeFaktor();
        }

        /// <summary>
        /// Funkcja zapisuje faktora 
        /// </summary>
        /// <returns>Zwraca true jesli zapis sie powiodl </returns>
        [WebMethod]
        public bool ZapiszFaktora(string nazwa, string uwagi, char aktywny, char zewnetrzny)
        {
            if (!SprawdzAutoryzacje())
                return false;

            return (new SVFaktor()).ZapiszFaktora(nazwa, uwagi, aktywny, zewnetrzny);
        }

        /// <summary>
        /// Funkcja edytuje faktora 
        /// </summary>
        /// <returns>Zwraca true jesli zapis sie powiodl </returns>
        [WebMethod]
        public bool EdytujFaktora(int nrFaktora, string nazwa, string uwagi, char aktywny, char zewnetrzny)
        {
            if (!SprawdzAutoryzacje())
                return false;

            return (new SVFaktor()).EdytujFaktora(nrFaktora, nazwa, uwagi, aktywny, zewnetrzny);
        }

        /// <summary>
        /// Funkcja usuwa faktora 
        /// </summary>
        /// <returns>Zwraca true jesli usunięcie sie powiodło </returns>
        [WebMethod]
        public bool UsunFaktora(int nrFaktora)
        {
            if (!SprawdzAutoryzacje())
                return false;

            return (new SVFaktor()).UsunFaktora(nrFaktora);
        }

        /// <summary>
        /// Funkcja zapisuje jednostek miary 
        /// </summary>
        /// <returns>Zwraca true jesli zapis się powiódł </returns>
        [WebMethod]
        public bool ZapiszJM(string jm, string domyslna, string aktywna)
        {
            if (!SprawdzAutoryzacje())
                return false;

            return (new SVJednostkaMiary()).ZapiszJM(jm, domyslna, aktywna);
        }

        /// <summary>
        /// Funkcja edytuje jednostek miary o nrJm
        /// </summary>
        /// <returns>Zwraca true jesli zapis się powiodl </returns>
        [WebMethod]
        public bool EdytujJm(int nrJm, string jm, string domyslna, string aktywna)
        {
            if (!SprawdzAutoryzacje())
                return false;

            return (new SVJednostkaMiary()).EdytujJM(nrJm, jm, domyslna, aktywna);
        }

        /// <summary>
        /// Funkcja usuwa jednostkę miary o nrJm
        /// </summary>
        [WebMethod]
        public bool UsunJM(int nrJm)
        {
            if (!SprawdzAutoryzacje())
                return false;

            return (new SVJednostkaMiary()).UsunJM(nrJm);
        }

        /// <summary>
        /// Funkcja zwraca tabele kursów danego rodzaju
        /// </summary>
        /// <returns>Zwraca tabele kursów</returns>
        [WebMethod]
        public string[] ZwrocTabeleKursow(char rodzaj)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new SVKursyWalut()).ZwrocTabeleKursow(rodzaj);
        }

        /// <summary>
        /// Funkcja zwraca kursy walut
        /// </summary>
        /// <returns>Zwraca kursy walut</returns>
        [WebMethod]
        public string[] ZwrocKursyWalut(int idTabeli)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new SVKursyWalut()).ZwrocKursyWalut(idTabeli);
        }

        /// <summary>
        /// Funkcja zwraca kurs walut o id_waluty
        /// </summary>
        /// <returns>Zwraca kurs walut o id_waluty</returns>
        [WebMethod]
        public string[] ZwrocKursyWaluty(int nrWaluty, char rodzajTabeli)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new SVKursyWalut()).ZwrocKursyWalut(nrWaluty, rodzajTabeli);
        }

        /// <summary>
        /// Funkcja zapisuje tabelę kursów wraz z numerem
        /// </summary>
        /// <returns>Zwraca -1 przy braku autoryzacji</returns>
        [WebMethod]
        public int ZapiszEdytujTabeleKursow(char rodzaj, string numerTabeli, DateTime dataObowiazywania, DateTime dataPublikacji)
        {
            // -1 means the caller was not authorized. Other values come from the save routine.
            if (!SprawdzAutoryzacje())
                return -1;

            return (new SVKursyWalut()).ZapiszEdytujTabeleKursow(rodzaj, numerTabeli, dataObowiazywania, dataPublikacji);
        }

        /// <summary>
        /// Funkcja edytuje tabele kursow
        /// </summary>
        /// <returns>Zwraca false jesli zapis się nie powiódł</returns>
        [WebMethod]
        public bool EdytujTabeleKursow(int idTab, string numerTabeli, DateTime dataObowiazywania)
        {
            if (!SprawdzAutoryzacje())
                return false;

            return (new SVKursyWalut()).EdytujTabeleKursow(idTab, numerTabeli, dataObowiazywania);
        }

        /// <summary>
        /// Funkcja usuwa tabelę kursów o id
        /// </summary>
        /// <returns>Zwraca false jesli usunięcie się nie powiodło</returns>
        [WebMethod]
        public bool UsunTabeleKursow(int idTab)
        {
            if (!SprawdzAutoryzacje())
                return false;

            return (new SVKursyWalut()).UsunTabeleKursow(idTab);
        }

        /// <summary>
        /// Funkcja edytuje wartosc kursu
        /// </summary>
        /// <returns>Zwraca false jesli zapis się nie powiódł</returns>
        [WebMethod]
        public bool EdytujKurs(int idTabeli, int nrWaluty, decimal kurs)
        {
            if (!SprawdzAutoryzacje())
                return false;

            return (new SVKursyWalut()).EdytujKurs(idTabeli, nrWaluty, kurs);
        }

        /// <summary>
        /// Funkcja zwraca slownik adnotacji
        /// </summary>
        /// <returns>Zwraca słownik adnotacji</returns>
        [WebMethod]
        public DataTable ZwrocAdnotacje(bool aktywna)
        {
            if (!SprawdzAutoryzacje())
                return null;

            // The aktywna flag is passed straight through to the annotation loader.
            return (new SVDokument()).ZaladujAdnotacje(aktywna);
        }

        /// <summary>
        /// Funkcja zapisuje adnotacje
        /// </summary>
        /// <returns>Zwraca znacznik wyniku zapisu</returns>
        [WebMethod]
        public char ZapiszAdnotacje(char aktywna, string nazwa, string tekst, char naFV, char naWZ, char naFAEx, char NaFP, int nrWaluty,
                                    string skonterm, int kontr_id, char przedprocesowe, char przypomnienie, char taxfreeStopka, decimal splitPaymentValue, bool splitPaymentCurrency,bool splitPaymentPLN)
        {
            // A space is the refusal marker. Any other character comes from the save routine.
            if (!SprawdzAutoryzacje())
                return ' ';
            // A new annotation passes false for the name-check flag and -1 for both the annotation
            // id and the user id. Only AktualizujAdnotacje supplies real values for those.
            DocAnnotation docAnnotation = new DocAnnotation(aktywna, nazwa, tekst, naFV, naWZ, naFAEx, NaFP, nrWaluty,
                                                             false, skonterm, -1, kontr_id, -1, przedprocesowe, przypomnienie,
                                                             taxfreeStopka, splitPaymentValue, splitPaymentCurrency, splitPaymentPLN);
            return (new SVDokument()).ZapiszAdnotacje(docAnnotation);
        }

        [WebMethod]
        public char AktualizujAdnotacje(char aktywna, string nazwa, string tekst, char naFV, char naWZ, char naFAEx, char NaFP, int nrWaluty, bool sprawdz_nazwe, 
                                        string skonterm, int adn_id, int kontr_id, int uzytId, char przedprocesowe, char przypomnienie,
                                        char taxfreeStopka, decimal splitPaymentValue, bool splitPaymentCurrency, bool splitPaymentPLN)
        {
            // A space is the refusal marker. Any other character comes from the update routine.
            if (!SprawdzAutoryzacje())
                return ' ';
            // Unlike ZapiszAdnotacje, the caller's sprawdz_nazwe, adn_id and uzytId are passed
            // through. The constructor argument order must match the one used above.
            DocAnnotation docAnnotation = new DocAnnotation(aktywna, nazwa, tekst, naFV, naWZ, naFAEx, NaFP, nrWaluty,
                                                             sprawdz_nazwe, skonterm, adn_id, kontr_id, uzytId, przedprocesowe, przypomnienie,
                                                             taxfreeStopka, splitPaymentValue, splitPaymentCurrency, splitPaymentPLN);
            return (new SVDokument()).AktualizujAdnotacje(docAnnotation);

        }

        /// <summary>
        /// Funkcja usuwa adnotacje pod id adn_id
        /// </summary>
        /// <returns>True, kiedy poprawnie usunieto adnotacje</returns>
        [WebMethod]
        public bool UsunAdnotacje(int adn_id)
        {
            if (!SprawdzAutoryzacje())
                return false;

            return (new SVDokument()).UsunAdnotacje(adn_id);
        }

        [WebMethod]
        public int ZwrocWaluteDomyslna()
        {
            // -1 means the caller was not authorized, so no default currency can be read.
            if (!SprawdzAutoryzacje())
                return -1;

            return (new SVKursyWalut()).ZwrocWaluteDomyslna();
        }

        [WebMethod]
        public DataTable ZwrocNaglowekTabeliKursu(int id_tabeli)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new SVKursyWalut()).ZwrocNaglowekTabeliKursu(id_tabeli);
        }

        [WebMethod]
        public string[] ZapiszRabatyDoProfilu(int prof_id, string[] lista)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new SVRabaty()).ZapiszRabatyDoProfilu(prof_id, lista);
        }

        [WebMethod]
        public void ZapiszRabatyDoProfilu_ksztaltowanieCeny(List<DiscoutGroupsUnit> lista)
        {
            if (!SprawdzAutoryzacje())
                return;

            // The connection handler is created for this call only and shared by nothing else.
            var con = new SimpleConnectionHandler();
            IDiscoutProfilesHandler handler = new DiscoutProfilesHandler(con);
            handler.SaveDiscoutsIntoProfiles(lista);
        }

        /// <summary>
        /// Funkcja przelicza wartosc wzgledem nieaktywnej waluty
        /// </summary>
        /// <returns>Zwraca wartosc kwoty na dzien wystawienia dokumentu sprzedazy</returns>
        [WebMethod]
        public decimal PrzeliczWartoscDlaNieaktywnejWaluty(decimal wartosc, int dokspId)
        {
            // -1 is the refusal value, and it has the same type as a converted amount.
            if (!SprawdzAutoryzacje())
                return -1;

            return (new SVKursyWalut()).PrzeliczWartoscDlaNieaktywnejWaluty(wartosc, dokspId);
        }

        [WebMethod]
        public bool s_EdytujMinMarzeNaGrupie(int nr_grupy, decimal marza)
        {
            if (!SprawdzAutoryzacje())
                return false;

            // This has the same parameters as EdytujMinMarzeNaGrupie but calls a separate routine
            // in SVRabaty.
            return (new SVRabaty()).s_EdytujMinMarzeNaGrupie(nr_grupy, marza);
        }

        /// <summary>
        /// Edytuj wlasciwosc odpowiedzialna za wartosc minimalnej marzy na grupie rabatowej
        /// </summary>
        /// <param name="nr_grupy">selektor grupy</param>
        /// <param name="marza">minimalna marza</param>
        [WebMethod]
        public bool EdytujMinMarzeNaGrupie(int nr_grupy, decimal marza)
        {
            if (!SprawdzAutoryzacje())
                return false;

            return (new SVRabaty()).EdytujMinMarzeNaGrupie(nr_grupy, marza);
        }

        /// <summary>
        /// Funkcja zwraca wszystkie atrybuty
        /// </summary>
        /// <returns>Zwraca liste wszystkich atrybutow</returns>
        [WebMethod]
        public AttributeDto[] GetAllAttributes()
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new SVSlowniki()).GetAllAttributes();
        }

        /// <summary>
        /// Funkcja dodaje atrybut o wskazanej nazwie
        /// </summary>
        /// <param name="attributeName">Nazwa atrybutu </param>
        [WebMethod]
        public void SaveAttribute(string attributeName)
        {
            if (!SprawdzAutoryzacje())
                return;

            (new SVSlowniki()).SaveAttribute(attributeName);
        }

        /// <summary>
        /// Funkcja usuwa atrybut
        /// </summary>
        /// <param name="attributeId">nr atrybutu</param>
        [WebMethod]
        public void DeleteAttribute(int attributeId)
        {
            if (!SprawdzAutoryzacje())
                return;

            (new SVSlowniki()).DeleteAttribute(attributeId);
        }

        /// <summary>
        /// Funkcja edytuje atrybut 
        /// </summary>
        /// <param name="attribute">attribute</param>
        [WebMethod]
        public void EditAttribute(AttributeDto attribute)
        {
            if (!SprawdzAutoryzacje())
                return;

            (new SVSlowniki()).EditAttribute(attribute);
        }

        /// <summary>
        /// Funckja zwraca atrybuty przypisane do kontrahenta
        /// </summary>
        /// <param name="contractorId">id kontrahenta </param>
        [WebMethod]
        public AttributeDto[] QueryAttributesForContractor(int contractorId)
        {
            if (!SprawdzAutoryzacje())
                return null;

           return (new SVSlowniki()).QueryAttributesForContractor(contractorId);
        }

        /// <summary>
        /// Funkcja dodaje atrybut do wybranego kontrahenta
        /// </summary>
        /// <param name="attributeId">id atrybutu</param>
        /// <param name="contractorId">id kontrahenta</param>
        [WebMethod]
        public void SaveAttributeForContractor(int attributeId, int contractorId)
        {
            if (!SprawdzAutoryzacje())
                return;

            (new SVSlowniki()).SaveAttributeForContractor(attributeId, contractorId);
        }

        /// <summary>
        /// Funkcja usuwa atrybut przypisany do kontrahenta
        /// </summary>
        /// <param name="attributeId">id atrybutu</param>
        /// <param name="contractorId">id kontrahenta</param>
        [WebMethod]
        public void DeleteAttributeFromContractor(int attributeId, int contractorId)
        {
            if (!SprawdzAutoryzacje())
                return;

            (new SVSlowniki()).DeleteAttributeFromContractor(attributeId, contractorId);
        }

        [WebMethod]
        public string ZwrocZnacznik(string nazwa)
        {
            // Without authorization this returns null rather than an empty string.
            if (!SprawdzAutoryzacje())
                return null;

            return (new SVRabaty()).ZwrocZnacznik(nazwa);
        }

        [WebMethod]
        public DataTable ZwrocGrupyRabatoweKsztaltowanieCeny()
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new SVRabaty()).ZwrocGrupyRabatoweKsztaltowanieCeny();
        }

        [WebMethod]
        public DataTable ZwrocPrzedzialyCenoweKsztaltowanieCeny()
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new SVRabaty()).ZwrocPrzedzialyCenoweKsztaltowanieCeny();
        }

        /// <summary>
        /// Funkcja zwraca ustawienia rotacji
        /// </summary>
        [WebMethod]
        public DataTable ZwrocRotacjeKsztaltowanieCeny()
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new SVRabaty()).ZwrocRotacjeKsztaltowanieCeny();
        }

        /// <summary>
        /// Funkcja zwraca stan synchronizacji słownika profili a profilu rabatowego. By je zrobić wywołać metodę <see cref="SynchronizeProfileDictionary"/>
        /// </summary>

        [WebMethod]
        public bool IsProfileDictionarySynchronized()
        {
            if (!SprawdzAutoryzacje())
                return false;

            // The handler, the source and the synchronizer each get their own
            // SimpleConnectionHandler. This construction must stay identical to the one in
            // SynchronizeProfileDictionary so that the check and the synchronization use the same
            // inputs.
            var dictionaryDiscoutGroupHandler = new DictionaryDiscoutGroupHandler(new SimpleConnectionHandler());
            var dictionarySource = new DictionaryDiscoutGroupSource(new SimpleConnectionHandler());

            ISynchronized synchronizationHandler = new DictionarySynchronizationDBHanlder(dictionaryDiscoutGroupHandler, new SimpleConnectionHandler(), dictionarySource);
            return synchronizationHandler.IsSynchronized();
        }

        /// <summary>
        /// Funkcja synchronizuje tabele grup rabatowych oraz tabele przechwujące wartości profili
        /// </summary>
        [WebMethod]
        public void SynchronizeProfileDictionary()
        {
            if (!SprawdzAutoryzacje())
                return;

            // This builds the same objects as IsProfileDictionarySynchronized. Afterwards, that
            // method is the way to confirm the result.
            var dictionaryDiscoutGroupHandler = new DictionaryDiscoutGroupHandler(new SimpleConnectionHandler());
            var dictionarySource = new DictionaryDiscoutGroupSource(new SimpleConnectionHandler());
            ISynchronized synchronizationHandler = new DictionarySynchronizationDBHanlder(dictionaryDiscoutGroupHandler, new SimpleConnectionHandler(), dictionarySource);
            synchronizationHandler.Synchronize();
        }

        [WebMethod]
        public string DiscoutGroupsUnit()
        {
            if (!SprawdzAutoryzacje())
                return string.Empty;

            // The whole collection is returned as one JSON string, not as a typed SOAP result.
            return JsonConvert.SerializeObject((new DictionaryDiscoutGroupHandler(new SimpleConnectionHandler())).GetAll());
        }

        /// <summary>
        /// Funkcja zwraca minimalna marze na grupie
        /// </summary>
        [WebMethod]
        public decimal GetMinMarginByPosition(string position)
        {
            // Without authorization this returns zero, the same value as a real zero margin.
            if (!SprawdzAutoryzacje())
                return decimal.Zero;

            return (new DictionaryDiscoutGroupHandler(new SimpleConnectionHandler())).GetMinMarginByPosition(position);
        }

        /// <summary>
        /// Funkcja zwraca pozycję grupy rabatowej oraz typ pozycji
        /// </summary>
        /// <param name="discoutName">nazwa szukanej grupy</param>
        [WebMethod]
        public string GetPositionByDiscoutName(string discoutName)
        {
            if (!SprawdzAutoryzacje())
                return string.Empty;

            // The out parameter carries the position type and travels alongside the list.
            int type;
            var result = new DictionaryDiscoutGroupHandler(new SimpleConnectionHandler()).GetPositionByDiscoutName(discoutName, out type);

            // Newtonsoft writes a KeyValuePair as {"Key":type,"Value":[...]}, so the client reads
            // the type from Key and the positions from Value.
            return JsonConvert.SerializeObject(new KeyValuePair<int, List<DiscoutGroupsUnit>>(type, result));
        }

        /// <summary>
        /// Funkcja zwraca wszystkie pozycje wraz z info o wszystkich
        /// </summary>
        [WebMethod]
        public string GetAllPositionsWithMarkedForAllOption(int contractorId)
        {
            if (!SprawdzAutoryzacje())
                return string.Empty;

            // The result is serialized to JSON so that the client receives one string regardless
            // of the service's return type.
            IDiscoutGroupExtraOptions service = new DiscoutGroupExtraOptionService(new SimpleConnectionHandler());

            return JsonConvert.SerializeObject(service.GetAllPositionsWithMarkedForAllOption(contractorId));
        }

        /// <summary>
        /// Funkcja zwraca minimalne marze na każdym profilu kontrahenta 
        /// </summary>
        [WebMethod]
        public string GetAllProfileMargins(int contractorId)
        {
            if (!SprawdzAutoryzacje())
                return string.Empty;

            // The min-margin source needs both a connection handler and a discount-group source.
            return JsonConvert.SerializeObject(new ContractorMinMarginHandler(new ContractorMinMarginSource(new SimpleConnectionHandler(), new MotoDB.KsztaltowanieCeny.Services.Helpers.DiscoutGroupSource())).GetAllProfileMargins(contractorId));
        }

        [WebMethod]
        public string GetAllContractorProfilesValues(int profileNo)
        {
            if (!SprawdzAutoryzacje())
                return string.Empty;

            return JsonConvert.SerializeObject((new DiscoutProfilesHandler(new SimpleConnectionHandler())).GetAllContractorProfilesValues(profileNo));
        }

        [WebMethod]
        public string GetAllContractorDiscouts(int contractorId)
        {
            if (!SprawdzAutoryzacje())
                return string.Empty;

            return JsonConvert.SerializeObject((new DiscoutGroupHandler(new SimpleConnectionHandler())).GetAllContractorDiscouts(contractorId));
        }

        /// <summary>
        /// Funkcja zwraca wszystkie grupy rabatowe dla których nie ma określonej minimalnej marzy na dany profil dla danego kontrahenta
        /// </summary>
        [WebMethod]
        public string GetGroupsWithoutMinMarginControl(int contractorId)
        {
            if (!SprawdzAutoryzacje())
                return string.Empty;

            return JsonConvert.SerializeObject((new MinMarginControlHandler(new MinMarginControllHandlerSource(new SimpleConnectionHandler()))).GetGroupsWithoutMinMarginControl(contractorId));
        }

        [WebMethod]
        public bool UpdateContractorForAllField(int contractorId, string dgp, int profileNo, bool isOn)
        {
            // From here on, a failed authorization throws UnauthorizedAccessException instead of
            // returning a sentinel. Clients receive it as a SOAP fault.
            if (!SprawdzAutoryzacje())
                throw new UnauthorizedAccessException("Autoryzacja nie powiodła się.");

            // dgp must be the JSON form of DiscoutGroupsUnit.DiscoutGroupPosition. Malformed JSON
            // throws before any database work starts.
            var discoutGroupPosition = JsonConvert.DeserializeObject<DiscoutGroupsUnit.DiscoutGroupPosition>(dgp);
            IDiscoutGroupExtraOptions service = new DiscoutGroupExtraOptionService(new SimpleConnectionHandler());

            return service.UpdateContractorForAllField(contractorId, discoutGroupPosition, profileNo, isOn);
        }

        [WebMethod]
        public void UpdateProfileNoForAllFields(int contractorId, int profileNo)
        {
            if (!SprawdzAutoryzacje())
                throw new UnauthorizedAccessException("Autoryzacja nie powiodła się.");

            IDiscoutGroupExtraOptions service = new DiscoutGroupExtraOptionService(new SimpleConnectionHandler());
            service.UpdateProfileNoForAllFields(contractorId, profileNo);
        }

        /// <summary>
        /// Funkcja edytuje wartość danej marży kontrahenta
        /// </summary>
        [WebMethod]
        public bool EditContractorDiscoutValue(string position)
        {
            if (!SprawdzAutoryzacje())
                throw new UnauthorizedAccessException("Autoryzacja nie powiodła się.");

            // position must be the JSON form of ContractorDiscout. Malformed JSON throws before
            // the handler is created.
            var contractorDiscout = JsonConvert.DeserializeObject<ContractorDiscout>(position);
            var handler = new DiscoutGroupHandler(new SimpleConnectionHandler());
            return handler.EditContractorDiscoutValue(contractorDiscout);
        }

        [WebMethod]
        public bool EditProfileMargin(string position, object contractorId)
        {
            if (!SprawdzAutoryzacje())
                throw new UnauthorizedAccessException("Autoryzacja nie powiodła się.");

            // position must be the JSON form of ProfileMargin. contractorId is passed on as an
            // untyped object, so its runtime type depends on how the SOAP layer deserialized it.
            var profileMargin = JsonConvert.DeserializeObject<ProfileMargin>(position);

            // EditProfileMargin builds the same handler as GetAllProfileMargins, reached through
            // the IEditContractorDiscout interface.
            IEditContractorDiscout<ProfileMargin> handler = new ContractorMinMarginHandler(new ContractorMinMarginSource(new SimpleConnectionHandler(), new MotoDB.KsztaltowanieCeny.Services.Helpers.DiscoutGroupSource()));
            return handler.Edit(profileMargin, contractorId);
        }

        [WebMethod]
        public bool InsertUpdateDiscoutPosition(int contractorId, string dgp)
        {
            if (!SprawdzAutoryzacje())
                throw new UnauthorizedAccessException("Autoryzacja nie powiodła się.");

            // The same JSON position format is used by UpdateContractorForAllField, RemovePosition
            // and RemoveContractorDiscoutGroup.
            var discoutGroupPosition = JsonConvert.DeserializeObject<DiscoutGroupsUnit.DiscoutGroupPosition>(dgp);
            // The cast selects the IMinMarginControlHandler implementation of this method.
            return ((IMinMarginControlHandler)new MinMarginControlHandler(new MinMarginControllHandlerSource(new SimpleConnectionHandler()))).InsertUpdateDiscoutPosition(contractorId, discoutGroupPosition);
        }

        [WebMethod]
        public bool RemovePosition(int contractorId, string dgp)
        {
            if (!SprawdzAutoryzacje())
                throw new UnauthorizedAccessException("Autoryzacja nie powiodła się.");

            // Malformed dgp throws from Newtonsoft before anything is removed.
            var discoutGroupPosition = JsonConvert.DeserializeObject<DiscoutGroupsUnit.DiscoutGroupPosition>(dgp);
            return ((IMinMarginControlHandler)new MinMarginControlHandler(new MinMarginControllHandlerSource(new SimpleConnectionHandler()))).RemovePosition(contractorId, discoutGroupPosition);
        }

        [WebMethod]
        public void EditContractorProfile(int profileNo, int contractorId)
        {
            if (!SprawdzAutoryzacje())
                throw new UnauthorizedAccessException("Autoryzacja nie powiodła się.");

            IDiscoutProfilesHandler handler = new DiscoutProfilesHandler(new SimpleConnectionHandler());
            // The argument order is profileNo, then contractorId, matching the web method's
            // signature.
            handler.EditContractorProfile(profileNo, contractorId);
        }

        [WebMethod]
        public void RemoveDiscoutGroupFromDictionary(string positionId, DictionaryPositionType positionType)
        {
            if (!SprawdzAutoryzacje())
                throw new UnauthorizedAccessException("Autoryzacja nie powiodła się.");

            // Despite its name, positionId holds a JSON DiscoutGroupPosition, not a plain id.
            var discoutGroupPosition = JsonConvert.DeserializeObject<DiscoutGroupsUnit.DiscoutGroupPosition>(positionId);
            _dictionaryDiscoutGroupExtensions.RemoveDiscoutGroupFromDictionary(discoutGroupPosition, positionType);
        }

        [WebMethod]
        public bool SaveNewBasedOnParentValue(string additionalData, int positionType, string positionId)
        {
            if (!SprawdzAutoryzacje())
                throw new UnauthorizedAccessException("Autoryzacja nie powiodła się.");

            // The dictionary is filled only for the ParentGroup type. Every other position type
            // receives additionalData as a raw string through the second overload.
            var dictionary = new Dictionary<string, decimal>();
            var discoutGroup = JsonConvert.DeserializeObject<DiscoutGroupsUnit.DiscoutGroupPosition>(positionId);
            // positionType arrives as an int and is cast to the enum without a range check. A
            // value outside the enum still reaches the string overload.
            if (positionType == (int)DictionaryPositionType.ParentGroup)
            {
                // For ParentGroup, additionalData must be a JSON object of string keys to decimal
                // values, such as {"a":1.5}. Text that is not valid JSON throws from Newtonsoft.
                dictionary = JsonConvert.DeserializeObject<Dictionary<string, decimal>>(additionalData);
                return _dictionaryDiscoutGroupExtensions.SaveNewBasedOnParentValue(dictionary, (DictionaryPositionType)positionType, discoutGroup);
            }


            // Every position type other than ParentGroup goes through the string overload.
            return _dictionaryDiscoutGroupExtensions.SaveNewBasedOnParentValue(additionalData, (DictionaryPositionType)positionType, discoutGroup);
        }

        [WebMethod]
        public string GetValuesFrom_slowniki_grupy_rabatowe(int profileId)
        {
            if (!SprawdzAutoryzacje())
                throw new UnauthorizedAccessException("Autoryzacja nie powiodła się.");

            // The extensions field is used here, not a new handler, and the result is returned as
            // a JSON string.
            return JsonConvert.SerializeObject(_dictionaryDiscoutGroupExtensions.GetValuesFrom_slowniki_grupy_rabatowe(profileId));
        }

        [WebMethod]
        public void RemoveContractorDiscoutGroup(int contractorId, string discoutPosition)
        {
            if (!SprawdzAutoryzacje())
                throw new UnauthorizedAccessException("Autoryzacja nie powiodła się.");

            // discoutPosition must be the JSON form of DiscoutGroupPosition. Malformed JSON throws
            // before the handler is created.
            var discoutGroupPosition = JsonConvert.DeserializeObject<DiscoutGroupsUnit.DiscoutGroupPosition>(discoutPosition);
            var discoutGroupsHandler = new DiscoutGroupHandler(new SimpleConnectionHandler());
            discoutGroupsHandler.RemoveContractorDiscoutGroup(contractorId, discoutGroupPosition);
        }

        [WebMethod]
        public GTUKod[] GetArticleGTU()
        {
            if (!SprawdzAutoryzacje())
                return null;

            // Reading GTU definitions returns null without authorization.
            return (new GTUCodeDefinitionRepository()).GetArticleGTU();
        }

        [WebMethod]
        public GTUKod[] GetSalesDocumentGTU()
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new GTUCodeDefinitionRepository()).GetSalesDocumentGTU();
        }

        [WebMethod]
        public GTUKod[] GetPurchaseDocumentGTU()
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new GTUCodeDefinitionRepository()).GetPurchaseDocumentGTU();
        }

        [WebMethod]
        public void AddArticleGTU(GTUKod[] gtuList, int userId)
        {
            // The write methods for GTU codes, VAT procedures and colour markers return silently
            // without authorization, so the caller cannot tell whether anything was saved.
            if (!SprawdzAutoryzacje())
                return;

            (new GTUCodeDefinitionRepository()).AddArticleGTU(gtuList, userId);
        }

        [WebMethod]
        public void AddSalesDocumentGTU(GTUKod[] gtuList, int userId)
        {
            if (!SprawdzAutoryzacje())
                return;

            (new GTUCodeDefinitionRepository()).AddSalesDocumentGTU(gtuList, userId);
        }

        [WebMethod]
        public void AddPurchaseDocumentGTU(GTUKod[] gtuList, int userId)
        {
            if (!SprawdzAutoryzacje())
                return;

            (new GTUCodeDefinitionRepository()).AddPurchaseDocumentGTU(gtuList, userId);
        }

        [WebMethod]
        public void DelSalesDocGTU(GTUKod kod, int userId)
        {
            if (!SprawdzAutoryzacje())
                return;

            (new GTUCodeDefinitionRepository()).DelSalesDocGTU(kod, userId);
        }

        [WebMethod]
        public void DelPurchaseDocGTU(GTUKod kod, int userId)
        {
            if (!SprawdzAutoryzacje())
                return;

            (new GTUCodeDefinitionRepository()).DelPurchaseDocGTU(kod, userId);
        }

        [WebMethod]
        public void DelArticleGTU(GTUKod kod, int userId)
        {
            if (!SprawdzAutoryzacje())
                return;

            (new GTUCodeDefinitionRepository()).DelArticleGTU(kod, userId);
        }

        [WebMethod]
        public string GetDocumentGTUValue(int dokId, string docType)
        {
            if (!SprawdzAutoryzacje())
                return string.Empty;

            return (new GTUCodeValueRepository()).GetDocumentGTUValue(dokId, docType);
        }

        [WebMethod]
        public void SetDocumentGTUValue(string gtuCode, int dokId, string docType, int userId)
        {
            if (!SprawdzAutoryzacje())
                return;

            (new GTUCodeValueRepository()).SetDocumentGTUValue(gtuCode, dokId, docType, userId);
        }

        [WebMethod]
        public GTUKod[] GetDocumentGTUValues(int dokId, string docType)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new GTUCodeValueRepository()).GetDocumentGTUValues(dokId, docType);
        }

        [WebMethod]
        public void SetDocumentGTUValues(GTUKod[] gtuCodes, int dokId, string docType, int userId)
        {
            if (!SprawdzAutoryzacje())
                return;

            (new GTUCodeValueRepository()).SetDocumentGTUValues(gtuCodes, dokId, docType, userId);
        }

        [WebMethod]
        public void UpdateGTUDokId(int oldDokId, int newDokId)
        {
            // This re-points stored GTU values from oldDokId to newDokId.
            if (!SprawdzAutoryzacje())
                return;

            (new GTUCodeValueRepository()).UpdateDokId(oldDokId, newDokId);
        }

        [WebMethod]
        public void ZapiszDodatkoweProceduryKontrahenta(int kontrId, DodatkoweProceduryVATKontrahent proceduryVATKontrahent)
        {
            if (!SprawdzAutoryzacje())
                return;

            (new DodatkoweProceduryVATRepo()).ZapiszDodatkoweProceduryKontrahenta(kontrId, proceduryVATKontrahent);
        }

        [WebMethod]
        public void ZapiszDodatkoweProceduryArtykul(int artId, DodatkoweProceduryVATArtykul proceduryVATArtykul)
        {
            if (!SprawdzAutoryzacje())
                return;

            (new DodatkoweProceduryVATRepo()).ZapiszDodatkoweProceduryArtykul(artId, proceduryVATArtykul);
        }

        [WebMethod]
        public void ZapiszDodatkoweProceduryDokumentZakupu(int dokmagId, DodatkoweProceduryVATDokumentZak proceduryVATdokument, int userId)
        {
            if (!SprawdzAutoryzacje())
                return;

            (new DodatkoweProceduryVATRepo()).ZapiszDodatkoweProceduryDokumentZakupu(dokmagId, proceduryVATdokument, userId);
        }

        [WebMethod]
        public DodatkoweProceduryVATKontrahent PobierzDodatkoweProceduryKontrahenta(int kontrId)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new DodatkoweProceduryVATRepo()).PobierzDodatkoweProceduryKontrahenta(kontrId);
        }

        [WebMethod]
        public DodatkoweProceduryVATArtykul PobierzDodatkoweProceduryArtykul(int artId)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new DodatkoweProceduryVATRepo()).PobierzDodatkoweProceduryArtykul(artId);
        }

        [WebMethod]
        public GTUKod GetDocumentGtuByCode(string code)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new GTUCodeDefinitionRepository()).GetDocumentGtuByCode(code);
        }

        [WebMethod]
        public bool CheckAtriclesAreEE(int[] artId)
        {
            if (!SprawdzAutoryzacje())
                return false;

            // Without authorization this returns false, the same value as a negative result of the
            // check.
            return (new DodatkoweProceduryVATRepo()).CheckAtriclesAreEE(artId);
        }

        [WebMethod]
        public int[] GetArticlesIdWithEE(int[] artId)
        {
            if (!SprawdzAutoryzacje())
                return null;

            // Without authorization this returns null rather than an empty array.
            return (new DodatkoweProceduryVATRepo()).GetArticlesIdWithEE(artId);
        }

        [WebMethod]
        public DodatkoweProceduryVATDokumentZak PobierzDodatkoweProceduryDokumentZak(int dokmagId)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new DodatkoweProceduryVATRepo()).PobierzDodatkoweProceduryDokumentZak(dokmagId);
        }

        [WebMethod]
        public ColorMarker[] GetArticleColorMarker()
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new ColorMarkerDefinitionRepository()).GetArticleColorMarker();
        }

        [WebMethod]
        public ColorMarker[] GetContractorColorMarker()
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new ColorMarkerDefinitionRepository()).GetContractorColorMarker();
        }

        [WebMethod]
        public void UpdateArticleColorDescription(int id_color, string description)
        {
            if (!SprawdzAutoryzacje())
                return;

            (new ColorMarkerDefinitionRepository()).UpdateArticleColorDescription(id_color, description);
        }

        [WebMethod]
        public void UpdateContractorColorDescription(int id_color, string description)
        {
            if (!SprawdzAutoryzacje())
                return;

            (new ColorMarkerDefinitionRepository()).UpdateContractorColorDescription(id_color, description);
        }
    }
}

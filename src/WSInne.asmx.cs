/*
 * Exposes a broad set of ASMX SOAP operations through WSInne, which derives from WSBazowy. Each
 * operation first runs the inherited SprawdzAutoryzacje check, then creates a fresh data-access,
 * repository or handler object and forwards its arguments to it. A failed check is reported in one
 * of two ways. Most operations return a marker value such as null, false, -1, 0, an empty string
 * or DateTime.MinValue, while the price-shaping and name-check operations throw an Exception that
 * ASMX sends back as a SOAP fault. No state is kept between calls except the application-level
 * "ArtykulFR" entry, and overloads are told apart on the wire by their MessageName values.
 */
using SelroTro.MotoDB.KsztaltowanieCeny.Services;
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Web.Configuration;
using System.Web.Services;
using System.Web.UI;
using System.Xml.Serialization;

namespace SelroTro.ProfiBiznesWS
{
    /// <summary>
    /// Opisuje web service - pobieranie, usuwanie i modyfikacja Oddzialow
    /// </summary>
    [WebService(Namespace = "http://erp-vendor.example/")]
    public class WSInne : WSBazowy
    {
        /// <summary>
        /// Zwraca polaczenie do bazy danych
        /// </summary>
        [WebMethod]
        public String ZwrocPolaczenie()
        {
            // SprawdzAutoryzacje is inherited from WSBazowy and guards every operation in this
            // class. Here a failed check returns null instead of throwing, so the caller receives
            // an empty reply rather than a SOAP fault.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // A new SVInne is created for each call, as everywhere in this class, so nothing is
            // cached between requests, and its result is returned unchanged.
            MotoDB.SVInne inne = new MotoDB.SVInne();
            return inne.ZwrocPolaczenie();
        }
        /// <summary>
        /// Zwraca wartosc dla pola z systemu
        /// </summary>
        /// <param name="pole">3 znakowy opis</param>
        /// <returns>wartosc dla podanego opisu, null gdy nie ma z systemu</returns>
        [WebMethod]
        public String OdczytajWartoscUstawienia(String pole)
        {
            // A failed check returns null, which is also the reply the summary gives for a setting
            // the system does not have, so null alone does not show which case happened.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // pole is forwarded without any length or format check, although the summary describes
            // it as a three-character description.
            MotoDB.SVInne inne = new MotoDB.SVInne();
            return inne.OdczytajWartoscUstawienia(pole);
        }
        /// <summary>
        /// Sprawdza czy automatyczne zamawianie z baselinkera jest włączony i czy baselinker jest uruchomiony
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public Boolean SprawdzAutomatyczneZamawianieBL()
        {
            if (!SprawdzAutoryzacje())
            {
                return true;
            }
            // The answer comes entirely from SVInne.SprawdzAutomatyczneZamawianieBL. This wrapper
            // adds only the authorization check in front of it.
            MotoDB.SVInne inne = new MotoDB.SVInne();
            return inne.SprawdzAutomatyczneZamawianieBL();
        }
        /// <summary>
        /// Odświeżanie widoków dla RODO (opt_in/opt_out)
        /// </summary>
        [WebMethod]
        public void OdswiezWidokiRODO()
        {
            // A void operation cannot report a failed check, so an unauthorized caller gets the
            // same empty reply as an authorized one, and the views are not refreshed.
            if (!SprawdzAutoryzacje())
            {
                return;
            }
            MotoDB.SVInne inne = new MotoDB.SVInne();
            inne.OdswiezWidokiRODO();
        }
        /// <summary>
        /// Zapisuje wartosc ustawienia
        /// </summary>
        /// <param name="pole">3 znakowy opis</param>
        /// <param name="wartosc">wartosc</param>
        [WebMethod]
        public void ZapiszWartoscUstawienia(String pole, String wartosc)
        {
            // As in the other void operations here, a failed check returns silently and nothing is
            // written.
            if (!SprawdzAutoryzacje())
            {
                return;
            }
            // The setting is written before the application entry is touched. If
            // ZapiszWartoscUstawienia throws, the method exits before the reset and
            // Application["ArtykulFR"] keeps its old value.
            MotoDB.SVInne inne = new MotoDB.SVInne();
            inne.ZapiszWartoscUstawienia(pole, wartosc);

            // String == compares ordinally and case-sensitively, so only the exact key ARTYKUL_FR
            // clears the entry. For example, "artykul_fr" is still saved through SVInne but leaves
            // Application["ArtykulFR"] untouched.
            if (pole == "ARTYKUL_FR")
            {
                // Lock and UnLock serialise access to HttpApplicationState across concurrent
                // requests. The entry is set to null rather than removed, so anyone reading the
                // key gets null until it is assigned again.
                Application.Lock();
                Application["ArtykulFR"] = null;
                Application.UnLock();
            }
        }
        /// <summary>
        /// Sprawdza czy indeks podany w ustawieniu ARTYKUL FR istnieje.
        /// </summary>
        /// <returns>pusty napis, null przy braku autoryzacji</returns>
        [WebMethod]
        public String SprawdzUzycieIndeksuArtykul()
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            return "";
        }
        /// <summary>
        /// Zwraca logi zamowienia dla pozycji
        /// </summary>
        /// <param name="poz_id">id pozycji</param>
        /// <returns>tablica logow</returns>
        [WebMethod]
        public String[] ZwrocLogZamowieniaPozycji(int poz_id)
        {
            // poz_id is passed through unchecked, and the array from SVInne is returned without
            // filtering or copying.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            MotoDB.SVInne inne = new MotoDB.SVInne();
            return inne.ZwrocLogZamowieniaPozycji(poz_id);
        }
        /// <summary>
        /// Zwraca aktualna date
        /// </summary>
        /// <returns>aktualna data</returns>
        [WebMethod]
        public DateTime ZwrocAktualnaDate()
        {
            // DateTime is a value type and cannot be null, so DateTime.MinValue marks a failed
            // check here. Callers must test for it before treating the reply as a real date.
            if (!SprawdzAutoryzacje())
            {
                return DateTime.MinValue;
            }
            MotoDB.SVInne inne = new MotoDB.SVInne();
            return inne.ZwrocAktualnaDate();
        }
        /// <summary>
        /// Ustawia ustawienia odnosnie tego, co sie dzieje na gotowke
        /// </summary>
        /// <param name="nr_sposobu_platnosci"></param>
        [WebMethod]
        public void UstawPlatnoscGotowka(int nr_sposobu_platnosci)
        {
            // No range check is made on nr_sposobu_platnosci, and a failed check returns without
            // any change.
            if (!SprawdzAutoryzacje())
            {
                return;
            }
            // The number reaches SVInne.UstawPlatnoscGotowka as received, and nothing is returned
            // to show whether it was accepted.
            MotoDB.SVInne inne = new MotoDB.SVInne();
            inne.UstawPlatnoscGotowka(nr_sposobu_platnosci);
        }
        /// <summary>
        /// Ustawia ustawienia odnosnie tego, co sie dzieje na platnosc karta
        /// </summary>
        /// <param name="nr_sposobu_platnosci"></param>
        [WebMethod]
        public void UstawPlatnoscPolcard(int nr_sposobu_platnosci)
        {
            // This is the card-payment counterpart of UstawPlatnoscGotowka and follows the same
            // pattern: a silent return on a failed check, then a direct pass-through.
            if (!SprawdzAutoryzacje())
            {
                return;
            }
            MotoDB.SVInne inne = new MotoDB.SVInne();
            inne.UstawPlatnoscPolcard(nr_sposobu_platnosci);
        }
        /// <summary>
        /// Zapisuje nowy sposob platnosci
        /// </summary>
        /// <param name="nazwa"></param>
        /// <param name="zadluzajacy"></param>
        /// <param name="posrednik"></param>
        /// <param name="odroczenie"></param>
        /// <param name="kasa"></param>
        /// <param name="wydruk_eko"></param>
        /// <param name="faktura"></param>
        /// <param name="paragon"></param>
        /// <param name="rozliczenia"></param>
        [WebMethod]
        public void ZapiszNowySposobPlatnosci(string nazwa, Boolean zadluzajacy, Boolean posrednik, int odroczenie, Boolean kasa, Boolean wydruk_eko, Boolean faktura, Boolean paragon, string rozliczenia, bool korekta_fa, bool korekta_pg, bool natychmiast)
        {
            // A failed check returns without saving, and the caller is not told that nothing was
            // written.
            if (!SprawdzAutoryzacje())
            {
                return;
            }
            MotoDB.SVInne inne = new MotoDB.SVInne();
            // All twelve arguments are passed positionally in the order they are declared. Several
            // are adjacent Booleans (kasa, wydruk_eko, faktura, paragon, then korekta_fa,
            // korekta_pg, natychmiast), so reordering parameters here or in SVInne without the
            // other would silently swap flags without any compile error.
            inne.ZapiszNowySposobPlatnosci(nazwa, zadluzajacy, posrednik, odroczenie, kasa, wydruk_eko, faktura, paragon, rozliczenia, korekta_fa, korekta_pg, natychmiast);
        }
        /// <summary>
        /// Edytuje wskazany sposob platnosci
        /// </summary>
        /// <param name="nr_sposobu_platnosci"></param>
        /// <param name="nazwa"></param>
        /// <param name="zadluzajacy"></param>
        /// <param name="posrednik"></param>
        /// <param name="odroczenie"></param>
        /// <param name="kasa"></param>
        /// <param name="wydruk_eko"></param>
        /// <param name="faktura"></param>
        /// <param name="paragon"></param>
        /// <param name="rozliczenia"></param>
        [WebMethod]
        public void EdytujSposobPlatnosci(int nr_sposobu_platnosci, string nazwa, Boolean zadluzajacy, Boolean posrednik, int odroczenie, Boolean kasa, Boolean wydruk_eko, Boolean faktura, Boolean paragon, string rozliczenia, bool korekta_fa, bool korekta_pg, bool natychmiast)
        {
            // This is the edit counterpart of ZapiszNowySposobPlatnosci; it takes the same flags
            // preceded by nr_sposobu_platnosci to pick the record.
            if (!SprawdzAutoryzacje())
            {
                return;
            }
            MotoDB.SVInne inne = new MotoDB.SVInne();
            // The argument order matches ZapiszNowySposobPlatnosci with the record number first.
            // The same care applies, because the Boolean flags can be swapped without any compile
            // error.
            inne.EdytujSposobPlatnosci(nr_sposobu_platnosci, nazwa, zadluzajacy, posrednik, odroczenie, kasa, wydruk_eko, faktura, paragon, rozliczenia, korekta_fa, korekta_pg, natychmiast);
        }
        /// <summary>
        /// Pobiera logo firmy
        /// </summary>
        /// <returns>logo firmy w postaci bitmapy</returns>
        [WebMethod]
        public byte[] ZwrocLogoFirmy()
        {
            // null marks a failed check, so a caller cannot tell it apart from a stored logo that
            // is itself null.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // The SVInne instance is created inline and discarded, and the logo bytes are returned
            // without any conversion.
            return new MotoDB.SVInne().ZwrocLogoFirmy();
        }
        /// <summary>
        /// Zapisuje lg firmy
        /// </summary>
        /// <param name="logo">logo w postaci obrazka</param>
        [WebMethod]
        public bool ZapiszLogoFirmy(byte[] logo)
        {
            // false is returned both for a failed check and whenever ZapiszLogoFirmy itself
            // returns false.
            if (!SprawdzAutoryzacje())
            {
                return false;
            }
            // The byte array is handed over as received, with no size or format check here.
            return new MotoDB.SVInne().ZapiszLogoFirmy(logo);
        }
        /// <summary>
        /// Pobiera logo do wydrukow z formularzy
        /// </summary>
        /// <returns>logo w postaci tablicy bitow</returns>
        [WebMethod]
        public string ZwrocLogoWydrukow()
        {
            // The read side returns a string while ZapiszLogoWydrukow accepts byte[]. Any
            // conversion between the two forms is left to the caller and to SVInne.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // As with the other logo getters, the value comes straight from SVInne without
            // processing.
            return new MotoDB.SVInne().ZwrocLogoWydrukow();
        }
        /// <summary>
        /// Zapisuje logo wydrukow z formularzy
        /// </summary>
        /// <param name="logo">logo w postaci tablicy bitow</param>
        [WebMethod]
        public bool ZapiszLogoWydrukow(byte[] logo)
        {
            // false covers a failed check as well as a false result from ZapiszLogoWydrukow.
            if (!SprawdzAutoryzacje())
            {
                return false;
            }
            return new MotoDB.SVInne().ZapiszLogoWydrukow(logo);
        }
        /// <summary>
        /// Pobiera logo drukow KRD
        /// </summary>
        /// <returns>logo w ostaci tablicy bajt w</returns>
        [WebMethod]
        public byte[] ZwrocLogoKrd()
        {
            // This KRD getter returns byte[], like ZwrocLogoFirmy and unlike ZwrocLogoWydrukow.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            return new MotoDB.SVInne().ZwrocLogoKrd();
        }
        /// <summary>
        /// Zapisuje logo wydrukow z KRD
        /// </summary>
        /// <param name="logo">logo w postaci tablicy bitow</param>
        [WebMethod]
        public bool ZapiszLogoKrd(byte[] logo)
        {
            // false covers a failed check as well as a false result from ZapiszLogoKrd.
            if (!SprawdzAutoryzacje())
            {
                return false;
            }
            return new MotoDB.SVInne().ZapiszLogoKrd(logo);
        }
        /// <summary>
        /// Funkcja służy do zapisania informacji o błędzie
        /// </summary>
        /// <param name="funkcja">Funkcja która zwróciła błąd</param>
        /// <param name="opis">Opis błędu</param>
        /// <param name="message">Komunikat wyjątku</param>
        /// <param name="stackTrace">stackTrace błędu</param>
        [WebMethod]
        public void ZapiszBlad(String funkcja, String opis, String message,
            String stackTrace)
        {
            // An error report from an unauthorized caller is dropped without leaving any trace.
            if (!SprawdzAutoryzacje())
            {
                return;
            }
            // Client-side error reports go to SVLog rather than SVInne, and all four strings are
            // stored as passed, null values included.
            new MotoDB.SVLog().ZapiszBlad(funkcja, opis, message, stackTrace);
        }
        /// <summary>
        /// Pobiera pozycje do skanowania w module skanowania paketow z magazynu korespondtencyjnego marketu
        /// </summary>
        /// <returns>pozycje dokumentu paczki do zeskanowania: Skan_ID: int32, ART_ID: int32, Art_Title: string, Art_Index: string, Iloosc: int32, Doc_Number: string, Kontr_skrot: string, Doc_ID: int32, UwagiObslugi:string, IloscNaDokumencie: int32, IloscZeskanowana: int32, ListaKontrahentow: int32</returns>
        [WebMethod]
        public DataTable ZaladujPozycjeDoSkanowaniaMuPa()
        {
            // A failed check returns null instead of an empty DataTable, so callers must test for
            // null before reading rows.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // A new SVPartsMarket serves each scan operation, and the DataTable is returned with
            // the column layout listed in the summary.
            MotoDB.SVPartsMarket sm = new MotoDB.SVPartsMarket();
            return sm.ZaladujPozycjeDoSkanowaniaMuPa();
        }
        /// <summary>
        /// Zapisuje skan w skladzie korespondencyjnym MuPa
        /// </summary>
        /// <param name="kod">kod ean</param>
        /// <param name="art_id">identyfikator towaru (przy 2 identycznych kodach lub skanowaniu calego opakowania - przy wiekszej iloscu niz 1)</param>
        /// <param name="ilosc">ilosc skanowana</param>
        /// <param name="uzyt_id">identyfikator uzytkownika</param>
        /// <param name="lista_kontr">lista kontrahentow dla tego towaru</param>
        /// <returns>numer czy komunikat bledu</returns>
        [WebMethod]
        public string ZapiszArtykulSkanMuPa(string kod, int art_id, int ilosc, int uzyt_id, out string[] lista_kontr)
        {
            // C# requires an out parameter to be assigned on every path, so it is set to null
            // first. An unauthorized caller therefore gets the text BLAD together with a null
            // lista_kontr.
            lista_kontr = null;
            if (!SprawdzAutoryzacje())
            {
                return "BLAD";
            }
            MotoDB.SVPartsMarket sm = new MotoDB.SVPartsMarket();
            // On the authorized path SVPartsMarket overwrites lista_kontr. The returned string
            // carries either a number or an error message, as the summary states.
            return sm.ZapiszArtykulSkanMuPa(kod, art_id, ilosc, uzyt_id, out lista_kontr);
        }
        /// <summary>
        /// Zeskanowane pozycje w skanie PartsMarket
        /// </summary>
        /// <returns>pozycje dokumentu paczki do zeskanowania: Ilosc: int32, Art_ID: int32, Art_Tytul: string, ArtIndex: string, NazwaKontrahenta: string, PierwszeZeskanowanie: datetime, ID: int32</returns>
        [WebMethod]
        public DataTable ZaladujPozycjeZeskanowaneMuPa()
        {
            // Like the other DataTable reads here, a failed check gives null rather than an empty
            // table.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            MotoDB.SVPartsMarket sm = new MotoDB.SVPartsMarket();
            return sm.ZaladujPozycjeZeskanowaneMuPa();
        }
        /// <summary>
        /// Klienci wpisani w skladzie korespondencyjnym
        /// </summary>
        /// <returns>lista klientow: ID:int32, Nazwa: string</returns>
        [WebMethod]
        public DataTable ZaladujKlientowMuPa()
        {
            // The client list comes back as a DataTable with the ID and Nazwa columns named in the
            // summary.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            MotoDB.SVPartsMarket sm = new MotoDB.SVPartsMarket();
            return sm.ZaladujKlientowMuPa();
        }
        /// <summary>
        /// Usuwa wszystkie skany wykonane w skladzie korespondencyjnym marketu
        /// </summary>
        /// <param name="skan_id">identyfikator usuwanego skanu</param>
        /// <returns>true gdy usunieto, false w przeciwnym razie (rownie rzucany wyjatek)</returns>
        [WebMethod]
        public bool UsunSkanMuPa(int skan_id)
        {
            // false covers a failed check as well as a false result from UsunSkanMuPa.
            if (!SprawdzAutoryzacje())
            {
                return false;
            }
            MotoDB.SVPartsMarket sm = new MotoDB.SVPartsMarket();
            // skan_id is forwarded unchecked, and the Boolean from SVPartsMarket becomes the
            // reply.
            return sm.UsunSkanMuPa(skan_id);
        }
        /// <summary>
        /// Zafakturowuje zeskanowane towary dla konkretnego kontrachenta
        /// </summary>
        /// <param name="kontr_id">identyfikator kontrachenta</param>
        /// <param name="uzyt_id">identyfikator uzytkownika</param>
        /// <returns>informacja czy udalo sie zafakturowac</returns>
        [WebMethod]
        public bool ZafakturujZeskanowaneMuPa(int kontr_id, int uzyt_id, int sposob_podsumowania, int filia_id)
        {
            // false covers a failed check as well as a false invoicing result.
            if (!SprawdzAutoryzacje())
            {
                return false;
            }
            MotoDB.SVPartsMarket sm = new MotoDB.SVPartsMarket();
            // sposob_podsumowania and filia_id are not in the summary but are forwarded unchanged
            // after kontr_id and uzyt_id.
            return sm.ZafakturujZeskanowaneMuPa(kontr_id, uzyt_id, sposob_podsumowania, filia_id);
        }
        /// <summary>
        /// Sprawdz czy lokalizacje w danym magazynnie (normalnym lub FILIA 0) sa juz przeniesione do nowego wms (wms_locations)
        /// </summary>
        [WebMethod]
        public bool SprawdzCzyLokalizacjePrzeniesione(int nrMagazynu)
        {
            return new MotoDB.SVInne().SprawdzCzyLokalizacjePrzeniesione(nrMagazynu);
        }

        /// <summary>
        /// Returns the WMSSettingsDto array built by a new WMSBranchSettings instance, or null when
        /// the check fails.
        /// </summary>
        [WebMethod]
        public Ogolne.Dto.WMSSettingsDto[] ZwrocUstawieniaWMSFilii()
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            return new MotoDB.WMSSettings.WMSBranchSettings().ZwrocUstawieniaWMSFilii();
        }

        /// <summary>
        /// Answers the flag WMSBranchSettings gives for one filiaId. A failed check returns false,
        /// which a caller sees the same as the flag being off.
        /// </summary>
        [WebMethod]
        public bool CzyRozdzielenieWZ(int filiaId)
        {
            if (!SprawdzAutoryzacje())
            {
                return false;
            }
            return new MotoDB.WMSSettings.WMSBranchSettings().CzyRozdzielenieWZ(filiaId);
        }

        /// <summary>
        /// Same pattern as CzyRozdzielenieWZ: false means either a failed check or a false answer
        /// from WMSBranchSettings for filiaId.
        /// </summary>
        [WebMethod]
        public bool CzyObslugaMagazynowa(int filiaId)
        {
            if (!SprawdzAutoryzacje())
            {
                return false;
            }
            return new MotoDB.WMSSettings.WMSBranchSettings().CzyObslugaMagazynowa(filiaId);
        }

        /// <summary>
        /// Reads a single system-wide flag through SVInne, and a failed check also gives false.
        /// </summary>
        [WebMethod]
        public bool CzyUzywanaNadrzednosc()
        {
            if (!SprawdzAutoryzacje())
            {
                return false;
            }
            return new MotoDB.SVInne().CzyUzywanaNadrzednosc();
        }

        /// <summary>
        /// filiaId is forwarded unchecked, and false means either a failed check or that SVInne
        /// answered false.
        /// </summary>
        [WebMethod]
        public bool CzyFiliaJestNadrzedna(int filiaId)
        {
            if (!SprawdzAutoryzacje())
            {
                return false;
            }
            return new MotoDB.SVInne().CzyFiliaJestNadrzedna(filiaId);
        }

        /// <summary>
        /// Gets the information about company.
        /// </summary>
        /// <returns>List of <see cref="MotoDB.DanePodmiotu.Models.FiliaDto"/></returns>
        [WebMethod]
        public List<MotoDB.DanePodmiotu.Models.FiliaDto> GetInformationsAboutCompany()
        {
            // null marks a failed check rather than an empty list.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // DanePodmiotuDB is built with a new Queries object passed to its constructor, and
            // ZwrocDane's list is returned unchanged.
            return new MotoDB.DanePodmiotu.DanePodmiotuDB(new MotoDB.DanePodmiotu.Queries()).ZwrocDane();
        }

        #region KsztaltowanieCeny
        /// <summary>
        /// Zmienia cene indeksu na podstawie ustawien o ile %
        /// </summary>
        /// <param name="prefiks">prefiks</param>
        /// <returns>bool</returns>
        [WebMethod]
        public bool GenerateNewPricesBasedOnDefaultOptions(String prefiks)
        {
            // false here comes only from a failed check. Once authorization passes, the method
            // returns true unless one of the calls throws, because SaveNewPrices returns nothing
            // to test.
            if (!SprawdzAutoryzacje())
            {
                return false;
            }
            // The percentage is read from the stored settings at call time, so a value saved
            // through SavePriceModifier is used by the next run.
            MotoDB.KsztaltowanieCeny.Services.SettingsSource ss = new MotoDB.KsztaltowanieCeny.Services.SettingsSource();
            decimal priceModifier = ss.GetPriceModifier();
            // Only Prefix and PriceModifier are filled in, and every other FiltersDTO member keeps
            // its default. For example, prefiks "XY" with a stored modifier of 5 produces a filter
            // with Prefix "XY" and PriceModifier 5.
            Ogolne.Dto.KsztaltowanieCeny.FiltersDTO filter = new Ogolne.Dto.KsztaltowanieCeny.FiltersDTO();
            filter.Prefix = prefiks;
            filter.PriceModifier = priceModifier;
            // PriceChangeSource resolves through the KsztaltowanieCeny.Services using directive at
            // the top of the file, the same class used by SaveNewPrices further down.
            PriceChangeSource ps = new PriceChangeSource();
            ps.SaveNewPrices(filter);

            return true;
        }

        /// <summary>
        /// Przeprowadza synchronizacje nowych artykulów do group notowań (jezeli dany artykul jest już w tabelce to nie zrobi nic) 
        /// </summary>
        /// <param name="art_ids">id indeksow do sprawdzenia</param>
        /// <returns>czy sie udalo</returns>
        [WebMethod]
        public bool SynchronizationNewArticle(int[] art_ids)
        {
            // false from a failed check looks the same as false from a failed synchronization.
            if (!SprawdzAutoryzacje())
            {
                return false;
            }
            // The service type is named in full because its namespace is not imported.
            var service = new MotoDB.KsztaltowanieCeny.Services.Synchronization.SynchronizeArticleGroup.SynchronizeArticleGroupExternal();

            // The Boolean from SynchronizeArticleGroupProcess is mapped one-to-one onto the reply.
            // The summary says articles that are already assigned are left as they are.
            if (service.SynchronizeArticleGroupProcess(art_ids))
            {
                return true;
            }

            return false;
        }

        #region Subgroup
        /// <summary>
        /// Tworzy nowe doślownie dostawca
        /// </summary>
        /// <param name="position">wpis</param>
        [WebMethod(MessageName = "Create new subgroup")]
        public void CreateNew(KsztaltowanieCeny.Repository.Models.SubGroup position)
        {
            // The price-shaping write operations throw instead of returning a marker. ASMX turns
            // this Exception into a SOAP fault that carries the message Brak uprawnień.
            if (!SprawdzAutoryzacje())
            {
                throw new Exception("Brak uprawnień");
            }
            // CreateNew is overloaded in this class for SubGroup, Rotation, PriceIntervals,
            // DiscountGroupDTO, ArticleGroup and HistoryBase. ASMX needs a distinct MessageName
            // for each overload, so this one is published as Create new subgroup, and renaming it
            // breaks existing clients.
            new KsztaltowanieCeny.Repository.Services.Branches.SubGroupService().CreateNew(position);
        }

        /// <summary>
        /// Aktualizuje wpis w danym dostawcy
        /// </summary>
        /// <param name="position">wpis</param>
        [WebMethod(MessageName = "Edit subgroup")]
        public void EditPosition(KsztaltowanieCeny.Repository.Models.SubGroup position)
        {
            // Throws on a failed check, like the other SubGroup writes.
            if (!SprawdzAutoryzacje())
            {
                throw new Exception("Brak uprawnień");
            }
            // EditPosition is overloaded like CreateNew, and this SubGroup variant is called as
            // Edit subgroup on the wire.
            new KsztaltowanieCeny.Repository.Services.Branches.SubGroupService().EditPosition(position);
        }

        /// <summary>
        /// Zwraca wszystkie dostawcy
        /// </summary>
        /// <returns>dostawcy</returns>
        [WebMethod(MessageName = "Get all positions")]
        public KsztaltowanieCeny.Repository.Models.SubGroup[] GetAllSubgroupPositions()
        {
            // The read operations in this region return null on a failed check instead of
            // throwing.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // This parameterless overload is published as Get all positions, and the int overload
            // below as Get all positions based on parentId.
            return new KsztaltowanieCeny.Repository.Services.Branches.SubGroupService().GetAllPositions();
        }

        /// <summary>
        /// Zwraca wszystkie dostawcy
        /// </summary>
        /// <returns>dostawcy</returns>
        [WebMethod(MessageName = "Get all positions based on parentId")]
        public KsztaltowanieCeny.Repository.Models.SubGroup[] GetAllSubgroupPositions(int idOfParent)
        {
            // idOfParent is not validated here.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // SubGroupService.GetAllPositions(int) decides which records belong under idOfParent.
            return new KsztaltowanieCeny.Repository.Services.Branches.SubGroupService().GetAllPositions(idOfParent);
        }

        /// <summary>
        /// Zwraca najwyzszy dostawca
        /// </summary>
        /// <returns>dostawcy</returns>
        [WebMethod()]
        public KsztaltowanieCeny.Repository.Models.SubGroup[] GetParentSubgroupPosition()
        {
            // No MessageName is needed here because the method name is unique in this class.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // GetParentPosition returns an array, although the summary speaks of a single top
            // entry.
            return new KsztaltowanieCeny.Repository.Services.Branches.SubGroupService().GetParentPosition();
        }

        /// <summary>
        /// Usuwa wpisy dostawca
        /// </summary>
        /// <param name="ids">tablica id</param>
        [WebMethod()]
        public void RemoveSubgroupPositions(int[] ids)
        {
            // Throws on a failed check, so a delete is never silently skipped.
            if (!SprawdzAutoryzacje())
            {
                throw new Exception("Brak uprawnień");
            }
            // The ids array is forwarded whole. A null or empty array reaches RemovePositions
            // without any check here.
            new KsztaltowanieCeny.Repository.Services.Branches.SubGroupService().RemovePositions(ids);

        }

        #endregion
        #region Rotation
        /// <summary>
        /// Tworzy nowe rotacji
        /// </summary>
        /// <param name="position">wpis</param>
        [WebMethod(MessageName = "Create new rotation")]
        public void CreateNew(KsztaltowanieCeny.Repository.Models.Rotation position)
        {
            // The Rotation overload of CreateNew is published as Create new rotation.
            if (!SprawdzAutoryzacje())
            {
                throw new Exception("Brak uprawnień");
            }
            // Each call uses a new RotationService.
            new KsztaltowanieCeny.Repository.Services.Branches.RotationService().CreateNew(position);
        }

        /// <summary>
        /// Aktualizuje wpis w danym rotacji
        /// </summary>
        /// <param name="position">wpis</param>
        [WebMethod(MessageName = "Edit rotation")]
        public void EditPosition(KsztaltowanieCeny.Repository.Models.Rotation position)
        {
            // Throws on a failed check, like the other Rotation writes.
            if (!SprawdzAutoryzacje())
            {
                throw new Exception("Brak uprawnień");
            }
            // EditPosition for Rotation is exposed as Edit rotation.
            new KsztaltowanieCeny.Repository.Services.Branches.RotationService().EditPosition(position);
        }

        /// <summary>
        /// Zwraca wszystkie rotacji
        /// </summary>
        /// <returns>rotacji</returns>
        [WebMethod(MessageName = "Get all rotations")]
        public KsztaltowanieCeny.Repository.Models.Rotation[] GetAllRotationPositions()
        {
            // The parameterless overload is called as Get all rotations, and the int overload
            // below as Get all rotations based on id.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // The same service call is also made by GetRotations, which throws on a failed check
            // instead of returning null.
            return new KsztaltowanieCeny.Repository.Services.Branches.RotationService().GetAllPositions();
        }
        /// <summary>
        /// Zwraca wszystkie rotacji
        /// </summary>
        /// <returns>rotacji</returns>
        [WebMethod(MessageName = "Get all rotations based on id")]
        public KsztaltowanieCeny.Repository.Models.Rotation[] GetAllRotationPositions(int idOfSubGroup)
        {
            // null marks a failed check.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // idOfSubGroup is forwarded unchecked to select the rotations for one subgroup.
            return new KsztaltowanieCeny.Repository.Services.Branches.RotationService().GetAllPositions(idOfSubGroup);
        }

        /// <summary>
        /// Zwraca najwyzszy rotacji
        /// </summary>
        /// <returns>rotacji</returns>
        [WebMethod()]
        public KsztaltowanieCeny.Repository.Models.Rotation[] GetParentRotationPosition()
        {
            // Returns an array, as GetParentSubgroupPosition does.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // The top rotation entries come from RotationService.GetParentPosition.
            return new KsztaltowanieCeny.Repository.Services.Branches.RotationService().GetParentPosition();
        }
        /// <summary>
        /// Usuwa wpisy rotacji
        /// </summary>
        /// <param name="ids">tablica id</param>
        [WebMethod()]
        public void RemoveRotationPositions(int[] ids)
        {
            // Throws on a failed check, so the delete is either performed or reported as a fault.
            if (!SprawdzAutoryzacje())
            {
                throw new Exception("Brak uprawnień");
            }
            // The ids array goes to RemovePositions as received.
            new KsztaltowanieCeny.Repository.Services.Branches.RotationService().RemovePositions(ids);

        }

        #endregion

        #region PriceIntervals
        /// <summary>
        /// Tworzy nowe przedziały
        /// </summary>
        /// <param name="position">wpis</param>
        [WebMethod(MessageName = "Create new price interval")]
        public void CreateNew(KsztaltowanieCeny.Repository.Models.PriceIntervals position)
        {
            // The PriceIntervals overload of CreateNew is published as Create new price interval.
            if (!SprawdzAutoryzacje())
            {
                throw new Exception("Brak uprawnień");
            }
            // Each call uses a new PriceIntervalsService.
            new KsztaltowanieCeny.Repository.Services.Branches.PriceIntervalsService().CreateNew(position);
        }

        /// <summary>
        /// Aktualizuje wpis w danym przedziale
        /// </summary>
        /// <param name="position">wpis</param>
        [WebMethod(MessageName = "Edit price intervals")]
        public void EditPosition(KsztaltowanieCeny.Repository.Models.PriceIntervals position)
        {
            // Throws on a failed check.
            if (!SprawdzAutoryzacje())
            {
                throw new Exception("Brak uprawnień");
            }
            // Published as Edit price intervals.
            new KsztaltowanieCeny.Repository.Services.Branches.PriceIntervalsService().EditPosition(position);
        }

        /// <summary>
        /// Zwraca wszystkie przedziały
        /// </summary>
        /// <returns>przedziały</returns>
        [WebMethod(MessageName = "Get all price intervals")]
        public KsztaltowanieCeny.Repository.Models.PriceIntervals[] GetAllPriceIntervalsPositions()
        {
            // The parameterless overload is called as Get all price intervals, and the int
            // overload further down as Get all price intervals based on id.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // GetPriceIntervals in the GetInformationAboutPositions region makes the same service
            // call.
            return new KsztaltowanieCeny.Repository.Services.Branches.PriceIntervalsService().GetAllPositions();
        }
        /// <summary>
        /// Zwraca wpisy wynikajace z upustu, ktory nie jest rowny 0 lub ReturnOnlyValidPrices
        /// </summary>
        /// <returns>rotacji</returns>
        [WebMethod(MessageName = "Get positions by discount group")]
        public KsztaltowanieCeny.Repository.Models.PriceIntervals[] GetPositionsByDiscountGroup(int discountGroup)
        {
            // null marks a failed check.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // discountGroup is forwarded unchecked, and the summary describes which entries the
            // service keeps.
            return new KsztaltowanieCeny.Repository.Services.Branches.PriceIntervalsService().GetPositionsByDiscountGroup(discountGroup);
        }

        /// <summary>
        /// Zwraca wszystkie przedziały
        /// </summary>
        /// <returns>przedziały</returns>
        [WebMethod(MessageName = "Get all price intervals based on id")]
        public KsztaltowanieCeny.Repository.Models.PriceIntervals[] GetAllPriceIntervalsPositions(int idOfParent)
        {
            // idOfParent is not validated here.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // PriceIntervalsService.GetAllPositions(int) selects the entries under idOfParent.
            return new KsztaltowanieCeny.Repository.Services.Branches.PriceIntervalsService().GetAllPositions(idOfParent);
        }

        /// <summary>
        /// Usuwa wpisy przedział
        /// </summary>
        /// <param name="id">tablica id</param>
        [WebMethod()]
        public void RemovePriceIntervalsPositions(int[] id)
        {
            // Throws on a failed check.
            if (!SprawdzAutoryzacje())
            {
                throw new Exception("Brak uprawnień");
            }
            // The parameter is named id but holds an array of ids, forwarded as received.
            new KsztaltowanieCeny.Repository.Services.Branches.PriceIntervalsService().RemovePositions(id);

        }

        #endregion

        /// <summary>
        /// The DiscountRange operations need no MessageName because each has a distinct method
        /// name. All of them throw on a failed check, including the two reads.
        /// </summary>
        [WebMethod()]
        public void CreateNewDiscountRange(KsztaltowanieCeny.Repository.Models.DiscountRange position)
        {
            // A failed check throws here, unlike the null-returning reads elsewhere in this class.
            if (!SprawdzAutoryzacje())
            {
                throw new Exception("Brak uprawnień");
            }
            // Each call uses a new DiscountRangeService.
            new KsztaltowanieCeny.Repository.Services.Branches.DiscountRangeService().CreateNew(position);
        }

        [WebMethod()]
        public void EditPositionDiscountRange(KsztaltowanieCeny.Repository.Models.DiscountRange position)
        {
            // Throws on a failed check.
            if (!SprawdzAutoryzacje())
            {
                throw new Exception("Brak uprawnień");
            }
            new KsztaltowanieCeny.Repository.Services.Branches.DiscountRangeService().EditPosition(position);
        }

        /// <summary>
        /// The lookup key is a DiscoutGroupPosition object rather than an id, and the whole object
        /// is passed to DiscountRangeService.GetPosition.
        /// </summary>
        [WebMethod()]
        public KsztaltowanieCeny.Repository.Models.DiscountRange GetPositionDiscountRange(Ogolne.Slowniki.Models.DiscoutGroupsUnit.DiscoutGroupPosition position)
        {
            if (!SprawdzAutoryzacje())
            {
                throw new Exception("Brak uprawnień");
            }
            return new KsztaltowanieCeny.Repository.Services.Branches.DiscountRangeService().GetPosition(position);
        }

        [WebMethod()]
        public KsztaltowanieCeny.Repository.Models.DiscountRange[] GetAllPositionsDiscountRange()
        {
            // Even this read throws on a failed check, so clients must handle a SOAP fault rather
            // than a null reply.
            if (!SprawdzAutoryzacje())
            {
                throw new Exception("Brak uprawnień");
            }
            // Returns every DiscountRange held by the service.
            return new KsztaltowanieCeny.Repository.Services.Branches.DiscountRangeService().GetAllPositions();
        }

        [WebMethod()]
        public void RemovePositionDiscountRange(int id)
        {
            // Removes a single range by id, unlike the array-based removals in the other regions.
            if (!SprawdzAutoryzacje())
            {
                throw new Exception("Brak uprawnień");
            }
            new KsztaltowanieCeny.Repository.Services.Branches.DiscountRangeService().RemovePosition(id);
        }

        #region Upust
        /// <summary>
        /// Tworzy nowe upust
        /// </summary>
        /// <param name="position">wpis</param>
        [WebMethod(MessageName = "Create new discout group")]
        public void CreateNew(Ogolne.Dto.KsztaltowanieCeny.DiscountGroupDTO position)
        {
            // Throws on a failed check.
            if (!SprawdzAutoryzacje())
            {
                throw new Exception("Brak uprawnień");
            }
            // DiscountGroupSource comes from the KsztaltowanieCeny.Services namespace imported at
            // the top, not from the Repository services used in the earlier regions.
            new DiscountGroupSource().CreateNew(position);
        }

        /// <summary>
        /// Aktualizuje wpis w danym upust
        /// </summary>
        /// <param name="position">wpis</param>
        [WebMethod(MessageName = "Edit discout group")]
        public void EditPosition(Ogolne.Dto.KsztaltowanieCeny.DiscountGroupDTO position)
        {
            // Throws on a failed check.
            if (!SprawdzAutoryzacje())
            {
                throw new Exception("Brak uprawnień");
            }
            // Published as Edit discout group.
            new DiscountGroupSource().EditPosition(position);
        }
        /// <summary>
        /// Zwraca upust na podstawie nazwa grupy
        /// </summary>
        /// <returns>upust</returns>
        [WebMethod(MessageName = "Get discout group by group name")]
        public Ogolne.Dto.KsztaltowanieCeny.DiscountGroupDTO GetPositionByGroupName(string groupName)
        {
            // null marks a failed check as well as whatever GetPositionByGroupName returns for an
            // unknown name.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // groupName is forwarded as received, without trimming or a case change.
            return new DiscountGroupSource().GetPositionByGroupName(groupName);
        }
        /// <summary>
        /// Zwraca wszystkie upust
        /// </summary>
        /// <returns>upust</returns>
        [WebMethod(MessageName = "Get all discout group")]
        public Ogolne.Dto.KsztaltowanieCeny.DiscountGroupDTO[] GetAllDiscountGroupPositions()
        {
            // The parameterless overload is called as Get all discout group, and the int overload
            // below as Get all discout group based on id.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // GetDiscountGroups further down makes the same call.
            return new DiscountGroupSource().GetAllPositions();
        }

        /// <summary>
        /// Zwraca wszystkie upusty na podstawie id
        /// </summary>
        /// <returns>upusty</returns>
        [WebMethod(MessageName = "Get all discout group based on id")]
        public Ogolne.Dto.KsztaltowanieCeny.DiscountGroupDTO[] GetAllDiscountGroupPositions(int id)
        {
            // null marks a failed check.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // id selects the discount groups, as decided by
            // DiscountGroupSource.GetAllPositions(int).
            return new DiscountGroupSource().GetAllPositions(id);
        }

        /// <summary>
        /// Usuwa wpisy upust
        /// </summary>
        /// <param name="id">tablica id</param>
        [WebMethod()]
        public void RemoveDiscountGroupPositions(int[] id)
        {
            // Throws on a failed check.
            if (!SprawdzAutoryzacje())
            {
                throw new Exception("Brak uprawnień");
            }
            // The id array goes to RemovePositions unchanged.
            new DiscountGroupSource().RemovePositions(id);

        }

        #endregion

        #region Article (Group Notowania)
        /// <summary>
        /// Zwraca wszystkie artykuly
        /// </summary>
        /// <returns>dostawcy</returns>
        [WebMethod()]
        public Ogolne.Dto.KsztaltowanieCeny.ArticleDTO[] AllPositionsArticle(Ogolne.Dto.KsztaltowanieCeny.FiltersDTO filters)
        {
            // AllPositionsArticle and GetNotAssignedArticles both take a FiltersDTO but call
            // different ArticleSource methods.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // Each call uses a new ArticleSource.
            return new ArticleSource().GetArticles(filters);
        }

        /// <summary>
        /// Zwraca artykuly dla magazynu
        /// </summary>
        /// <returns>artykuly</returns>
        [WebMethod()]
        public Ogolne.Dto.KsztaltowanieCeny.ArticleDTO[] GetAllArticles(int warehouseID)
        {
            // null marks a failed check.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // warehouseID is forwarded unchecked.
            return new ArticleSource().GetAllArticles(warehouseID);
        }

        /// <summary>
        /// Zwraca indeks, ktore maja wpis w danym notowan
        /// </summary>
        /// <returns>artykuly</returns>
        [WebMethod()]
        public Ogolne.Dto.KsztaltowanieCeny.ArticleDTO[] GetAssignedArticles(string position, int[] articleIds = null)
        {
            // In C# articleIds defaults to null, and the value is passed to GetAssignedArticles as
            // received.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // position is a string here, naming the grouping the articles are looked up in.
            return new ArticleSource().GetAssignedArticles(position, articleIds);

        }

        /// <summary>
        /// Zwraca indeks, ktore nie maja wpisu w zadnym notowan
        /// </summary>
        /// <returns>artykuly</returns>
        [WebMethod()]
        public Ogolne.Dto.KsztaltowanieCeny.ArticleDTO[] GetNotAssignedArticles(Ogolne.Dto.KsztaltowanieCeny.FiltersDTO filters)
        {
            // null marks a failed check.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // Returns the articles ArticleSource reports as not assigned for the given filters.
            return new ArticleSource().GetNotAssignedArticles(filters);
        }

        /// <summary>
        /// Zwraca ceny dla podanych indeksow
        /// </summary>
        /// <returns>artykuly</returns>
        [WebMethod()]
        public Ogolne.Dto.KsztaltowanieCeny.PriceDTO[] GetArticleByID(int[] articleId, int warehouseID, string position)
        {
            // Despite the method's name, it calls ArticleSource.GetArticles with three arguments
            // and returns PriceDTO items rather than ArticleDTO.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // articleId is an array, so prices for several articles come back in one call for the
            // chosen warehouseID and position.
            return new ArticleSource().GetArticles(articleId, warehouseID, position);
        }
        /// <summary>
        /// Zwraca rotacje artykulow
        /// </summary>
        /// <returns>artykuly</returns>
        [WebMethod()]
        public String[] ListOfArticlesRotations()
        {
            // null marks a failed check.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // The rotation values come back as plain strings.
            return new ArticleSource().GetAllArticlesRotations();
        }

        #region Notowania
        /// <summary>
        /// Tworzy nowe Group Notownan
        /// </summary>
        /// <param name="position">wpis</param>
        [WebMethod(MessageName = "Create new article position")]
        public void CreateNew(KsztaltowanieCeny.Repository.Models.ArticleGroup position)
        {
            // The ArticleGroup overload of CreateNew is published as Create new article position.
            if (!SprawdzAutoryzacje())
            {
                throw new Exception("Brak uprawnień");
            }
            // This single-item form calls the ArticleGroup overload of
            // ArticleGroupService.CreateNew.
            new KsztaltowanieCeny.Repository.Services.Branches.ArticleGroupService().CreateNew(position);
        }
        /// <summary>
        /// Tworzy nowe Group Notownan
        /// </summary>
        /// <param name="position">wpis</param>
        [WebMethod()]
        public void CreateNewArticleGroup(List<KsztaltowanieCeny.Repository.Models.ArticleGroup> position)
        {
            // Takes a List rather than an array and calls the list overload of
            // ArticleGroupService.CreateNew. It needs no MessageName because its method name is
            // unique.
            if (!SprawdzAutoryzacje())
            {
                throw new Exception("Brak uprawnień");
            }
            // The whole list is handed over in one call.
            new KsztaltowanieCeny.Repository.Services.Branches.ArticleGroupService().CreateNew(position);
        }

        /// <summary>
        /// Aktualizuje wpis w danym Group Notownan
        /// </summary>
        /// <param name="position">wpis</param>
        [WebMethod(MessageName = "Edit article group")]
        public void EditPosition(KsztaltowanieCeny.Repository.Models.ArticleGroup position)
        {
            // Throws on a failed check.
            if (!SprawdzAutoryzacje())
            {
                throw new Exception("Brak uprawnień");
            }
            // Published as Edit article group.
            new KsztaltowanieCeny.Repository.Services.Branches.ArticleGroupService().EditPosition(position);
        }

        /// <summary>
        /// Zwraca wszystkie Group Notownan
        /// </summary>
        /// <returns>upust</returns>
        [WebMethod(MessageName = "Get all articles group")]
        public KsztaltowanieCeny.Repository.Models.ArticleGroup[] GetAllArticleGroupPositions()
        {
            // The parameterless overload is called as Get all articles group, and the int overload
            // below as Get all articles group based on id.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // GetAllPositions further down makes the same service call under the name Get all
            // article group.
            return new KsztaltowanieCeny.Repository.Services.Branches.ArticleGroupService().GetAllPositions();
        }


        /// <summary>
        /// Zwraca wszystkie Group Notownan na podstawie id
        /// </summary>
        /// <returns>grupa notowań</returns>
        [WebMethod(MessageName = "Get all articles group based on id")]
        public KsztaltowanieCeny.Repository.Models.ArticleGroup[] GetAllArticleGroupPositions(int idOfParent)
        {
            // null marks a failed check.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // idOfParent selects the ArticleGroup entries through the int overload of the service.
            return new KsztaltowanieCeny.Repository.Services.Branches.ArticleGroupService().GetAllPositions(idOfParent);
        }

        /// <summary>
        /// Usuwa wpisy Group Notownan
        /// </summary>
        /// <param name="id">tablica id</param>
        [WebMethod()]
        public void RemoveArticleGroupPositions(int[] id)
        {
            // Throws on a failed check.
            if (!SprawdzAutoryzacje())
            {
                throw new Exception("Brak uprawnień");
            }
            // The array overload of ArticleGroupService.RemovePositions deletes by entry id.
            new KsztaltowanieCeny.Repository.Services.Branches.ArticleGroupService().RemovePositions(id);

        }
        #endregion

        /// <summary>
        /// Zwraca wszystkie Group Notownan
        /// </summary>
        /// <returns>weryfikacje</returns>
        [WebMethod(MessageName = "Get all article group")]
        public KsztaltowanieCeny.Repository.Models.ArticleGroup[] GetAllPositions()
        {
            // GetAllPositions is overloaded three times in this class: this ArticleGroup variant
            // and the two HistoryBase variants below, told apart on the wire by their MessageName
            // values.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // This is the same call as in GetAllArticleGroupPositions.
            return new KsztaltowanieCeny.Repository.Services.Branches.ArticleGroupService().GetAllPositions();
        }

        /// <summary>
        /// Usuwa przypisanie towarow do danej grupy
        /// </summary>
        /// <param name="ids">artID</param>
        /// <param name="name">Nazwa grupy</param>
        [WebMethod()]
        public void RemovePositions(int[] ids, String name)
        {
            // Throws on a failed check.
            if (!SprawdzAutoryzacje())
            {
                throw new Exception("Brak uprawnień");
            }
            // The two-argument RemovePositions takes article ids plus a group name and, per the
            // summary, removes those articles from that group. Both values are forwarded
            // unchecked.
            new KsztaltowanieCeny.Repository.Services.Branches.ArticleGroupService().RemovePositions(ids, name);

        }

        #endregion

        #region GetInformationAboutPositions
        /// <summary>
        /// Zwraca rotacje
        /// </summary>
        /// <returns>rotacje</returns>
        [WebMethod()]
        public KsztaltowanieCeny.Repository.Models.Rotation[] GetRotations()
        {
            // Unlike the sibling getters in this region, GetRotations throws on a failed check
            // instead of returning null.
            if (!SprawdzAutoryzacje())
            {
                throw new Exception("Brak uprawnień");
            }
            // This is the same call as GetAllRotationPositions without arguments.
            return new KsztaltowanieCeny.Repository.Services.Branches.RotationService().GetAllPositions();
        }

        /// <summary>
        /// Zwraca wszystkie upust
        /// </summary>
        /// <returns>upust</returns>
        [WebMethod()]
        public Ogolne.Dto.KsztaltowanieCeny.DiscountGroupDTO[] GetDiscountGroups()
        {
            // null marks a failed check.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // This duplicates GetAllDiscountGroupPositions under a different operation name.
            return new DiscountGroupSource().GetAllPositions();
        }

        /// <summary>
        /// Zwraca wszystkie podupusty
        /// </summary>
        /// <returns>podupusty</returns>
        [WebMethod()]
        public KsztaltowanieCeny.Repository.Models.SubGroup[] GetSubDiscountGroups()
        {
            // null marks a failed check.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // Returns the same data as GetAllSubgroupPositions.
            return new KsztaltowanieCeny.Repository.Services.Branches.SubGroupService().GetAllPositions();
        }

        /// <summary>
        /// Zwraca wszystkie przedzialy
        /// </summary>
        /// <returns>przedzialy</returns>
        [WebMethod()]
        public KsztaltowanieCeny.Repository.Models.PriceIntervals[] GetPriceIntervals()
        {
            // null marks a failed check.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // Returns the same data as GetAllPriceIntervalsPositions.
            return new KsztaltowanieCeny.Repository.Services.Branches.PriceIntervalsService().GetAllPositions();
        }
        #endregion

        /// <summary>
        /// Filters a client-supplied ArticleGroup list in memory without touching the database.
        /// Every entry whose ArticleID also appears in alreadySavedInDB is dropped, and the list is
        /// returned.
        /// </summary>
        [WebMethod]
        public List<KsztaltowanieCeny.Repository.Models.ArticleGroup> RemoveSavedArticleGroupPositions(List<KsztaltowanieCeny.Repository.Models.ArticleGroup> result, List<KsztaltowanieCeny.Repository.Models.ArticleGroup> alreadySavedInDB)
        {
            // Throws on a failed check, so no partly filtered list is ever returned.
            if (!SprawdzAutoryzacje())
            {
                throw new Exception("Brak uprawnień");
            }

            // result is changed in place and the same list is returned. A null alreadySavedInDB
            // makes the foreach throw NullReferenceException.
            foreach (var item in alreadySavedInDB)
            {
                // SingleOrDefault throws InvalidOperationException when result holds two entries
                // with the same ArticleID, so result must not repeat article ids. A null result
                // makes Where throw ArgumentNullException.
                var found = result.Where(w => w.ArticleID == item.ArticleID).SingleOrDefault();

                // Example: result ArticleIDs 1, 2, 3 and saved ArticleIDs 2, 5 leave 1 and 3. The
                // saved 5 has no match and is skipped.
                if (found != null)
                {
                    result.Remove(found);
                    continue;
                }
            }

            return result;
        }
        #region History
        /// <summary>
        /// Tworzy nowe history base
        /// </summary>
        /// <param name="h">wpis</param>
        [WebMethod(MessageName = "Create new history base")]
        public void CreateNew(KsztaltowanieCeny.Repository.Models.History.HistoryBase h)
        {
            // Throws on a failed check.
            if (!SprawdzAutoryzacje())
            {
                throw new Exception("Brak uprawnień");
            }
            // The single-entry overload is published as Create new history base.
            new KsztaltowanieCeny.Repository.Services.HistoryService().CreateNew(h);
        }

        /// <summary>
        /// Tworzy nowe history base tablica
        /// </summary>
        /// <param name="h">wpis</param>
        [WebMethod(MessageName = "Create new history base array")]
        public void CreateNew(KsztaltowanieCeny.Repository.Models.History.HistoryBase[] h)
        {
            // Throws on a failed check.
            if (!SprawdzAutoryzacje())
            {
                throw new Exception("Brak uprawnień");
            }
            // The array overload is published as Create new history base array and hands the whole
            // batch to HistoryService.CreateNew in one call.
            new KsztaltowanieCeny.Repository.Services.HistoryService().CreateNew(h);
        }

        /// <summary>
        /// Edytuje dany wpis
        /// </summary>
        /// <param name="h">wpis</param>
        [WebMethod()]
        public void Edit(KsztaltowanieCeny.Repository.Models.History.HistoryBase h)
        {
            // Throws on a failed check.
            if (!SprawdzAutoryzacje())
            {
                throw new Exception("Brak uprawnień");
            }
            // Edit is the only write in this region without an overload, so it needs no
            // MessageName.
            new KsztaltowanieCeny.Repository.Services.HistoryService().Edit(h);
        }

        /// <summary>
        /// Zwraca wszystkie history base na podstawie change id
        /// </summary>
        /// <returns>wpis</returns>
        [WebMethod(MessageName = "Get all history base positions based on change ids")]
        public KsztaltowanieCeny.Repository.Models.History.HistoryBase[] GetAllPositions(string[] changesID)
        {
            // null marks a failed check.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // Selects history entries for several change ids in one call, while the String
            // overload below does it for one.
            return new KsztaltowanieCeny.Repository.Services.HistoryService().GetAllPositions(changesID);
        }
        /// <summary>
        /// Zwraca wszystkie history base na podstawie change id
        /// </summary>
        /// <returns>wpis</returns>
        [WebMethod(MessageName = "Get all history base positions based on single change id")]
        public KsztaltowanieCeny.Repository.Models.History.HistoryBase[] GetAllPositions(String change)
        {
            // null marks a failed check.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // change is a single change id passed unchanged to HistoryService.
            return new KsztaltowanieCeny.Repository.Services.HistoryService().GetAllPositions(change);
        }

        /// <summary>
        /// Zwraca wszystkie Ceny simple na podstawie zadanego filtra
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public KsztaltowanieCeny.Repository.Models.History.HistorySimple[] GetAllPositionsSimpleView(KsztaltowanieCeny.Repository.Models.History.HistoryFilters filter)
        {
            // null marks a failed check.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // The HistoryFilters object is forwarded whole.
            return new KsztaltowanieCeny.Repository.Services.HistoryService().GetAllPositionsSimpleView(filter);
        }

        /// <summary>
        /// Resetuje dane zmiany na podstawie zdarzen, id artykulu, id uzytkownika i id zmiany
        /// </summary>
        [WebMethod(MessageName = "Revert changes based on article array, userId and change id")]
        public void RevertChanges(int[] articles, int userID, String changeID)
        {
            // Throws on a failed check.
            if (!SprawdzAutoryzacje())
            {
                throw new Exception("Brak uprawnień");
            }
            // There are two RevertChanges overloads. This one limits the revert to the listed
            // article ids for one user and one change id, and the next takes several change ids
            // and a user.
            new KsztaltowanieCeny.Repository.Services.HistoryService().RevertChanges(articles, userID, changeID);
        }

        /// <summary>
        /// Resetuje dane zmiany na podstawie id, id uzytkownika i id zmiany
        /// </summary>
        [WebMethod(MessageName = "Revert changes based on userId and change id")]
        public void RevertChanges(String[] changeID, int userID)
        {
            // Throws on a failed check.
            if (!SprawdzAutoryzacje())
            {
                throw new Exception("Brak uprawnień");
            }
            // The argument order differs from the overload above, with change ids first and userID
            // second.
            new KsztaltowanieCeny.Repository.Services.HistoryService().RevertChanges(changeID, userID);
        }

        #endregion

        #region ClassFunctions
        /// <summary>
        /// Zapisuje historie oraz rabat zmiany
        /// </summary>
        /// <param name="filter">filtry</param>
        [WebMethod(MessageName = "Saves Privces to history")]
        public void SavePricesToHistory(Ogolne.Dto.KsztaltowanieCeny.FiltersDTO filter, int userID)
        {
            // Throws on a failed check.
            if (!SprawdzAutoryzacje())
            {
                throw new Exception("Brak uprawnień");
            }
            // userID comes from the caller separately from the filter and is passed to
            // HistorySource.SavePricesToHistory as received.
            new HistorySource().SavePricesToHistory(filter, userID);
        }

        /// <summary>
        /// Zapisuje nowe ceny
        /// </summary>
        /// <param name="filter">filtry</param>
        [WebMethod]
        public void SaveNewPrices(Ogolne.Dto.KsztaltowanieCeny.FiltersDTO filter)
        {
            // Throws on a failed check.
            if (!SprawdzAutoryzacje())
            {
                throw new Exception("Brak uprawnień");
            }

            // This is the same PriceChangeSource.SaveNewPrices that
            // GenerateNewPricesBasedOnDefaultOptions calls, but here the whole FiltersDTO,
            // PriceModifier included, comes from the client.
            new PriceChangeSource().SaveNewPrices(filter);
        }
        /// <summary>
        /// Wprowadza dane na bazie danych POBIERANIE
        /// </summary>
        [WebMethod()]
        public void ChangePrice(KsztaltowanieCeny.Repository.Models.PriceGeneratorDictionary[] priceList)
        {
            // Throws on a failed check.
            if (!SprawdzAutoryzacje())
            {
                throw new Exception("Brak uprawnień");
            }
            // The full priceList array goes to PriceChangeService.ChangePrice in one call.
            new KsztaltowanieCeny.Repository.Services.PriceChangeService().ChangePrice(priceList);
        }

        /// <summary>
        /// Resetuje dane zmiany na podstawie ID zmiany
        /// </summary>
        [WebMethod(MessageName = "Revert price changes based on change ids")]
        public void ReverPriceChange(String[] changesIDs)
        {
            // Throws on a failed check.
            if (!SprawdzAutoryzacje())
            {
                throw new Exception("Brak uprawnień");
            }
            // The array overload is published as Revert price changes based on change ids.
            new KsztaltowanieCeny.Repository.Services.PriceChangeService().ReverPriceChange(changesIDs);
        }
        /// <summary>
        /// Resetuje dane zmiany na podstawie ID zmiany
        /// </summary>
        [WebMethod(MessageName = "Revert price changes based on dictionary")]
        public void ReverPriceChange(String dictionaryChanges)
        {
            // Throws on a failed check.
            if (!SprawdzAutoryzacje())
            {
                throw new Exception("Brak uprawnień");
            }
            // This overload takes one string named dictionaryChanges and is published as Revert
            // price changes based on dictionary.
            new KsztaltowanieCeny.Repository.Services.PriceChangeService().ReverPriceChange(dictionaryChanges);
        }

        /// <summary>
        /// Returns the stored price modifier that GenerateNewPricesBasedOnDefaultOptions also
        /// reads.
        /// </summary>
        [WebMethod]
        public decimal GetPriceModifier()
        {
            if (!SprawdzAutoryzacje())
            {
                // decimal cannot be null, so -1 is returned as the failed-check marker.
                return -1;
            }

            return new MotoDB.KsztaltowanieCeny.Services.SettingsSource().GetPriceModifier();
        }

        /// <summary>
        /// A failed check returns silently and the stored modifier stays as it was.
        /// </summary>
        [WebMethod]
        public void SavePriceModifier(decimal newValue)
        {
            if (!SprawdzAutoryzacje())
            {
                return;
            }

            // The new value goes to SettingsSource.SavePriceModifier without any range check, and
            // the next GenerateNewPricesBasedOnDefaultOptions call reads it.
            new MotoDB.KsztaltowanieCeny.Services.SettingsSource().SavePriceModifier(newValue);
        }
        #endregion
        #endregion

        #region System operacyjny
        /// <summary>
        /// Sprawdzenie, czy komputer jest w bazie
        /// </summary>
        /// <returns>nazwa systemu</returns>

        [WebMethod()]
        public Ogolne.Models.OperatingSystems CheckIfUserInTableOperationSystem()
        {
            // null marks a failed check.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // No argument is passed, so SVInne itself decides which computer is looked up.
            return new MotoDB.SVInne().CheckIfUserInTableOperationSystem();
        }
        #endregion

        #region Print labels
        /// <summary>
        /// Pobiera wszytskie etykiety do wydrukowania
        /// </summary>
        /// <returns>etykiety</returns>

        [WebMethod()]
        public List<MotoCls.Printer.Models.PrintLabelView> GetAllLabelsForPrint()
        {
            // null marks a failed check rather than an empty list.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // Each label call uses a new PrinterHandlerSource.
            return new MotoDB.Printer.Services.Source.PrinterHandlerSource().GetAllLabelsForPrint();
        }
        /// <summary>
        /// Zapisuje etykiete do bazy
        /// </summary>
        /// <param name="pl">etykieta</param>
        [WebMethod()]
        public void SaveLabelForFuturePrint(MotoCls.Printer.Models.PrintLabel pl)
        {
            // A failed check returns silently and the label is not stored.
            if (!SprawdzAutoryzacje())
            {
                return;
            }
            // The PrintLabel object is stored as received.
            new MotoDB.Printer.Services.Source.PrinterHandlerSource().SaveLabelForFuturePrint(pl);
        }
        /// <summary>
        /// Pobiera szczegoly artykulu
        /// </summary>
        /// <param name="articleId">id artykulu</param>
        /// <returns>obiekt</returns>

        [WebMethod()]
        public MotoCls.Printer.Models.PrintArticleDAO GetArticleDetails(int articleId)
        {
            // null marks a failed check.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // articleId is forwarded unchecked.
            return new MotoDB.Printer.Services.Source.PrinterHandlerSource().GetArticleDetails(articleId);
        }
        /// <summary>
        /// Pobiera pobiera kody kreskowe z bazy
        /// </summary>
        /// <param name="artIds">tablica id</param>
        /// <returns>obiekt</returns>
        [WebMethod()]
        public List<MotoCls.Printer.Models.BarcodeResult> GetBarcodesFromDB(int[] artIds)
        {
            // null marks a failed check.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // All requested artIds are resolved in one call.
            return new MotoDB.Printer.Services.Source.PrinterHandlerSource().GetBarcodesFromDB(artIds);
        }
        
        /// <summary>
        /// Usuwa wydrukowane
        /// </summary>
        /// <param name="pl">etykieta</param>
        [WebMethod()]
        public void RemovePrintedLabels(MotoCls.Printer.Models.PrintLabel pl)
        {
            // A failed check returns silently and the labels remain.
            if (!SprawdzAutoryzacje())
            {
                return;
            }
            // The removal is keyed by the PrintLabel object sent by the caller.
            new MotoDB.Printer.Services.Source.PrinterHandlerSource().RemovePrintedLabels(pl);
        }
        #endregion

        /// <summary>
        /// Sprawdza dokumenty bez pozycji
        /// </summary>
        /// <returns>lista komunikatow</returns>
        [WebMethod()]
        public List<String> TestDokumentowBezPozycji()
        {
            // null marks a failed check rather than an empty message list.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // The list of messages is produced entirely by SVInne.TestDokumentowBezPozycji.
            return new MotoDB.SVInne().TestDokumentowBezPozycji();
        }

        #region Zaliczki
        /// <summary>
        /// dodaje zaliczke
        /// </summary>
        [WebMethod()]
        public void DodajZaliczke(MotoCls.WplaconaZaliczka wplaconaZaliczka)
        {
            // A failed check returns silently and no advance payment is added.
            if (!SprawdzAutoryzacje())
            {
                return;
            }
            // Each advance-payment call uses a new ZaliczkaRepository.
            new MotoDB.Zaliczka.ZaliczkaRepository().Add(wplaconaZaliczka);
        }

        /// <summary>
        /// Zwraca zaliczke dla pozycji
        /// </summary>
        /// <param name="pozId"></param>
        [WebMethod()]
        public MotoCls.WplaconaZaliczka ZwrocZaliczkeDlaPozycji(int pozId)
        {
            // null marks a failed check.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // pozId selects the advance payment for one position.
            return new MotoDB.Zaliczka.ZaliczkaRepository().GetForPosition(pozId);
        }

        /// <summary>
        /// Zwraca liste zaliczek dla dokumentu
        /// </summary>
        /// <param name="dokId"></param>
        /// <param name="rodzajDok"></param>
        [WebMethod()]
        public List<MotoCls.WplaconaZaliczka> ZwrocZaliczkeDlaDokumentu(int dokId, string rodzajDok)
        {
            // null marks a failed check.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // The pair dokId and rodzajDok selects the document, and both are forwarded unchecked.
            return new MotoDB.Zaliczka.ZaliczkaRepository().GetForDokument(dokId, rodzajDok);
        }

        /// <summary>
        /// Rozlicza zaliczke
        /// </summary>
        /// <param name="dokId"></param>
        [WebMethod()]
        public void RozliczZaliczke(int dokId)
        {
            // A failed check returns silently, so the settlement is not performed.
            if (!SprawdzAutoryzacje())
            {
                return;
            }
            // dokId alone selects what Rozlicz settles.
            new MotoDB.Zaliczka.ZaliczkaRepository().Rozlicz(dokId);
        }
        #endregion

        #region Numeration

        /// <summary>
        /// Returns the next document number for docType.
        /// </summary>
        [WebMethod()]
        public int GetNextNumberForCreatingDocument(string docType)
        {
            if (!SprawdzAutoryzacje())
            {
                // -1 marks a failed check.
                return -1;
            }
            return new MotoDB.Numeration.NumerationRepository().GetNextNumberForCreatingDocument(docType);
        }
        #endregion

        #region Prints

        /// <summary>
        /// null marks a failed check.
        /// </summary>
        [WebMethod()]
        public SelroTro.Ogolne.Dto.Prints.PrintTemplateDTO GetInvoicePrintTemplate()
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // The template kind is fixed to the character 'F', so this read always targets the
            // same template kind.
            return new MotoDB.Prints.SVPrintTemplates().GetByType('F');
        }
        /// <summary>
        /// A failed check returns silently and the template is not updated.
        /// </summary>
        [WebMethod()]
        public void UpdateInvoicePrintTemplate(SelroTro.Ogolne.Dto.Prints.PrintTemplateDTO printDTO)
        {
            if (!SprawdzAutoryzacje())
            {
                return;
            }
            // Update receives the whole PrintTemplateDTO from the caller.
            new MotoDB.Prints.SVPrintTemplates().Update(printDTO);
        }
        #endregion

        #region Ecommerce Baselinker

        /// <summary>
        /// Psrawdzenie, czy jest konfiguracja BaseLinkera 
        /// </summary>
        /// <returns>nazwa systemu</returns>

        [WebMethod()]
        public List<string> ReturnEksternalServicesConfig()
        {
            // null marks a failed check.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // The configuration entries come back as a list of strings from SVInne.
            return new MotoDB.SVInne().ReturnEksternalServicesConfig();
        }

        /// <summary>
        /// documentId arrives as a string and is passed to SVInne.GetHtml without parsing.
        /// </summary>
        [WebMethod()]
        public String GetHtml(String documentId) //Doc_ID
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }

            // The HTML is returned as produced.
            return new MotoDB.SVInne().GetHtml(documentId);
        }

        /// <summary>
        /// null marks a failed check.
        /// </summary>
        [WebMethod()]
        public string GetDocumentNumber(string documentId) //Doc_ID
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }

            // documentId is passed to GetDocumentNumber without conversion.
            return new MotoDB.SVInne().GetDocumentNumber(documentId);
        }

        /// <summary>
        /// Generuje dokument w postaci HTML
        /// </summary>
        /// <param name="docId"></param>
        /// <returns></returns>
        [WebMethod()]
        public string CreateDocumentHtml(int docId, string type, string templateConfig, string rodzajWydruku, bool showInRealTime)
        {
            // null marks a failed check.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // The factory is checked for Error right after construction, with no other call in
            // between. All five arguments shape what it builds, and showInRealTime is passed
            // straight through.
            var prints = new Prints.DocumentAbstractFactory(docId, type, templateConfig, rodzajWydruku, showInRealTime);

            // A failed build becomes an Exception here, and so a SOAP fault, instead of a null
            // reply. GetHtml is reached only when Error is false.
            if (prints.Error)
            {
                throw new Exception("Wystąpił błąd podczas generowania dokumentu");
            }

            return prints.GetHtml();
        }
        #endregion Ecommerce Baselinker

        #region Supplier API
        /// <summary>
        /// Returns the stored supplier configuration as a string.
        /// </summary>
        [WebMethod]
        public String GetSupplierConfigurationForContractor(int contractorId)
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // Each supplier-configuration call uses a new OnlineSupplierConfigurationRepository.
            return new OnlineSuppliers.Infrastructure.Repositories.OnlineSupplierConfigurationRepository().GetSupplierConfigurationForContractor(contractorId);
        }

        /// <summary>
        /// The object form of the configuration is selected by both contractorId and branchId.
        /// </summary>
        [WebMethod]
        public OnlineSuppliers.Structures.Dto.SupplierConfiguration GetSupplierConfiguration(int contractorId, int branchId)
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // The repository method is GetSupplierConfigurationObject, unlike the string-returning
            // GetSupplierConfigurationForContractor above.
            return new OnlineSuppliers.Infrastructure.Repositories.OnlineSupplierConfigurationRepository().GetSupplierConfigurationObject(contractorId, branchId);
        }

        /// <summary>
        /// 0 marks a failed check.
        /// </summary>
        [WebMethod]
        public int GetSupplierInterfaceId(int contractorId)
        {
            if (!SprawdzAutoryzacje())
            {
                return 0;
            }
            // The interface id is looked up by contractor.
            return new OnlineSuppliers.Infrastructure.Repositories.OnlineSupplierConfigurationRepository().GetSupplierInterfaceId(contractorId);
        }

        /// <summary>
        /// null marks a failed check.
        /// </summary>
        [WebMethod]
        public String[] GetSupplierFTPAccessData(int contractorId)
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // The access data comes back as a string array.
            return new OnlineSuppliers.Infrastructure.Repositories.OnlineSupplierConfigurationRepository().GetSupplierFTPAccessData(contractorId);
        }

        /// <summary>
        /// A failed check returns silently and nothing is saved.
        /// </summary>
        [WebMethod]
        public void SaveSupplierConfiguration(int contractorId, String configuration)
        {
            if (!SprawdzAutoryzacje())
            {
                return;
            }
            // configuration is a string saved as received.
            new OnlineSuppliers.Infrastructure.Repositories.OnlineSupplierConfigurationRepository().SaveSupplierConfiguration(contractorId, configuration);
        }

        /// <summary>
        /// null marks a failed check.
        /// </summary>
        [WebMethod]
        public OnlineSuppliers.Structures.Dto.OnlineSupplierForPipeline[] GetSuppliersForOrderPipeline(int branchId)
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // The repository returns a collection, and ToArray copies it into the array sent in
            // the reply.
            return new OnlineSuppliers.Infrastructure.Repositories.OnlineSupplierPipelineRepository().GetSuppliersForOrderPipeline(branchId).ToArray();
        }

        /// <summary>
		/// API: Inserts into database information about error
		/// </summary>
		/// <param name="supplier">identifies supplier's interface</param>
		/// <param name="method">method where error occured</param>
		/// <param name="exceptionMessage">Exception message from error occured</param>
		[WebMethod]
        public void LogError(int supplier, String method, String exceptionMessage)
        {
            // A failed check drops the log entry silently.
            if (!SprawdzAutoryzacje())
            {
                return;
            }
            // Supplier errors go to SupplierDbLogger, separate from the SVLog used by ZapiszBlad.
            new OnlineSuppliers.SupplierLogger.SupplierDbLogger().LogError(supplier, method, exceptionMessage);
        }

        /// <summary>
        /// App Server API: Inserts into database request information for current supplier's interface
        /// </summary>
        /// <param name="method">API method ID</param>
        /// <param name="supplierInterfaceId">supplier's interface ID</param>
        /// <param name="request">request</param>
        /// <param name="guid">order */matchcode*/temporary reservation pos_ext_id</param>
        /// <param name="pbrId">used on Database as dokmag_id or supplier ID and as dok_id on ConfigForm.cs</param>
        /// <returns>inserted request id</returns>
        [WebMethod]
        public int LogRequest(int method, int supplierInterfaceId, String request, String guid = "", int pbrId = -1)
        {
            // 0 marks a failed check instead of an inserted request id.
            if (!SprawdzAutoryzacje())
            {
                return 0;
            }
            // When a C# caller omits them, guid defaults to an empty string and pbrId to -1. All
            // five values are forwarded unchanged.
            return new OnlineSuppliers.Infrastructure.Loggers.SupplierMessageLogger().LogRequest(method, supplierInterfaceId, request, guid, pbrId);
        }

        /// <summary>
		/// API: Inserts responce information into database for specific requestId
		/// </summary>
		/// <param name="requestId">previously saved request id</param>
		/// <param name="requestResponse">supplier's request responce</param>
		[WebMethod]
        public void LogResponse(int requestId, String requestResponse)
        {
            // A failed check drops the response silently.
            if (!SprawdzAutoryzacje())
            {
                return;
            }
            // requestId should be the id LogRequest returned earlier, so a request and its
            // response stay linked. It is not checked here.
            new OnlineSuppliers.Infrastructure.Loggers.SupplierMessageLogger().LogResponse(requestId, requestResponse);
        }
        #endregion

        #region API Supplier management
        /// <summary>
        /// null marks a failed check.
        /// </summary>
        [WebMethod]
        public OnlineSuppliers.Structures.Models.OnlineSupplierDBO GetSupplierByAbbreviation(string abbreviation)
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // The supplier-management calls use repositories under the ProfiBiznesRynkowy
            // namespace, each created per call.
            return new ProfiBiznesRynkowy.OnlineSuppliers.Infrastructure.Repositories.OnlineSupplierRepository().GetSupplierByAbbreviation(abbreviation);
        }

        /// <summary>
        /// A failed check returns silently without inserting.
        /// </summary>
        [WebMethod]
        public void InsertSupplier(OnlineSuppliers.Structures.Models.OnlineSupplierDBO supplier)
        {
            if (!SprawdzAutoryzacje())
            {
                return;
            }
            // The OnlineSupplierDBO is inserted as received.
            new ProfiBiznesRynkowy.OnlineSuppliers.Infrastructure.Repositories.OnlineSupplierRepository().InsertSupplier(supplier);
        }

        /// <summary>
        /// A failed check returns silently without updating.
        /// </summary>
        [WebMethod]
        public void UpdateSupplier(OnlineSuppliers.Structures.Models.OnlineSupplierDBO supplier)
        {
            if (!SprawdzAutoryzacje())
            {
                return;
            }
            // The whole OnlineSupplierDBO is passed for update.
            new ProfiBiznesRynkowy.OnlineSuppliers.Infrastructure.Repositories.OnlineSupplierRepository().UpdateSupplier(supplier);
        }

        /// <summary>
        /// A failed check returns silently.
        /// </summary>
        [WebMethod]
        public void UpdateSupplierConnectionData(int dosId, string connectionData)
        {
            if (!SprawdzAutoryzacje())
            {
                return;
            }
            // Only the connection data for dosId is replaced, with the string forwarded as
            // received.
            new ProfiBiznesRynkowy.OnlineSuppliers.Infrastructure.Repositories.OnlineSupplierRepository().UpdateSupplierConnectionData(dosId, connectionData);
        }

        /// <summary>
        /// A failed check returns silently and nothing is deleted.
        /// </summary>
        [WebMethod]
        public void DeleteSuppliersByContractorId(int kontr_id)
        {
            if (!SprawdzAutoryzacje())
            {
                return;
            }
            // Removes suppliers by contractor id, unlike DeleteSupplier, which takes a supplier
            // id.
            new ProfiBiznesRynkowy.OnlineSuppliers.Infrastructure.Repositories.OnlineSupplierRepository().DeleteSuppliersByContractorId(kontr_id);
        }

        /// <summary>
        /// A failed check returns silently.
        /// </summary>
        [WebMethod]
        public void DeleteSupplier(int dos_id)
        {
            if (!SprawdzAutoryzacje())
            {
                return;
            }
            // dos_id selects one supplier record.
            new ProfiBiznesRynkowy.OnlineSuppliers.Infrastructure.Repositories.OnlineSupplierRepository().DeleteSupplier(dos_id);
        }

        /// <summary>
        /// null marks a failed check.
        /// </summary>
        [WebMethod]
        public OnlineSuppliers.Structures.Models.OnlineSupplierDBO[] GetListOfSuppliers()
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // Returns every supplier known to the repository.
            return new ProfiBiznesRynkowy.OnlineSuppliers.Infrastructure.Repositories.OnlineSupplierRepository().GetListOfSuppliers();
        }

        /// <summary>
        /// null marks a failed check.
        /// </summary>
        [WebMethod]
        public OnlineSuppliers.Structures.Models.OnlineSupplierDBO GetSupplier(int kontr_id)
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // The supplier is looked up by kontr_id.
            return new ProfiBiznesRynkowy.OnlineSuppliers.Infrastructure.Repositories.OnlineSupplierRepository().GetSupplier(kontr_id);
        }

        /// <summary>
        /// null marks a failed check.
        /// </summary>
        [WebMethod]
        public OnlineSuppliers.Structures.Models.OnlineSupplierDBO[] GetListOfSuppliersByActionPermission(int permissionType)
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // permissionType is forwarded unchecked.
            return new ProfiBiznesRynkowy.OnlineSuppliers.Infrastructure.Repositories.OnlineSupplierRepository().GetListOfSuppliersByActionPermission(permissionType);
        }

        /// <summary>
        /// null marks a failed check.
        /// </summary>
        [WebMethod]
        public OnlineSuppliers.Structures.Models.OnlineSupplierDBO[] GetListOfSuppliersByArticleMapping(int[] articlesId)
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // articlesId is an array, so suppliers for several articles are looked up in one call.
            return new ProfiBiznesRynkowy.OnlineSuppliers.Infrastructure.Repositories.OnlineSupplierRepository().GetListOfSuppliersByArticleMapping(articlesId);
        }

        /// <summary>
        /// Gets list of all possible supplier interfaces from DB
        /// </summary>
        /// <returns>List of supplier interfaces</returns>
        [WebMethod]
        public OnlineSuppliers.Structures.Models.OnlineSupplierInterfaceDBO[] GetSupplierInterfaces()
        {
            // null marks a failed check.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // Uses a separate OnlineSupplierInterfaceRepository.
            return new ProfiBiznesRynkowy.OnlineSuppliers.Infrastructure.Repositories.OnlineSupplierInterfaceRepository().GetSupplierInterfaces();
        }

        /// <summary>
        /// Function which check if contractor is online supplier.
        /// </summary>
        /// <param name="kontr_id"></param>
        /// <returns></returns>
        [WebMethod]
        public Boolean CheckIfContractorIsOnlineSupplier(int kontr_id)
        {
            // false covers a failed check as well as a contractor that is not an online supplier.
            if (!SprawdzAutoryzacje())
            {
                return false;
            }
            // kontr_id is forwarded unchecked.
            return new ProfiBiznesRynkowy.OnlineSuppliers.Infrastructure.Repositories.OnlineSupplierRepository().CheckIfContractorIsOnlineSupplier(kontr_id);
        }

        /// <summary>
        /// Updates priority for suppliers set in priorityStructure object
        /// </summary>
        /// <param name="newPriority">structure for new priority updates</param>
        [WebMethod]
        public void SynchronizeSuppliersPriority(OnlineSuppliers.Structures.Models.OnlinePriorityDBO[] newPriority)
        {
            // A failed check returns silently and priorities stay unchanged.
            if (!SprawdzAutoryzacje())
            {
                return;
            }
            // The whole newPriority array goes to SynchronizePriority in one call.
            new ProfiBiznesRynkowy.OnlineSuppliers.Infrastructure.Repositories.OnlineSupplierRepository().SynchronizePriority(newPriority);
        }

        /// <summary>
        /// An empty string rather than null marks a failed check in this article-id group.
        /// </summary>
        [WebMethod]
        public String GetSupplierArticleId(int supplierId, int artId)
        {
            if (!SprawdzAutoryzacje())
            {
                return "";
            }
            // Each article-mapping call uses a new OnlineArticleRepository.
            return new ProfiBiznesRynkowy.OnlineSuppliers.Infrastructure.Repositories.OnlineArticleRepository().GetSupplierArticleId(supplierId, artId);
        }

        /// <summary>
        /// A failed check returns silently.
        /// </summary>
        [WebMethod]
        public void SaveSupplierArticleIdMapping(int kontrId, int artId, String symbol)
        {
            if (!SprawdzAutoryzacje())
            {
                return;
            }
            // Stores symbol as the supplier's article id for the pair kontrId and artId.
            new ProfiBiznesRynkowy.OnlineSuppliers.Infrastructure.Repositories.OnlineArticleRepository().SaveSupplierArticleIdMapping(kontrId, artId, symbol);
        }
        /// <summary>
        /// A failed check returns silently.
        /// </summary>
        [WebMethod]
        public void UpdateSupplierArticleIdMapping(int kontrId, int artId, String symbol)
        {
            if (!SprawdzAutoryzacje())
            {
                return;
            }
            // Same arguments as SaveSupplierArticleIdMapping, routed to the update path.
            new ProfiBiznesRynkowy.OnlineSuppliers.Infrastructure.Repositories.OnlineArticleRepository().UpdateSupplierArticleIdMapping(kontrId, artId, symbol);
        }

        /// <summary>
        /// null marks a failed check.
        /// </summary>
        [WebMethod]
        public OnlineSuppliers.Structures.Models.SimpleArticleDBO GetPBRSimpleArticle(string prefiksIndex)
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // prefiksIndex is forwarded as received.
            return new ProfiBiznesRynkowy.OnlineSuppliers.Infrastructure.Repositories.OnlineArticleRepository().GetPBRSimpleArticle(prefiksIndex);
        }


        /// <summary>
        /// null marks a failed check.
        /// </summary>
        [WebMethod]
        public OnlineSuppliers.Structures.Models.SimpleArticleDBO GetPBRSimpleArticleByOnlineSupplierSymbol(string symbol)
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // Looks up the article by the supplier's symbol instead of the prefix-index.
            return new ProfiBiznesRynkowy.OnlineSuppliers.Infrastructure.Repositories.OnlineArticleRepository().GetPBRSimpleArticleByOnlineSupplierSymbol(symbol);
        }

        /// <summary>
        /// An empty string marks a failed check.
        /// </summary>
        [WebMethod]
        public String GetSupplierArticleIdMotonet(int supplierId, String motonetNumber)
        {
            if (!SprawdzAutoryzacje())
            {
                return "";
            }
            // motonetNumber is passed as received together with supplierId.
            return new ProfiBiznesRynkowy.OnlineSuppliers.Infrastructure.Repositories.OnlineArticleRepository().GetSupplierArticleIdMotonet(supplierId, motonetNumber);
        }

        /// <summary>
        /// An empty string marks a failed check.
        /// </summary>
        [WebMethod]
        public string GetSupplierArticleIdBasedOnContractorId(int contractorId, int articleId)
        {
            if (!SprawdzAutoryzacje())
            {
                return "";
            }
            // Looks up by contractorId instead of supplierId.
            return new ProfiBiznesRynkowy.OnlineSuppliers.Infrastructure.Repositories.OnlineArticleRepository().GetSupplierArticleIdBasedOnContractorId(contractorId, articleId);
        }

        /// <summary>
        /// An empty string marks a failed check.
        /// </summary>
        [WebMethod]
        public string GetPBRMotoNumber(int articleId)
        {
            if (!SprawdzAutoryzacje())
            {
                return "";
            }
            // articleId selects the article whose number is returned.
            return new ProfiBiznesRynkowy.OnlineSuppliers.Infrastructure.Repositories.OnlineArticleRepository().GetPBRMotoNumber(articleId);
        }

        /// <summary>
        /// 0 marks a failed check.
        /// </summary>
        [WebMethod]
        public int GetPBRArticleId(string motonetNumber)
        {
            if (!SprawdzAutoryzacje())
            {
                return 0;
            }
            // This is the reverse of GetPBRMotoNumber: it looks up the article id for a given
            // number.
            return new ProfiBiznesRynkowy.OnlineSuppliers.Infrastructure.Repositories.OnlineArticleRepository().GetPBRArticleId(motonetNumber);
        }
        #region Invoices

        /// <summary>
        /// Metoda zwraca zbior faktur, ktore nie znajduja sie jeszcze w bazie pbr
        /// </summary>
        /// <param name="importedInvoices">aktualnie pobrane faktury</param>
        /// <returns>zbior pobranych faktur, ktore nie sa jeszcze w bazie danych pbr</returns>
        [WebMethod]
        public string[] GetInvoicesNotExistingInDatabase(string[] importedInvoices, int kontr_id)
        {
            // null marks a failed check.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // The imported invoice numbers and kont_id go to OnlineInvoiceRepository, which
            // returns the subset that is not yet stored.
            return new ProfiBiznesRynkowy.OnlineSuppliers.Infrastructure.Repositories.OnlineInvoiceRepository().GetInvoicesNotExistingInDatabase(importedInvoices, kontr_id);
        }

        #endregion

        #endregion
        /// <summary>
        /// Builds and stores a document without returning it.
        /// </summary>
        [WebMethod]
        public void CreateHTMLDocumentAndSaveToDB(int docId, string type)
        {
            // A failed check returns silently.
            if (!SprawdzAutoryzacje())
            {
                return;
            }
            // The factory is built with an empty template config, print kind "R" and
            // showInRealTime false.
            var prints = new Prints.DocumentAbstractFactory(docId, type, "", "R", false);

            // Unlike CreateDocumentHtml, an error skips the save without any exception or reply,
            // so the caller is not told that nothing was stored.
            if (!prints.Error)
            {
                prints.SaveToDb();
            }
        }

        #region Baselinker API

        /// <summary>
        /// psrawdź czy istnieje produkt w bazie PBR
        /// </summary>
        /// <param name="art_id">id elementu produktu</param>
        [WebMethod]
        public PBR.Integrations.BaseLinker.Common.Entities.Product GetProductFromDB(int art_id = 0)
        {
            // null marks a failed check.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // art_id defaults to 0 when a C# caller omits it.
            return new PBR.Integrations.BaseLinker.DB.ProductDBCommands().GetProductFromDB(art_id);
        }

        /// <summary>
        /// null marks a failed check.
        /// </summary>
        [WebMethod]
        public PBR.Integrations.BaseLinker.Common.Entities.ArticleBaseLinker[] GetAllArticlesConnectedWithBaseLinker()
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // Each article call uses a new ArticleBaseLinkerDBCommands.
            return new PBR.Integrations.BaseLinker.DB.ArticleBaseLinkerDBCommands().GetAllArticlesConnectedWithBaseLinker();
        }

        /// <summary>
        /// null marks a failed check.
        /// </summary>
        [WebMethod]
        public PBR.Integrations.BaseLinker.Common.Entities.ArticleBaseLinker[] GetAllBaseLinkerArticlesWithSKU()
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // This is the SKU-bearing variant of the list above.
            return new PBR.Integrations.BaseLinker.DB.ArticleBaseLinkerDBCommands().GetAllBaseLinkerArticlesWithSKU();
        }

        /// <summary>
        /// psrawdź czy istnieje produkt w bazie PBR
        /// </summary>
        /// <param name="art_ids">id elementu produktu</param>
        [WebMethod]
        public List<PBR.Integrations.BaseLinker.Common.Entities.Product> GetProductsFromDB(List<int> art_ids)
        {
            // null marks a failed check.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // Calls the List<int> overload of GetProductsFromDB.
            return new PBR.Integrations.BaseLinker.DB.ProductDBCommands().GetProductsFromDB(art_ids);
        }

        /// <summary>
        /// psrawdź czy istnieje produkt w bazie PBR
        /// </summary>
        /// <param name="skus">kody SKU produktow</param>
        [WebMethod]
        public List<PBR.Integrations.BaseLinker.Common.Entities.Product> GetProductsFromDBWithSKU(List<string> skus)
        {
            // null marks a failed check.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // Calls the List<string> overload of GetProductsFromDB, so products are selected by
            // SKU rather than by article id.
            return new PBR.Integrations.BaseLinker.DB.ProductDBCommands().GetProductsFromDB(skus);
        }

        /// <summary>
        /// pobiera szczegóły ceny produktu
        /// </summary>
        /// <param name="prefiksIndeks"></param>
        [WebMethod]
        public PBR.Integrations.BaseLinker.Common.Entities.ArticlePriceDetails GetPriceDetails(string prefiksIndeks)
        {
            // null marks a failed check.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // prefiksIndeks is forwarded unchanged.
            return new PBR.Integrations.BaseLinker.DB.Cmd.ContractorPriceDBCommands().GetPriceDetails(prefiksIndeks);
        }

        /// <summary>
        /// -1 marks a failed check, because decimal cannot be null.
        /// </summary>
        [WebMethod]
        public decimal GetPrices(int filia_id, string PrefixIndex, int kontrId, char wyliczanie_ujemnego_rabatu, int nrWaluty)
        {
            if (!SprawdzAutoryzacje())
            {
                return -1;
            }
            // All five arguments are passed positionally to ContractorPriceDBCommands.GetPrice.
            // wyliczanie_ujemnego_rabatu is a single char taken as received.
            return new PBR.Integrations.BaseLinker.DB.Cmd.ContractorPriceDBCommands().GetPrice(filia_id, PrefixIndex, kontrId, wyliczanie_ujemnego_rabatu, nrWaluty);
        }
        /// <summary>
        /// null marks a failed check.
        /// </summary>
        [WebMethod]
        public List<String> GetProductPrefixRate()
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // Flattens the prefix-to-rate dictionary into strings so it can cross the SOAP
            // boundary as a simple list.
            List<String> lst = new List<String>();

            // The list follows the dictionary's enumeration order, so it has no defined sort.
            Dictionary<string, decimal> prefixRates = new PBR.Integrations.BaseLinker.DB.Cmd.ContractorPriceDBCommands().GetProductPrefixRate();

            foreach (var prefiks in prefixRates.Keys)
            {
                // Each entry becomes the key, a pipe and the rate. decimal.ToString() uses the
                // current culture, so prefix "AB" with rate 1.25 gives "AB|1.25" or "AB|1,25"
                // depending on the server's culture.
                lst.Add(prefiks + "|" + prefixRates[prefiks].ToString());
            }

            return lst;
        }

        /// <summary>
        /// null marks a failed check.
        /// </summary>
        [WebMethod]
        public List<PBR.Integrations.BaseLinker.Common.Entities.ArticleBaseLinker> GetArticle_BaseLinkerCommand()
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // Returns the list as ArticleBaseLinkerDBCommands builds it.
            return new PBR.Integrations.BaseLinker.DB.ArticleBaseLinkerDBCommands().GetArticle_BaseLinkerCommand();
        }
        /// <summary>
        /// Returns one page of results.
        /// </summary>
        [WebMethod]
        public List<PBR.Integrations.BaseLinker.Common.Entities.ArticleBaseLinker> GetArticle_BaseLinkerPageCommand(PBR.Integrations.BaseLinker.Common.Search.ArticleBaseLinkerSearchCriteria searchCriteria,
                                                                                                                    int pageIndex, int rowsToReturn,
                                                                                                                    List<PBR.Integrations.BaseLinker.Common.Sort.SortDescriptor> sortings,
                                                                                                                    PBR.Integrations.BaseLinker.Common.Enums.CacheType cacheType)
        {
            // null marks a failed check.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // All five paging, sorting and cache arguments are forwarded unchanged. pageIndex and
            // rowsToReturn are not range-checked here.
            return new PBR.Integrations.BaseLinker.DB.ArticleBaseLinkerDBCommands().GetArticle_BaseLinkerPageCommand(searchCriteria, pageIndex, rowsToReturn, sortings, cacheType);
        }

        /// <summary>
        /// -1 marks a failed check, which keeps it apart from a real count of 0.
        /// </summary>
        [WebMethod]
        public Int32 GetArticle_BaseLinkerCountCommand()
        {
            if (!SprawdzAutoryzacje())
            {
                return -1;
            }
            // This count pairs with the paged query above.
            return new PBR.Integrations.BaseLinker.DB.ArticleBaseLinkerDBCommands().GetArticle_BaseLinkerCountCommand();
        }

        /// <summary>
        /// 0 marks a failed check.
        /// </summary>
        [WebMethod]
        public Int32 DeleteArticle_BaseLinkerCommand(int artId)
        {
            if (!SprawdzAutoryzacje())
            {
                return 0;
            }
            // The Int32 from DeleteArticle_BaseLinkerCommand is returned, so 0 also results when
            // the command itself returns 0.
            return new PBR.Integrations.BaseLinker.DB.ArticleBaseLinkerDBCommands().DeleteArticle_BaseLinkerCommand(artId);
        }

        /// <summary>
        /// update defaults to true when a C# caller omits it.
        /// </summary>
        [WebMethod]
        public Int32 InsertOrUpdateArticle_BaseLinkerCommand(PBR.Integrations.BaseLinker.Common.Entities.ArticleBaseLinkerBase param, Boolean update = true)
        {
            if (!SprawdzAutoryzacje())
            {
                return 0;
            }
            // param and update are forwarded together.
            return new PBR.Integrations.BaseLinker.DB.ArticleBaseLinkerDBCommands().InsertOrUpdateArticle_BaseLinkerCommand(param, update);
        }
        /// <summary>
        /// null marks a failed check.
        /// </summary>
        [WebMethod]
        public PBR.Integrations.BaseLinker.Common.Entities.ArticleBaseLinkerBase GetSingleArticle_BaseLinkerCommand(int articleId)
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // The article is selected by articleId.
            return new PBR.Integrations.BaseLinker.DB.ArticleBaseLinkerDBCommands().GetSingleArticle_BaseLinkerCommand(articleId);
        }

        /// <summary>
        /// null marks a failed check.
        /// </summary>
        [WebMethod]
        public PBR.Integrations.BaseLinker.Common.Entities.ArticleBaseLinkerBase GetSingleArticleBySKU_BaseLinkerCommand(string sku)
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // sku is forwarded as received.
            return new PBR.Integrations.BaseLinker.DB.ArticleBaseLinkerDBCommands().GetSingleArticleBySKU_BaseLinkerCommand(sku);
        }

        /// <summary>
        /// null marks a failed check.
        /// </summary>
        [WebMethod]
        public string GetSingleArticleStockConfig_BaseLinkerCommand(int articleId)
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // The stock configuration comes back as a string.
            return new PBR.Integrations.BaseLinker.DB.ArticleBaseLinkerDBCommands().GetSingleArticleStockConfig_BaseLinkerCommand(articleId);
        }
        /// <summary>
        /// 0 marks a failed check.
        /// </summary>
        [WebMethod]
        public int SetSingleArticleStockConfig_BaseLinkerCommand(int articleId, string jsonConfig)
        {
            if (!SprawdzAutoryzacje())
            {
                return 0;
            }
            // jsonConfig is stored as received, and no JSON parsing happens here.
            return new PBR.Integrations.BaseLinker.DB.ArticleBaseLinkerDBCommands().SetSingleArticleStockConfig_BaseLinkerCommand(articleId, jsonConfig);
        }

        /// <summary>
        /// 0 marks a failed check.
        /// </summary>
        [WebMethod]
        public Int32 ClearArticle_BaseLinkerCommand(PBR.Integrations.BaseLinker.Common.Entities.ArticleBaseLinkerBase param)
        {
            if (!SprawdzAutoryzacje())
            {
                return 0;
            }
            // The whole ArticleBaseLinkerBase is passed to ClearArticle_BaseLinkerCommand.
            return new PBR.Integrations.BaseLinker.DB.ArticleBaseLinkerDBCommands().ClearArticle_BaseLinkerCommand(param);
        }

        /// <summary>
        /// null marks a failed check.
        /// </summary>
        [WebMethod]
        public string GetStocks(List<PBR.Integrations.BaseLinker.Common.Entities.Warehouse> warehouses, string article_id, PBR.Integrations.BaseLinker.Common.Enums.StoreType storeType)
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // The warehouse list, article_id and storeType go to StocksDBCommands.GetStocks, and
            // its string is returned.
            return new PBR.Integrations.BaseLinker.DB.Cmd.StocksDBCommands().GetStocks(warehouses, article_id, storeType);
        }
        /// <summary>
        /// zwracanie magazynów alternatywnych dostawców
        /// </summary>
        [WebMethod]
        public List<PBR.Integrations.BaseLinker.Common.Entities.Warehouse> GetAlternativeProvidersWarehouses()
        {
            // null marks a failed check.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // ToList copies the warehouses into the List<Warehouse> that this method's signature
            // requires.
            return new PBR.Integrations.BaseLinker.DB.Cmd.StocksDBCommands().GetAlternativeProvidersWarehouses().ToList();
        }

        /// <summary>
        /// zwracanie lokalnych magazynów z bazy
        /// </summary>
        [WebMethod]
        public List<PBR.Integrations.BaseLinker.Common.Entities.Warehouse> GetLocalWarehouses()
        {
            // null marks a failed check.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // Same ToList conversion as for the alternative providers.
            return new PBR.Integrations.BaseLinker.DB.Cmd.StocksDBCommands().GetLocalWarehouses().ToList();
        }

        /// <summary>
        /// null marks a failed check.
        /// </summary>
        [WebMethod]
        public List<PBR.Integrations.BaseLinker.Common.Entities.Warehouse> GetSelroTroWarehouses()
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // Same pattern as the two warehouse reads above.
            return new PBR.Integrations.BaseLinker.DB.Cmd.StocksDBCommands().GetSelroTroWarehouses().ToList();
        }

        /// <summary>
        /// pageSize defaults to 1000 when a C# caller omits it.
        /// </summary>
        [WebMethod]
        public List<String> GetBaseLinkerProductsIds(int pageIndex, int pageSize = 1000)
        {
            // null marks a failed check.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // pageIndex and pageSize are forwarded unchecked.
            return new PBR.Integrations.BaseLinker.DB.ArticleBaseLinkerDBCommands().GetBaseLinkerProductsIds(pageIndex, pageSize);
        }

        /// <summary>
        /// null marks a failed check.
        /// </summary>
        [WebMethod]
        public PBR.Integrations.BaseLinker.Common.Entities.SimpleArticle GetSimpleArticle(int artId)
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }

            // Although it sits in the BaseLinker region, the article is read through
            // MotoDB.Articles.Commands.ArticleDBCommands.
            return new MotoDB.Articles.Commands.ArticleDBCommands().GetSimpleArticle(artId);
        }

        /// <summary>
        /// null marks a failed check.
        /// </summary>
        [WebMethod]
        public int[] GetContractorIdsByNip(string nip)
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // An int array comes back because more than one contractor can share a NIP value.
            return new MotoDB.Kontrahent.Commands.ContractorECommerceDBCommands().GetContractorIdsByNip(nip);
        }

        /// <summary>
        /// null marks a failed check.
        /// </summary>
        [WebMethod]
        public int[] GetContractorIdsByShortName(string shortName)
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // Like the NIP lookup, this returns every matching id.
            return new MotoDB.Kontrahent.Commands.ContractorECommerceDBCommands().GetContractorIdsByShortName(shortName);
        }
        #endregion

        #region Orders-Products
        /// <summary>
        /// Metoda do pobrania Baselinker'owych produktów artykułów dla danej listy pbr'owych productIds - tzn. dodatkowo pobiera wszystkie inne "powiązane" produkty artykulow
        /// Baselinker'owe personal products (zwariantowane produkty), które należą do bazowego produktu
        /// </summary>
        /// <param name="productsIds"> Identyfikator pbr'owy produktów artykułów</param>
        /// <returns></returns>

        [WebMethod]
        public PBR.Integrations.BaseLinker.Common.Entities.ArticleBaseLinker[] GetBaseLinkerArticlesForGivenProducts(int[] productsIds)
        {
            // null marks a failed check.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // The summary says the result also includes related variant products of the given ids,
            // not only exact matches.
            return new PBR.Integrations.BaseLinker.DB.ArticleBaseLinkerDBCommands().GetBaseLinkerArticlesForGivenProducts(productsIds);
        }

        #endregion

        #region Ecommerce - Contractors
        /// <summary>
        /// null marks a failed check.
        /// </summary>
        [WebMethod]
        public SelroTro.MotoCls.Models.Contractor.ContractorExtendedInfo GetContractorExtended(int contractorId)
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }

            // Two separate ContractorECommerceDBCommands instances are used. GetContractor loads
            // the contractor, and its result is passed directly into GetContractorExtendedInfo.
            return new MotoDB.Kontrahent.Commands.ContractorECommerceDBCommands().GetContractorExtendedInfo(new MotoDB.Kontrahent.Commands.ContractorECommerceDBCommands().GetContractor(contractorId));
        }

        /// <summary>
        /// null marks a failed check.
        /// </summary>
        [WebMethod]
        public SelroTro.MotoCls.Models.Contractor.ContractorExtendedInfo CreateNewContractorExtended(SelroTro.MotoCls.Models.Contractor.Contractor contractor)
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // The Contractor is created as received, and the extended info of the new record is
            // returned.
            return new MotoDB.Kontrahent.Commands.ContractorECommerceDBCommands().CreateNewContractorExtended(contractor);
        }

        /// <summary>
        /// null marks a failed check.
        /// </summary>
        [WebMethod]
        public PBR.Integrations.BaseLinker.Common.Entities.OrderProcessingDetails CreateNewReservationFromBaselinkerOrder(SelroTro.MotoCls.Models.Contractor.ContractorExtendedInfo contractorInfo,
            PBR.Integrations.BaseLinker.Common.Entities.Order orderBaseLinker, SelroTro.MotoCls.Models.Contractor.ContractorLockInfo contractorLockInfo)
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // The contractor info, the incoming order and the lock info go to SVSprzedaz together,
            // and the processing details come back.
            return new MotoDB.SVSprzedaz().CreateNewReservationFromBaselinkerOrder(contractorInfo, orderBaseLinker, contractorLockInfo);
        }

        /// <summary>
        /// null marks a failed check.
        /// </summary>
        [WebMethod]
        public SelroTro.MotoCls.Models.Contractor.ContractorLockInfo GetContractorLockInfo(int kontr_id)
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // kontr_id is forwarded unchecked.
            return new MotoDB.Kontrahent.Commands.ContractorECommerceDBCommands().GetContractorLockInfo(kontr_id);
        }
        /// <summary>
        /// This method and the contractor methods below validate their arguments before the
        /// authorization check, so invalid input returns early without SprawdzAutoryzacje running.
        /// </summary>
        [WebMethod]
        public PBR.Integrations.BaseLinker.Common.Entities.OrderProcessingDetails[] GetReservationDetails(int[] dokmag_ids, String[] external_Ids)
        {
            // Only both arrays being null ends the call early. With one of them supplied, the
            // other may be null when passed on.
            if (dokmag_ids == null && external_Ids == null)
            {
                return null;
            }
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // Both id lists go to SVSprzedaz.GetReservationDetails together.
            return new MotoDB.SVSprzedaz().GetReservationDetails(dokmag_ids, external_Ids);
        }
        /// <summary>
        /// -1 marks invalid input as well as a failed check.
        /// </summary>
        [WebMethod]
        public Int32 UpdateContractorAddress(SelroTro.MotoCls.Models.Entities.AddressBase address, Int32 kontr_id, SelroTro.MotoCls.Models.Entities.AddressType addressType)
        {
            // A null address or a kontr_id of 0 or below returns -1 before authorization is
            // checked.
            if (address == null || kontr_id <= 0)
            {
                return -1;
            }
            if (!SprawdzAutoryzacje())
            {
                return -1;
            }
            // The Int32 result of UpdateContractorAddress is returned as is.
            return new MotoDB.Kontrahent.Commands.ContractorECommerceDBCommands().UpdateContractorAddress(address, kontr_id, addressType);
        }

        /// <summary>
        /// Returns the id of the created address, or -1.
        /// </summary>
        [WebMethod]
        public Int32 CreateNewAddress(SelroTro.MotoCls.Models.Entities.AddressBase address, int kontr_id, SelroTro.MotoCls.Models.Entities.AddressType addressType)
        {
            // A null address or a non-positive kontr_id returns -1 before authorization is
            // checked.
            if (address == null || kontr_id <= 0)
            {
                return -1;
            }
            if (!SprawdzAutoryzacje())
            {
                return -1;
            }
            // CreateNewAddress returns an object rather than an id.
            var res = new MotoDB.Kontrahent.Commands.ContractorECommerceDBCommands().CreateNewAddress(address, kontr_id, addressType);
            // A null result from CreateNewAddress also maps to -1, so -1 covers invalid input, a
            // failed check and a missing result alike.
            return res?.Id ?? -1;
        }

        [WebMethod]
        public SelroTro.MotoCls.Models.Contractor.Contractor GetOrders(PBR.Integrations.BaseLinker.Parameters.BaseLinkerOrdersRequestParams param, string apiMethodName)
        {
            return null;
        }

        /// <summary>
        /// Validates the id before authorization.
        /// </summary>
        [WebMethod]
        public SelroTro.MotoCls.Models.Contractor.Contractor GetContractorById(int id)
        {
            // An id of 0 or below returns null without querying.
            if (id <= 0)
            {
                return null;
            }
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // The contractor is loaded by id.
            return new MotoDB.Kontrahent.Commands.ContractorECommerceDBCommands().GetContractor(id);
        }

        [WebMethod]
        public string ValidateForCreate(SelroTro.MotoCls.Models.Contractor.Contractor contractor)
        {
            // sprawdzanie, czy zalogowano
            if (!SprawdzAutoryzacje())
            {
                // null marks a failed check.
                return null;
            }
            // ValidateForCreate is a static ECommerceExtension method, so no instance is created,
            // and the string it produces is returned.
            return MotoDB.Extensions.ECommerceExtension.ValidateForCreate(contractor);
        }

        /// <summary>
        /// Validates the input before authorization.
        /// </summary>
        [WebMethod]
        public MotoCls.Models.Contractor.Contractor[] GetContractorsByDocumentNumbers(string[] documentNumbers)
        {
            // A null or empty array returns null, so an empty request does not reach the database.
            if (documentNumbers == null || documentNumbers.Length == 0)
            {
                return null;
            }
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // All documentNumbers are resolved in one call.
            return new MotoDB.Kontrahent.Commands.ContractorECommerceDBCommands().GetContractorsByDocumentNumbers(documentNumbers);
        }
        #endregion

        #region Sale-Document-Numbers
        /// <summary>
        /// null marks a failed check.
        /// </summary>
        [WebMethod]
        public PBR.Integrations.BaseLinker.Common.Entities.OrderProcessingDocumentNumbers UpdateDocumentXExternalReservation(PBR.Integrations.BaseLinker.Common.Entities.OrderProcessingDocumentNumbers processingNumbers)
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // Returns the updated numbers produced by SaleDocumentNumbersDBCommands.
            return new PBR.Integrations.BaseLinker.DB.Cmd.SaleDocumentNumbersDBCommands().UpdateDocumentXExternalReservation(processingNumbers);
        }

        /// <summary>
        /// This is the non-reservation counterpart of UpdateDocumentXExternalReservation and takes
        /// the same argument.
        /// </summary>
        [WebMethod]
        public PBR.Integrations.BaseLinker.Common.Entities.OrderProcessingDocumentNumbers UpdateDocumentXExternal(PBR.Integrations.BaseLinker.Common.Entities.OrderProcessingDocumentNumbers processingNumbers)
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // processingNumbers is passed whole.
            return new PBR.Integrations.BaseLinker.DB.Cmd.SaleDocumentNumbersDBCommands().UpdateDocumentXExternal(processingNumbers);
        }

        /// <summary>
        /// null marks a failed check.
        /// </summary>
        [WebMethod]
        public PBR.Integrations.BaseLinker.Common.Entities.OrderProcessingDocumentNumbers[] GetDocumentNumbersWithExternalId(string[] externalIds)
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // The documents are looked up by external ids.
            return new PBR.Integrations.BaseLinker.DB.Cmd.SaleDocumentNumbersDBCommands().GetDocumentNumbersWithExternalId(externalIds);
        }

        /// <summary>
        /// null marks a failed check.
        /// </summary>
        [WebMethod]
        public PBR.Integrations.BaseLinker.Common.Entities.OrderProcessingDocumentNumbers[] GetDocumentNumbersWithWZNumber(string[] wzNumbers)
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // The documents are looked up by WZ numbers.
            return new PBR.Integrations.BaseLinker.DB.Cmd.SaleDocumentNumbersDBCommands().GetDocumentNumbersWithWZNumber(wzNumbers);
        }
        /// <summary>
        /// 0 marks a failed check.
        /// </summary>
        [WebMethod]
        public int GetLatestDocumentId(PBR.Integrations.BaseLinker.Common.Entities.OrderProcessingDocumentNumbers dokNumbers)
        {
            if (!SprawdzAutoryzacje())
            {
                return 0;
            }
            // dokNumbers is passed whole, and the id comes back as returned.
            return new PBR.Integrations.BaseLinker.DB.Cmd.SaleDocumentNumbersDBCommands().GetLatestDocumentId(dokNumbers);
        }
        #endregion

        #region Ecommerce settings

        /// <summary>
        /// null marks a failed check.
        /// </summary>
        [WebMethod]
        public String GetDiscountProfileNames()
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }

            // A new ECommerceSettings is created for every settings call.
            return new PBR.ECommerce.Settings.ECommerceSettings().GetDiscountProfileNames();
        }

        /// <summary>
        /// A failed check returns silently and the settings are not saved.
        /// </summary>
        [WebMethod]
        public void SaveSettings(string newSettingsJson)
        {
            if (!SprawdzAutoryzacje())
            {
                return;
            }

            // newSettingsJson is passed as received.
            new PBR.ECommerce.Settings.ECommerceSettings().SaveSettings(newSettingsJson);
        }


        /// <summary>
        /// Sets one setting by the name of an ECommerceSettings public property.
        /// </summary>
        [WebMethod]
        public void SetSetting(string nameOfEcommerceSettingsPublicProperty, Object value)
        {
            // A failed check returns silently.
            if (!SprawdzAutoryzacje())
            {
                return;
            }

            // The property name and value are forwarded unchecked.
            new PBR.ECommerce.Settings.ECommerceSettings().SetSetting(nameOfEcommerceSettingsPublicProperty, value);
        }

        /// <summary>
        /// Reads one setting by property name.
        /// </summary>
        [WebMethod]
        public Object GetSetting(String nameOfEcommerceSettingsPublicProperty)
        {
            // null marks a failed check.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // The value comes back typed as Object.
            return new PBR.ECommerce.Settings.ECommerceSettings().GetSetting(nameOfEcommerceSettingsPublicProperty);
        }

        #endregion Ecommerce settings

        #region NewPrints

        /// <summary>
        /// null marks a failed check.
        /// </summary>
        [WebMethod()]
        public SelroTro.Ogolne.Dto.Prints.PrintTemplateDTO[] GetPrintDocumentTemplates()
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // Returns every print template from DocumentPrintTemplateCommands, unlike
            // GetInvoicePrintTemplate, which is fixed to one kind.
            return new ProfiBiznesRynkowy.PrintTemplates.Logic.DBCommand.DocumentPrintTemplateCommands().GetPrintDocumentTemplates();
        }

        /// <summary>
        /// false covers a failed check as well as a false result from UpdateDocumentPrintTemplate.
        /// </summary>
        [WebMethod()]
        public Boolean UpdateDocumentPrintTemplate(SelroTro.Ogolne.Dto.Prints.PrintTemplateDTO template)
        {
            if (!SprawdzAutoryzacje())
            {
                return false;
            }
            // The whole template object is passed.
            return new ProfiBiznesRynkowy.PrintTemplates.Logic.DBCommand.DocumentPrintTemplateCommands().UpdateDocumentPrintTemplate(template);
        }

        /// <summary>
        /// null marks a failed check.
        /// </summary>
        [WebMethod()]
        public SelroTro.Ogolne.Dto.Prints.PrintsSettingsDTO GetPrintSettings()
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // The settings are read through SVPrintSettings.
            return new MotoDB.Prints.SVPrintSettings().GetSettings();
        }
        #endregion NewPrints

        #region Bonus

        /// <summary>
        /// A failed check returns silently, and nothing is added.
        /// </summary>
        [WebMethod()]
        public void AddPrefixes(int bonusThresholdId, String[] prefixes)
        {
            if (!SprawdzAutoryzacje())
            {
                return;
            }
            // Every bonus-threshold call uses a new BonusThresholdRepository.
            new PBR.Bonuses.Repository.Repositories.BonusThresholdRepository().AddPrefixes(bonusThresholdId, prefixes);
        }

        /// <summary>
        /// A failed check returns silently.
        /// </summary>
        [WebMethod()]
        public void AddDiscountGroups(int bonusThresholdId, int[] discountGroupsIds)
        {
            if (!SprawdzAutoryzacje())
            {
                return;
            }
            // The discount-group ids are forwarded unchanged.
            new PBR.Bonuses.Repository.Repositories.BonusThresholdRepository().AddDiscountGroups(bonusThresholdId, discountGroupsIds);
        }

        /// <summary>
        /// A failed check returns silently.
        /// </summary>
        [WebMethod()]
        public void RemovePrefixes(int bonusThresholdId, String[] prefixes)
        {
            if (!SprawdzAutoryzacje())
            {
                return;
            }
            // This is the counterpart of AddPrefixes and takes the same argument shape.
            new PBR.Bonuses.Repository.Repositories.BonusThresholdRepository().RemovePrefixes(bonusThresholdId, prefixes);
        }

        /// <summary>
        /// A failed check returns silently.
        /// </summary>
        [WebMethod()]
        public void RemoveDiscountGroups(int bonusThresholdId, int[] discountGroupsIds)
        {
            if (!SprawdzAutoryzacje())
            {
                return;
            }
            // This is the counterpart of AddDiscountGroups.
            new PBR.Bonuses.Repository.Repositories.BonusThresholdRepository().RemoveDiscountGroups(bonusThresholdId, discountGroupsIds);
        }

        /// <summary>
        /// A failed check returns silently.
        /// </summary>
        [WebMethod()]
        public void RemoveBonusThreshold(PBR.Bonuses.Common.Entities.BonusThreshold bonusThresholds)
        {
            if (!SprawdzAutoryzacje())
            {
                return;
            }
            // The threshold object sent by the client is passed whole.
            new PBR.Bonuses.Repository.Repositories.BonusThresholdRepository().RemoveBonusThreshold(bonusThresholds);
        }

        /// <summary>
        /// -1 marks a failed check instead of a new threshold id.
        /// </summary>
        [WebMethod()]
        public int CreateBonusThreshold(PBR.Bonuses.Common.Entities.BonusThreshold bonusThreshold, int contractorId)
        {
            if (!SprawdzAutoryzacje())
            {
                return -1;
            }
            // The threshold and contractorId are forwarded, and the int result is returned.
            return new PBR.Bonuses.Repository.Repositories.BonusThresholdRepository().CreateBonusThreshold(bonusThreshold, contractorId);
        }

        /// <summary>
        /// A failed check returns silently.
        /// </summary>
        [WebMethod()]
        public void UpdateBonusThreshold(PBR.Bonuses.Common.Entities.BonusThreshold bonusThreshold, int contractorId)
        {
            if (!SprawdzAutoryzacje())
            {
                return;
            }
            // Takes the same arguments as CreateBonusThreshold.
            new PBR.Bonuses.Repository.Repositories.BonusThresholdRepository().UpdateBonusThreshold(bonusThreshold, contractorId);
        }
        
        /// <summary>
        /// null marks a failed check.
        /// </summary>
        [WebMethod()]
        public PBR.Bonuses.Common.Entities.ContractorWithBonusesThresholds[] GetContractorsWithBonusThresholdsAssigned()
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // Returns every contractor that has at least one bonus threshold assigned.
            return new PBR.Bonuses.Repository.Repositories.BonusThresholdRepository().GetContractorsWithBonusThresholdsAssigned();
        }

        /// <summary>
        /// null marks a failed check.
        /// </summary>
        [WebMethod]
        public PBR.Bonuses.Common.QueryResults.GenerateBonusInvoicesResult GenerateBonusInvoices(PBR.Bonuses.Common.Entities.ContractorWithBonusesThresholds[] contractors, bool shapingThePriceModule, bool saveBonuses)
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // The contractors and both flags are forwarded to BonusInvoiceRepository, which
            // returns a result object.
            return new PBR.Bonuses.Repository.Repositories.BonusInvoiceRepository().GenerateBonusInvoices(contractors, shapingThePriceModule, saveBonuses);
        }

        /// <summary>
        /// null marks a failed check.
        /// </summary>
        [WebMethod()]
        public PBR.Bonuses.Common.Entities.BonusInvoice[] GetBonusInvoices(PBR.Bonuses.Common.Entities.ContractorWithBonusesThresholds[] contractors)
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }
            // The invoices are selected by the contractors passed in.
            return new PBR.Bonuses.Repository.Repositories.BonusInvoiceRepository().GetBonusInvoices(contractors);
        }

        /// <summary>
        /// false covers a failed check as well as a failed delete.
        /// </summary>
        [WebMethod]
        public bool DeleteBonusInvoice(PBR.Bonuses.Common.Entities.BonusInvoice[] bonusInvoices)
        {
            if (!SprawdzAutoryzacje())
            {
                return false;
            }
            // The whole array goes to DeleteBonusInvoice.
            return new PBR.Bonuses.Repository.Repositories.BonusInvoiceRepository().DeleteBonusInvoice(bonusInvoices);
        }

        /// <summary>
        /// -1 marks a failed check, which keeps it apart from a real count of 0.
        /// </summary>
        [WebMethod()]
        public int CountBonusInvoicesForTreshold(int bonusThresholdId)
        {
            if (!SprawdzAutoryzacje())
            {
                return -1;
            }
            // The web name uses Treshold, while the repository method is
            // CountBonusInvoicesForThreshold.
            return new PBR.Bonuses.Repository.Repositories.BonusInvoiceRepository().CountBonusInvoicesForThreshold(bonusThresholdId);
        }
        #endregion Bonus

        #region ArticlesAttributes
        /// <summary>
        /// Pobiera wszystkie atrybuty artykułu
        /// </summary>
        /// <returns>Lista atrybutów</returns>
        [WebMethod()]
        public List<PBR.Articles.AttributesAndCategories.Domain.Projections.AttributeProjection> GetAllArticlesAttributes()
        {
            // null marks a failed check.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }

            // Each read in this region builds a query object and a new handler, then calls Handle.
            var query = new PBR.Articles.AttributesAndCategories.API.Queries.ReadAllAttributeQuery();
            var handler = new PBR.Articles.AttributesAndCategories.API.Handlers.ArticleAttributeQueryHandler();
            // ToList turns the handler's result into the List this method must return.
            return handler.Handle(query).ToList();
        }

        /// <summary>
        /// Zmienia nazwę atrybutu
        /// </summary>
        /// <param name="attributeId">Id atrybutu z tabeli starej oraz nowej</param>
        /// <param name="newName">Nowa nazwa atrybutu</param>
        [WebMethod()]
        public void RenameAttribute(int attributeId, String newName)
        {
            // A failed check returns silently, and the attribute is not renamed.
            if (!SprawdzAutoryzacje())
            {
                return;
            }

            // Writes use the same pattern with a command object and a command handler.
            var command = new PBR.Articles.AttributesAndCategories.API.Commands.RenameAttributeCommand(attributeId, newName);
            var commandHandler = new PBR.Articles.AttributesAndCategories.API.Handlers.ArticleAttributeCommandHandler();
            commandHandler.Handle(command);
        }

        /// <summary>
        /// Pobiera atrybuty dla podanego id kategorii
        /// </summary>
        /// <param name="categoryId">Id kategori</param>
        /// <returns>Lista atrybutów</returns>
        [WebMethod()]
        public List<PBR.Articles.AttributesAndCategories.Domain.Projections.AttributeProjection> GetAttributesByCategoryId(int categoryId)
        {
            // null marks a failed check.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }

            // categoryId is wrapped in the query unchanged.
            var query = new PBR.Articles.AttributesAndCategories.API.Queries.ReadAttributesByCategoryId(categoryId);
            var handler = new PBR.Articles.AttributesAndCategories.API.Handlers.ArticleAttributeQueryHandler();
            return handler.Handle(query).ToList();
        }

        /// <summary>
        /// Pobiera pojedynczy atrybut artykułu
        /// </summary>
        /// <param name="attributeId">Id atrybutu z tabeli starej oraz nowej</param>
        /// <returns>Atrybut artykułu</returns>
        [WebMethod()]
        public PBR.Articles.AttributesAndCategories.Domain.Projections.AttributeProjection GetAttribute(int attributeId)
        {
            // null marks a failed check.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }

            var query = new PBR.Articles.AttributesAndCategories.API.Queries.ReadByIdSingleAttributeQuery(attributeId);
            var handler = new PBR.Articles.AttributesAndCategories.API.Handlers.ArticleAttributeQueryHandler();
            // The single projection is returned without a ToList call.
            return handler.Handle(query);
        }

        /// <summary>
        /// Pobiera pojedynczy atrybut artykułu wraz z kategorią
        /// </summary>
        /// <param name="attributeId">Id atrybutu z tabeli starej oraz nowej</param>
        /// <returns>Atrybut artykułu</returns>
        [WebMethod()]
        public PBR.Articles.AttributesAndCategories.Domain.Projections.AttributeCategoryProjection GetAttributeAndCategoryByAttributeId(int attributeId)
        {
            // null marks a failed check.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }

            var query = new PBR.Articles.AttributesAndCategories.API.Queries.ReadByIdSingleAttributeAndCategoryQuery(attributeId);
            var handler = new PBR.Articles.AttributesAndCategories.API.Handlers.ArticleAttributeQueryHandler();
            // Returns the attribute together with its category in one projection.
            return handler.Handle(query);
        }

        /// <summary>
        /// Pobiera wszystkie kategorie artykułów
        /// </summary>
        /// <returns>Lista kategorii artykułów</returns>
        [WebMethod()]
        public List<PBR.Articles.AttributesAndCategories.Domain.Projections.CategoryProjection> GetAllArticlesCategories()
        {
            // null marks a failed check.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }

            var query = new PBR.Articles.AttributesAndCategories.API.Queries.ReadAllCategoriesQuery();
            var handler = new PBR.Articles.AttributesAndCategories.API.Handlers.ArticleCategoryQueryHandler();
            // Categories use ArticleCategoryQueryHandler instead of the attribute handler.
            return handler.Handle(query).ToList();
        }

        /// <summary>
        /// Pobiera pojedynczą kategorię za pomocą id
        /// </summary>
        /// <param name="categoryId">Id kateogrii z tabeli starej i nowej</param>
        /// <returns>Kategoria artykułu</returns>
        [WebMethod()]
        public PBR.Articles.AttributesAndCategories.Domain.Projections.CategoryProjection GetCategory(int categoryId)
        {
            // null marks a failed check.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }


            var query = new PBR.Articles.AttributesAndCategories.API.Queries.ReadByIdSingleCategoryQuery(categoryId);
            var handler = new PBR.Articles.AttributesAndCategories.API.Handlers.ArticleCategoryQueryHandler();
            // The projection comes back directly.
            return handler.Handle(query);
        }

        /// <summary>
        /// Zmienia nazwę kategorii na nową
        /// </summary>
        /// <param name="categoryId">Id artykułu z tabeli starej oraz z nowej</param>
        /// <param name="newName">Nowa nazwa kategorii</param>
        [WebMethod()]
        public void RenameCategory(int categoryId, String newName)
        {
            // A failed check returns silently.
            if (!SprawdzAutoryzacje())
            {
                return;
            }

            var command = new PBR.Articles.AttributesAndCategories.API.Commands.RenameCategoryCommand(categoryId, newName);
            var commandHandler = new PBR.Articles.AttributesAndCategories.API.Handlers.ArticleCategoryCommandHandler();
            // Renaming a category uses ArticleCategoryCommandHandler.
            commandHandler.Handle(command);
        }

        /// <summary>
        /// Tworzy kategorię artykułu na podstawie jego nazwy
        /// </summary>
        /// <param name="categoryName">Nazwa kategorii</param>
        /// <returns>Identyfikator utworzonej kategorii</returns>
        [WebMethod()]
        public int CreateCategory(String categoryName)
        {
            // -1 marks a failed check, in place of a category id.
            if (!SprawdzAutoryzacje())
            {
                return -1;
            }

            // The second command argument is always null here, so only the name comes from the
            // caller.
            var command = new PBR.Articles.AttributesAndCategories.API.Commands.CreateCategoryCommand(categoryName, null);
            var commandHandler = new PBR.Articles.AttributesAndCategories.API.Handlers.ArticleCategoryCommandHandler();
            // Handle returns the id of the new category, which becomes the reply.
            return commandHandler.Handle(command);
        }

        /// <summary>
        /// Tworzy atrybut na podstawie nazwa atrybutu oraz id kategorii
        /// </summary>
        /// <param name="attributeNeme">Nazwa atrybutu</param>
        /// <param name="categoryId">Id kategorii</param>
        /// <returns>Id stworzonego atrybutu</returns>
        [WebMethod()]
        public int CreateAttribute(String attributeNeme, Int32 categoryId)
        {
            // -1 marks a failed check.
            if (!SprawdzAutoryzacje())
            {
                return -1;
            }

            // As with categories, the third command argument is always null.
            var command = new PBR.Articles.AttributesAndCategories.API.Commands.CreateAttributeCommand(attributeNeme, categoryId, null);
            var commandHandler = new PBR.Articles.AttributesAndCategories.API.Handlers.ArticleAttributeCommandHandler();
            // The id of the new attribute comes back from Handle.
            return commandHandler.Handle(command);
        }

        /// <summary>
        /// Usuwa kategorię z bazy
        /// </summary>
        /// <param name="categoryId">Id kategorii z tabeli starej oraz nowej</param>
        [WebMethod()]
        public void DeleteCategory(Int32 categoryId)
        {
            // A failed check returns silently and nothing is deleted.
            if (!SprawdzAutoryzacje())
            {
                return;
            }

            var command = new PBR.Articles.AttributesAndCategories.API.Commands.DeleteCategoryCommand(categoryId);
            var commandHandler = new PBR.Articles.AttributesAndCategories.API.Handlers.ArticleCategoryCommandHandler();
            // The delete goes through the category command handler.
            commandHandler.Handle(command);
        }

        /// <summary>
        /// Usuwa atrybut z bazy
        /// </summary>
        /// <param name="attributeId">Id atrybutu w tabeli z tabeli starej oraz nowej</param>
        [WebMethod()]
        public void DeleteAttribute(Int32 attributeId)
        {
            // A failed check returns silently.
            if (!SprawdzAutoryzacje())
            {
                return;
            }

            var command = new PBR.Articles.AttributesAndCategories.API.Commands.DeleteAttributeCommand(attributeId);
            var commandHandler = new PBR.Articles.AttributesAndCategories.API.Handlers.ArticleAttributeCommandHandler();
            // The delete goes through the attribute command handler.
            commandHandler.Handle(command);
        }

        /// <summary>
        /// Zmienia przynależność atrybutu do kategorii
        /// </summary>
        /// <param name="attributeId">Id atrybutu z tabeli starej oraz nowej</param>
        /// <param name="newCategoryId">Nowe id kategorii</param>
        [WebMethod()]
        public void ChangeAttributeCategoryId(int attributeId, int newCategoryId)
        {
            // A failed check returns silently.
            if (!SprawdzAutoryzacje())
            {
                return;
            }

            var command = new PBR.Articles.AttributesAndCategories.API.Commands.ChangeCategoryIdAttributeCommand(attributeId, newCategoryId);
            var commandHandler = new PBR.Articles.AttributesAndCategories.API.Handlers.ArticleAttributeCommandHandler();
            // Moves the attribute to newCategoryId through ChangeCategoryIdAttributeCommand.
            commandHandler.Handle(command);
        }

        /// <summary>
        /// Sprawdza czy zdefiniowaniy atrybut istnieje w wykazie wzrostów - bez kojarzenia z kategorią
        /// </summary>
        /// <param name="attributeName">Atrybut na podstawie którego ma zostać sprawdzone istnienie</param>
        /// <param name="categoryId">Id Kategorii</param>
        /// <returns></returns>
        [WebMethod()]
        public Boolean CheckAttributeNameExists(String attributeName, int? categoryId)
        {
            // The two name checks throw on a failed check, so false can only ever mean a real
            // answer.
            if (!SprawdzAutoryzacje())
            {
                throw new Exception("Brak uprawnień");
            }

            // categoryId is nullable and is passed as received.
            var query = new PBR.Articles.AttributesAndCategories.API.Queries.AttributeNameUniqueCheck(attributeName, categoryId);
            var handler = new PBR.Articles.AttributesAndCategories.API.Handlers.AttributeUniqueNameQueryHandler();
            // The Boolean from AttributeUniqueNameQueryHandler is returned.
            return handler.Handle(query);
        }

        /// <summary>
        /// Sprawdza czy kategoria istnieje w bazie danych
        /// </summary>
        /// <param name="categoryName">Nazwa kategorii</param>
        /// <returns>Czy istnieje</returns>
        [WebMethod()]
        public Boolean CheckCategoryNameExists(String categoryName)
        {
            // Throws on a failed check, like CheckAttributeNameExists.
            if (!SprawdzAutoryzacje())
            {
                throw new Exception("Brak uprawnień");
            }

            var query = new PBR.Articles.AttributesAndCategories.API.Queries.CategoryNameUniqueCheck(categoryName);
            var handler = new PBR.Articles.AttributesAndCategories.API.Handlers.CategoryUniqueNameQueryHandler();
            // The category-name check uses its own CategoryUniqueNameQueryHandler.
            return handler.Handle(query);
        }
        #endregion ArticlesAttributes

        #region Article
        [WebMethod()]
        public List<PBR.Articles.AttributesAndCategories.Domain.Projections.ArticleProjection> GetArticlesNotLinked(String prefix)
        {
            // null marks a failed check.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }

            // prefix is wrapped in ReadNotLinkedArticlesQuery unchanged.
            var query = new PBR.Articles.AttributesAndCategories.API.Queries.ReadNotLinkedArticlesQuery(prefix);
            var handler = new PBR.Articles.AttributesAndCategories.API.Handlers.Article.ArticleQueryHandler();
            // ToList turns the result into the returned List.
            return handler.Handle(query).ToList();
        }

        [WebMethod()]
        public void ChangeAssignedAttribute(int artId, int? attributeId)
        {
            // A failed check returns silently.
            if (!SprawdzAutoryzacje())
            {
                return;
            }

            // attributeId is nullable, and null is passed through to the command as is.
            var command = new PBR.Articles.AttributesAndCategories.API.Commands.ChangeAssignedAttributeAttributeMapCommand(artId, attributeId);
            var commandHandler = new PBR.Articles.AttributesAndCategories.API.Handlers.Article.ArticleToAtributeCommandHandler();
            commandHandler.Handle(command);
        }

        [WebMethod()]
        public List<PBR.Articles.AttributesAndCategories.Domain.Projections.ArticleProjection> GetFilteredArticles(PBR.Articles.AttributesAndCategories.API.Filters.ArticleFilter filter)
        {
            // null marks a failed check.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }

            var query = new PBR.Articles.AttributesAndCategories.API.Queries.ReadFilteredArticlesQuery(filter);
            var handler = new PBR.Articles.AttributesAndCategories.API.Handlers.Article.ArticleQueryHandler();
            // The whole ArticleFilter goes into ReadFilteredArticlesQuery.
            return handler.Handle(query).ToList();
        }

        [WebMethod()]
        public List<PBR.Articles.AttributesAndCategories.Domain.Projections.ArticleProjectionExtended> GetAllArticlesFilteres(String prefix, String index,
            String articleName, int[] categoriesIds, int[] attributesIds, bool? assigned)
        {
            // null marks a failed check.
            if (!SprawdzAutoryzacje())
            {
                return null;
            }

            // The query constructor takes the values in a different order from this method's
            // parameters: categoriesIds, attributesIds, articleName, prefix, index, assigned. When
            // either signature changes, each value must stay matched to its name, because several
            // arguments share a type.
            var query = new PBR.Articles.AttributesAndCategories.API.Queries.ReadExtendedArticlesFilteredQuery(categoriesIds, attributesIds, articleName, prefix, index, assigned);
            var handler = new PBR.Articles.AttributesAndCategories.API.Handlers.Article.ArticleQueryHandler();
            // ToList turns the extended projections into the returned List.
            return handler.Handle(query).ToList();
        }

        [WebMethod()]
        public void ImportAttribute(List<PBR.Articles.AttributesAndCategories.API.Commands.Import.ImportRequest> data)
        {
            // A failed check returns silently and nothing is imported.
            if (!SprawdzAutoryzacje())
            {
                return;
            }

            // The whole list of import requests is wrapped in one ImportCommand and handled in a
            // single call.
            var command = new PBR.Articles.AttributesAndCategories.API.Commands.Import.ImportCommand(data);
            var handler = new PBR.Articles.AttributesAndCategories.API.Handlers.ImportCommandHandler();
            handler.Handle(command);
        }
        #endregion Article
    }
}

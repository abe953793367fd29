/*
 * Exposes document, tax-free, material-movement and numbering operations as ASMX web methods, each
 * a thin gate in front of a service object. Almost every method first calls the inherited
 * SprawdzAutoryzacje. When that check fails, the method returns a refusal value chosen by its
 * return type: null, false, -1, an empty array, an empty string, DateTime.MinValue, or a thrown
 * exception. Otherwise it builds a fresh SVDokument, SVTaxFree, SVEkspertis, DownloadLogRepository
 * or MaterialMovment* instance and returns that object's result unchanged. The class keeps no
 * fields, so nothing passes between calls here, and any required ordering, such as taking and
 * releasing a document lock, is left to the client. A few methods turn their result into JSON text
 * themselves, and ZapiszNowyDokumentMM alone wraps failures in a Result object.
 */
using System;
using System.Security.Authentication;
using System.Web.Script.Serialization;
using System.Web.Script.Services;
using System.Web.Services;
using SelroTro.MotoCls;
using SelroTro.MotoCls.PriorytetyWz;
using SelroTro.MotoDB;
using SelroTro.MotoDB.AutoWzd;
using SelroTro.MotoDB.Documents.Commands;
using SelroTro.MotoDB.MaterialMovment;
using SelroTro.MotoDB.WSAPI.Models;
using SelroTro.MotoDB.WSAPI.Repositories;
using SelroTro.Ogolne.Dto;
using SelroTro.Ogolne.Dto.Dokument;
using SelroTro.Ogolne.Dto.Generics;
using SelroTro.Ogolne.Models.Documents;

namespace SelroTro.ProfiBiznesWS
{
    /// <summary>
    /// Derives from WSBazowy, which supplies SprawdzAutoryzacje. The WebService attribute sets the
    /// XML namespace written into the WSDL, so changing it changes the contract that existing
    /// clients were built against.
    /// </summary>
    [WebService(Namespace = "http://selrotro.example/")]
    public class WSDokument : WSBazowy
    {
        /// <summary>
        /// Returns null rather than an empty array when the check fails. On success, the date range
        /// and the branch, depot and article ids go to SVDokument.GeDocumentTurnoverInfos in the
        /// order they are declared.
        /// </summary>
        [WebMethod]
        public DocumentTurnoverInfoDto[] GetDocumentTurnoverInfos(DateTime fromDate, DateTime toDate, int branchId, int depotId, int articleId)
        {
            // This gate runs before any service object is built, so a refused call creates no
            // SVDokument and reaches no data.
            if (!SprawdzAutoryzacje())
                return null;

            // A new SVDokument is created for this request and dropped after the call, so nothing
            // is cached from one call to the next at this layer.
            return new SVDokument().GeDocumentTurnoverInfos(fromDate, toDate, branchId, depotId, articleId);
        }

        /// <summary>
        /// Has the same twelve parameters as ZwrocDokumentyAnalizaRotacji and forwards them in the
        /// same order. The two methods differ only in which SVDokument method builds the DataTable.
        /// </summary>
        [WebMethod]
        public System.Data.DataTable ZwrocDokumentyArt(int idArt, string rodzajMag, string rodzajSp, string rodzajKor, int nrMag,
                                                       int filia_id, DateTime dataOd, DateTime dataDo, string status, int nr_obslugi,
                                                       bool skasowane_poz, bool ceny_zakupu)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return new SVDokument().ZwrocDokumentyArt(idArt, rodzajMag, rodzajSp, rodzajKor, nrMag, filia_id, dataOd, dataDo, status, nr_obslugi, skasowane_poz, ceny_zakupu);
        }

        /// <summary>
        /// Forwards the document number unchanged to SVDokument.PobierzIdDokumentuFKZ and returns
        /// the Int32 it produces as is.
        /// </summary>
        [WebMethod]
        public Int32 PobierzIdDokumentuFKZ(string numerDokumentu)
        {
            return new SVDokument().PobierzIdDokumentuFKZ(numerDokumentu);
        }

        /// <summary>
        /// Shares its signature with ZwrocDokumentyArt, but each method forwards its arguments by
        /// position on its own. A parameter added to one is therefore not picked up by the other.
        /// </summary>
        [WebMethod]
        public System.Data.DataTable ZwrocDokumentyAnalizaRotacji(int idArt, string rodzajMag, string rodzajSp, string rodzajKor, int nrMag,
                                                                  int filia_id, DateTime dataOd, DateTime dataDo, string status, int nr_obslugi,
                                                                  bool skasowane_poz, bool ceny_zakupu)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return new SVDokument().ZwrocDokumentyAnalizaRotacji(idArt, rodzajMag, rodzajSp, rodzajKor, nrMag, filia_id, dataOd, dataDo, status, nr_obslugi, skasowane_poz, ceny_zakupu);
        }

        /// <summary>
        /// Zwraca pozycje z faktury sprzedazowej
        /// </summary>
        /// <param name="idDok">Id dokumentu fk</param>
        /// <param name="pref">domyslna stawka podatku lub "F" dla faktury proforma. Moze byc rowniez "R" wtedy pokazane zostana tez PZ</param>
        /// <param name="data">Data obrotow</param>
        /// <returns></returns>
        [WebMethod]
        public String[] ZwrocPozycjeDokumentuRaportPrefiksObroty(int idDok, string pref, DateTime data)
        {
            // A failed check gives null, so the caller receives no array at all rather than an
            // empty one. Otherwise pref and data pass to SVDokument exactly as sent.
            if (!SprawdzAutoryzacje())
                return null;

            return new SVDokument().ZwrocPozycjeDokumentuRaportPrefiksObroty(idDok, pref, data);
        }

        /// <summary>
        /// The rodzaj and podtyp strings and dok_id are passed through without checks at this
        /// layer. The string array returned is built entirely by SVDokument.
        /// </summary>
        [WebMethod]
        public String[] ZaladujDokumentySpMagKorektyDlaFA(string rodzaj, string podtyp, int dok_id)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return new SVDokument().ZaladujDokumentySpMagKorektyDlaFA(rodzaj, podtyp, dok_id);
        }

        /// <summary>
        /// Forwards all fifteen filter and paging arguments by position. No range check is applied
        /// to gora_dol or rozmiar here, so a zero or negative rozmiar reaches SVDokument as sent.
        /// </summary>
        [WebMethod]
        public String[] ZaladujDokumentySpMag(Int32 kontr_id, string rodzaj, string podtyp, Int32 dok_id, Boolean gora_dol,
                                              Int32 rozmiar, string status, string docelowo, int filia_id, DateTime data_od,
            DateTime data_do, Int32 sort_kontr, string filtr_uwagi, Int32 uzytkownik_id, Boolean ukryjSystemowe)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return new SVDokument().ZaladujDokumentySpMag(kontr_id, rodzaj, podtyp, dok_id, gora_dol, rozmiar, status, docelowo,
                                                          filia_id, data_od, data_do, sort_kontr, filtr_uwagi, uzytkownik_id, ukryjSystemowe);
        }

        /// <summary>
        /// Single-document counterpart of ZaladujDokumentySpMag: it returns one string instead of
        /// an array, and null on a failed check.
        /// </summary>
        [WebMethod]
        public String ZaladujDokumentSpMag(Int32 dok_id, string rodzaj, string podtyp, int filia_id, Int32 sort_kontr, string filtr_uwagi, Int32 uzytkownik_id, Boolean ukryjSystemowe)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return new SVDokument().ZaladujDokumentSpMag(dok_id, rodzaj, podtyp, filia_id, sort_kontr, filtr_uwagi, uzytkownik_id, ukryjSystemowe);
        }

        /// <summary>
        /// Takes a free-text filtr first and otherwise the filters of ZaladujDokumentySpMag, minus
        /// dok_id, gora_dol and sort_kontr. Everything is forwarded in declaration order.
        /// </summary>
        [WebMethod]
        public String[] ZaladujDokumentSpMagKlawisz(String filtr, Int32 kontr_id, string rodzaj, string podtyp, Int32 rozmiar, string status,
                                String docelowo, int filia_id, DateTime data_od, DateTime data_do, String filtr_uwagi, Int32 uzytkownik_id, Boolean ukryjSystemowe)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return new SVDokument().ZaladujDokumentSpMagKlawisz(filtr, kontr_id, rodzaj, podtyp, rozmiar, status, docelowo,
                                                                filia_id, data_od, data_do, filtr_uwagi, uzytkownik_id, ukryjSystemowe);
        }

        /// <summary>
        /// Same argument list as ZaladujDokumentySpMag without the gora_dol flag, with dok_id
        /// leading. The remaining arguments keep their relative order when passed to
        /// SVDokument.ZaladujDokumentySpMag_Id.
        /// </summary>
        [WebMethod]
        public String[] ZaladujDokumentSpMag_Id(Int32 dok_id, Int32 kontr_id, string rodzaj, string podtyp, Int32 rozmiar, string status,
                                                string docelowo, int filia_id, DateTime data_od, DateTime data_do, Int32 sort_kontr, String filtr_uwagi, Int32 uzytkownik_id, Boolean ukryjSystemowe)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return new SVDokument().ZaladujDokumentSpMag_Id(dok_id, kontr_id, rodzaj, podtyp, rozmiar, status, docelowo, filia_id, data_od, data_do, sort_kontr, filtr_uwagi, uzytkownik_id, ukryjSystemowe);
        }

        /// <summary>
        /// Zaladowanie pozycji na wskazany dokument
        /// </summary>
        /// <param name="dok_id">Identyfikator dokumentu (WZ, RW, FK, FKP)</param>
        /// <param name="rodzaj">Jak wyzej rodzaj dokumentu</param>
        /// <param name="dok_sprzedazy">Klasa faktury sprzedazowej - jezeli potrzeba przypisac pozycjom</param>
        /// <returns></returns>
        [WebMethod]
        public System.Data.DataTable ZaladujPozycjeDokumentu(Int32 dok_id, string rodzaj, string dok_sprzedazy)
        {
            // dok_sprzedazy is forwarded untouched, whether it is empty, null or a class value.
            // How each case is treated is decided inside SVDokument, not here.
            if (!SprawdzAutoryzacje())
                return null;

            return new SVDokument().ZaladujPozycjeDokumentu(dok_id, rodzaj, dok_sprzedazy);
        }

        /// <summary>
        /// Zwraca dokumenty wz zatwierdzone od danego klienta.
        /// </summary>
        /// <param name="kontr_id"></param>
        /// <returns></returns>
        [WebMethod]
        public System.Data.DataTable ZaladujDokumentyWZKontrahenta(Int32[] kontr_id, Int32 obsluga_id)
        {
            // The web method name differs from the service method it calls, ZwrocDokumentyWZ. The
            // kontr_id array and obsluga_id reach SVDokument exactly as received, so a null or
            // empty array is not replaced at this layer.
            if (!SprawdzAutoryzacje())
                return null;

            return new SVDokument().ZwrocDokumentyWZ(kontr_id, obsluga_id);
        }

        /// <summary>
        /// Pobiera rezerwacje kontrahenta po kliknieciu Dokumenty klienta - zakladka Rezerwacje
        /// </summary>
        /// <param name="kontr_id"></param>
        /// <returns></returns>
        [WebMethod]
        public System.Data.DataTable ZaladujRezerwacjeKontrahenta(Int32[] kontr_id, Int32 obsluga_id)
        {
            // Takes the same array-of-contractors shape as ZaladujDokumentyWZKontrahenta and
            // forwards it with obsluga_id as given.
            if (!SprawdzAutoryzacje())
                return null;

            return new SVDokument().ZaladujRezerwacjeKontrahenta(kontr_id, obsluga_id);
        }

        /// <summary>
        /// Zwraca numer dokumentu sprzedazowo magazynowego o ile posiada identyfikator zewnetrzny
        /// </summary>
        /// <param name="doksp_id"></param>
        /// <returns></returns>
        [WebMethod]
        public String[] ZwrocNumerDokumentuSpJezeliJestExternalId(Int32 doksp_id)
        {
            // Returns null on a failed check. Otherwise the array from SVDokument comes back
            // whatever its length, including empty.
            if (!SprawdzAutoryzacje())
                return null;

            return new SVDokument().ZwrocNumerDokumentuSpJezeliJestExternalId(doksp_id);
        }

        /// <summary>
        /// Zaladowanie naglowka dokumentu wz, fs, rw, c, fk, fkp, rk, lub m1, ParKP, pzj, ParGot, Zal
        /// </summary>
        /// <param name="dok_id"></param>
        /// <param name="rodzaj"></param>
        /// <returns></returns>
        [WebMethod]
        public System.Data.DataSet ZaladujNaglowekDokumentuSpMag_Id(Int32 dok_id, string rodzaj, out string numer_korygowanej)
        {
            // Assigned first because C# requires an out parameter to be set before the early
            // return below. On the success path, the SVDokument call assigns it again, so an empty
            // string means either a refused call or the value SVDokument chose.
            numer_korygowanej = "";

            if (!SprawdzAutoryzacje())
                return null;

            return new SVDokument().ZaladujNaglowekDokumentuSpMag_Id(dok_id, rodzaj, out numer_korygowanej);
        }

        /// <summary>
        /// Pobiera liste adnotacji dolaczonych do dokumentu
        /// </summary>
        /// <param name="dok_id">Identyfikator dokumentu</param>
        /// <param name="sp_mag">tryb: true dokument magazynowy, false dokument sprzedazowy</param>
        /// <returns></returns>
        [WebMethod]
        public System.Data.DataTable ZaladujAdnotacjeDokumentu(Int32 dok_id, Boolean sp_mag)
        {
            // Returns null instead of an empty table on a failed check. The sp_mag flag passes
            // unchanged, so the caller's value alone decides which document family SVDokument
            // reads.
            if (!SprawdzAutoryzacje())
                return null;

            return new SVDokument().ZaladujAdnotacjeDokumentu(dok_id, sp_mag);
        }


        /// <summary>
        /// Pobranie raportu wz w okre?lonych datach
        /// </summary>
        /// <param name="dataOd"></param>
        /// <param name="dataDo"></param>
        /// <returns></returns>
        [WebMethod]
        public System.Data.DataTable ZwrocWzRaport(DateTime dataOd, DateTime dataDo, int uzyt_id, char docelowo, Boolean tylko_wazne,
                                                   Int32 kontr_id, Boolean fiks, Int32[] filia, int? sprzedawca)
        {
            // The nullable sprzedawca and the filia array are forwarded without substitution, so a
            // null seller or a null branch list reaches SVDokument as is. docelowo is a single
            // char here, while several other methods take it as a string.
            if (!SprawdzAutoryzacje())
                return null;

            return new SVDokument().ZwrocWzRaport(dataOd, dataDo, uzyt_id, docelowo, tylko_wazne, kontr_id, fiks, filia, sprzedawca);
        }

        [WebMethod]
        public System.Data.DataTable ZwrocWzNiewydrukowaneRaport(DateTime dataOd, DateTime dataDo, int uzyt_id, char docelowo, Boolean tylko_wazne)
        {
            // Takes the first five arguments of ZwrocWzRaport, in the same order, without the
            // kontr_id, fiks, filia and sprzedawca filters.
            if (!SprawdzAutoryzacje())
                return null;

            return new SVDokument().ZwrocWzNiewydrukowaneRaport(dataOd, dataDo, uzyt_id, docelowo, tylko_wazne);
        }

        /// <summary>
        /// Zwraca tabele z numeracjami dokumentow
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public System.Data.DataTable ZwrocNumeracjeDokumenty()
        {
            // Takes no parameters. The whole numbering table comes from SVDokument, or the method
            // returns null when the check fails.
            if (!SprawdzAutoryzacje())
                return null;

            return new SVDokument().ZwrocNumeracjeDokumenty();
        }

        /// <summary>
        /// Edytuje numer dla dokumentu
        /// </summary>
        /// <param name="rodzaj">F - faktura, P - paragon, R - Rezerwacja, T - koszyk, A - korekta do faktury</param>
        /// <param name="format"></param>
        /// <param name="zerowanie"></param>
        /// <param name="numer"></param>
        /// <param name="domyslny"></param>
        /// <param name="num_id"></param>
        /// <returns></returns>
        [WebMethod]
        public Boolean EdytujNumeracjeDokumentu(char rodzaj, string format, char zerowanie, int numer, Boolean domyslny, int num_id)
        {
            // All six arguments, including the rodzaj and zerowanie chars, are forwarded by
            // position. A refused call returns false, the same value a failed edit from SVDokument
            // would give.
            if (!SprawdzAutoryzacje())
                return false;

            return new SVDokument().EdytujNumeracjeDokumentu(rodzaj, format, zerowanie, numer, domyslny, num_id);
        }

        /// <summary>
        /// Okresla czy wzduk, lub dokument spredazowy byl uprzednio czy wydrukowany czy nie.
        /// </summary>
        /// <param name="dok_id">Identyfikator dokumentu</param>
        /// <param name="mag_sp">parametr true w przypadku dok. magazynowego, false - dok. sprzedazowego</param>
        /// <param name="wydruk_niewydruk">Wartosc ustawiana w polu 'wydrukow'</param>
        /// <returns></returns>
        [WebMethod]
        public string ZmienStanWydrukuDok(Int32 dok_id, Boolean mag_sp, Boolean wydruk_niewydruk, Int32 uzyt_id, string stacja, string wydruk_zf, string rodzaj_wz, int filia_id)
        {
            // Calls the eight-argument ZmienStanWydrukuDok overload. ZmienStanWydrukuDokDrukPdf
            // reaches a nine-argument overload of the same name that also takes drukPdf.
            if (!SprawdzAutoryzacje())
                return null;

            return new SVDokument().ZmienStanWydrukuDok(dok_id, mag_sp, wydruk_niewydruk, uzyt_id, stacja, wydruk_zf, rodzaj_wz, filia_id);
        }

        /// <summary>
        /// Okresla czy wzduk, lub dokument spredazowy byl uprzednio czy wydrukowany czy nie.
        /// </summary>
        /// <param name="dok_id">Identyfikator dokumentu</param>
        /// <param name="mag_sp">parametr true w przypadku dok. magazynowego, false - dok. sprzedazowego</param>
        /// <param name="wydruk_niewydruk">Wartosc ustawiana w polu 'wydrukow'</param>
        /// <returns></returns>
        [WebMethod]
        public string ZmienStanWydrukuDokDrukPdf(Int32 dok_id, Boolean mag_sp, Boolean wydruk_niewydruk, Int32 uzyt_id, string stacja, string wydruk_zf, string rodzaj_wz, int filia_id, string drukPdf)
        {
            // Differs from ZmienStanWydrukuDok only by the trailing drukPdf, which picks the
            // SVDokument overload that has the extra parameter. Refusal returns null in both
            // methods.
            if (!SprawdzAutoryzacje())
                return null;

            return new SVDokument().ZmienStanWydrukuDok(dok_id, mag_sp, wydruk_niewydruk, uzyt_id, stacja, wydruk_zf, rodzaj_wz, filia_id, drukPdf);
        }

        /// <summary>
        /// Zwraca pozycje dokumentu wz - dzieki tej procedurze mozemy z zagranicy wydrukowac, dodrukowac wz, zwrocic pod. samych pozycji
        /// </summary>
        /// <param name="dokmag_id"></param>
        /// <param name="uzyt_id"></param>
        /// <param name="sposob_podsumowania"></param>
        /// <returns></returns>
        [WebMethod]
        public string WydrukujUtworzWZ(Int32 dokmag_id, Int32 uzyt_id, String stacja, int filia_id, Boolean drukuj_fizycznie_wz, string rodzaj_wydruku, Int32 sposob_podsumowania, out int dokmag_new)
        {
            // Set to -1 before the check so the out parameter has a value on the refusal path. A
            // refused call therefore returns a null string together with -1 in dokmag_new.
            dokmag_new = -1;
            if (!SprawdzAutoryzacje())
                return null;

            // On success, both the returned string and dokmag_new come from
            // SVDokument.WydrukujUtworzWZ, which overwrites the -1 set above.
            return new SVDokument().WydrukujUtworzWZ(dokmag_id, uzyt_id, stacja, filia_id, drukuj_fizycznie_wz, rodzaj_wydruku, sposob_podsumowania, out dokmag_new);
        }

        /// <summary>
        /// Aktualizuje nr przewozowy w dokumencie magazynowym
        /// </summary>
        /// <param name="dok_id"></param>
        /// <param name="numer_przewozowy"></param>
        /// <returns></returns>
        [WebMethod]
        public Boolean AktualizujNumerPrzewozowy(Int32 dok_id, String numer_przewozowy)
        {
            // numer_przewozowy goes through unchanged: it is not trimmed, its length is not
            // checked, and null is not replaced. A refused call returns false.
            if (!SprawdzAutoryzacje())
                return false;

            return new SVDokument().AktualizujNumerPrzewozowy(dok_id, numer_przewozowy);
        }

        /// <summary>
        /// Blokuje dokument do edycji przez wielu krotnie pracujacych uzytkownikow
        /// </summary>
        /// <param name="dok_id"></param>
        /// <param name="rodzaj"></param>
        /// <param name="uzyt_id"></param>
        /// <returns>Zwraca login uzytkownika, ktory edytowal dokument.Jezeli zwraca pusto oznacza ze dokument mozna edytowac.</returns>
        [WebMethod]
        public string ZablokujDokumentDoEdycji(Int32 dok_id, string rodzaj, Int32 uzyt_id)
        {
            // On a refused call this returns null, which is a different value from the empty
            // string the summary describes. A client comparing the result to an empty string
            // therefore sees a refusal as a non-empty result.
            if (!SprawdzAutoryzacje())
                return null;

            return new SVDokument().ZablokujDokumentDoEdycji(dok_id, rodzaj, uzyt_id);
        }

        /// <summary>
        /// Usuwanie blokady dokumentu
        /// </summary>
        /// <param name="dok_id"></param>
        /// <param name="rodzaj"></param>
        /// <param name="zaloguj"></param>
        /// <param name="uzyt_id"></param>
        [WebMethod]
        public void ZwolnijDokumentDoEdycji(Int32 dok_id, string rodzaj, Boolean zaloguj, Int32 uzyt_id)
        {
            // Being void, it gives the caller no result either way. On a failed check it returns
            // before any SVDokument is created.
            if (!SprawdzAutoryzacje())
                return;

            new SVDokument().ZwolnijDokumentDoEdycji(dok_id, rodzaj, zaloguj, uzyt_id);
        }

        /// <summary>
        /// Metoda uzywana m.in. podczas logowania do systemu sluzaca do sprawdzenia czy uzytkownik ma dostep do WS
        /// </summary>
        /// <returns></returns>

        [WebMethod]
        public Boolean SprawdzPolaczenie()
        {
            // Returns the check's own outcome, true or false, without building any service object.
            if (!SprawdzAutoryzacje())
                return false;
            else
                return true;
        }

        /// <summary>
        /// Modyfikacja dokumentu - interfejs WYMAGA BY UZYTKOWNIK ZAKONCZONY EDYCJI
        /// </summary>
        /// <param name="doksp_id"></param>
        /// <param name="skonto"></param>
        /// <param name="nr_sposobu_platnosci"></param>
        /// <param name="termin_platnosci"></param>
        /// <param name="uwagi"></param>
        /// <param name="drukowanie_uwag"></param>
        /// <param name="uzyt_id"></param>
        /// <returns>-1 gdy wystapil blad. 1 - jezeli modyfikacja sie powiodla</returns>
        [WebMethod]
        public int EdytujDokumentSp(Int32 doksp_id, decimal skonto, Int32 nr_sposobu_platnosci,
                                        DateTime termin_platnosci, string uwagi, char drukowanie_uwag, Int32 uzyt_id, int nr_faktora,
                                        int tytul_korekty_id, string nr_fak_dostawcy, DateTime data_transakcji,
                                        int sposob_podsumowania, char pomijany_rotacja, string tytul_korekty, string pochodzenie_korekty,
                                        Boolean usun_splaty, Boolean pominRozliczenia)
        {
            // A refused call returns -1, the same code the summary gives for an error, so refusal
            // and a failed edit share one value. All seventeen arguments, including the char
            // pomijany_rotacja and the flags usun_splaty and pominRozliczenia, are forwarded by
            // position.
            if (!SprawdzAutoryzacje())
                return -1;

            return new SVDokument().EdytujDokumentSp(doksp_id, skonto, nr_sposobu_platnosci, termin_platnosci, uwagi, drukowanie_uwag, uzyt_id,
                                                     nr_faktora, tytul_korekty_id, nr_fak_dostawcy, data_transakcji, sposob_podsumowania, pomijany_rotacja,
                                                     tytul_korekty, pochodzenie_korekty, usun_splaty, pominRozliczenia);
        }

        /// <summary>
        /// Funkcja sluzy tylko i wylacznie do edycji sposobu platnosci na metode platnosci w eksporcie sprzedazy.
        /// Wykorzystac ja w przypadku np problemu wystawienia/edycji faktury a koniecznei z niej korzystania.
        /// </summary>
        /// <param name="doksp_id">Id faktury</param>
        /// <param name="nr_sposobu_platnosci">Id sposobu platnosci</param>
        /// <returns></returns>
        [WebMethod]
        public Int32 EdytujSposobPlatnosciWDokumentSp(Int32 doksp_id, Int32 nr_sposobu_platnosci)
        {
            // Returns -1 on refusal. Otherwise the Int32 from
            // SVDokument.EdytujSposobPlatnosciWDokumentSp is returned unchanged.
            if (!SprawdzAutoryzacje())
                return -1;

            return new SVDokument().EdytujSposobPlatnosciWDokumentSp(doksp_id, nr_sposobu_platnosci);
        }

        /// <summary>
        /// Edycja naglowka dokumentu WZ. WYMAGA BY UZYTKOWNIK ZAKONCZONY EDYCJI
        /// </summary>
        /// <param name="dokmag_id">Identyfikator dokumentu WZ</param>
        /// <param name="uwagi">Uwagi z naglowka dokumentu WZ</param>
        /// <param name="drukowanie_uwag">Parametr okreslajacy widocznosc uwag na wydrukach</param>
        /// <param name="uzyt_id">Identyfikator uzytkownika dokonujacego edycji</param>
        /// <param name="docelowo">Klasa okreslajaca czy dokument byl przeznaczony do sprzedazy czy na stan serwisu - wazne dla statystyk</param>
        /// <param name="zbiorcze_wydanie">Parametr z okreslajacy czy WZ wchodz w sklad multiwydania</param>
        /// <returns></returns>
        [WebMethod]
        public Boolean EdytujDokumentWZ(Int32 dokmag_id, string uwagi, Char drukowanie_uwag, Int32 uzyt_id, string docelowo,
                                        Char zbiorcze_wydanie, string autoFA, string czy_wz_komisowa, Int32 priorytetId)
        {
            // czy_wz_komisowa arrives as a string, which selects the EdytujDokumentWZ overload
            // whose eighth argument is a string. That overload takes nine arguments in total.
            if (!SprawdzAutoryzacje())
                return false;

            return new SVDokument().EdytujDokumentWZ(dokmag_id, uwagi, drukowanie_uwag, uzyt_id, docelowo, zbiorcze_wydanie, autoFA, czy_wz_komisowa, priorytetId);
        }

        /// <summary>
        /// Edycja naglowka dokumentu WZ - rynek
        /// </summary>
        /// <param name="dokmag_id">Identyfikator dokumentu WZ</param>
        /// <param name="uwagi">Uwagi z naglowka dokumentu WZ</param>
        /// <param name="drukowanie_uwag">Parametr okreslajacy widocznosc uwag na wydrukach</param>
        /// <param name="uzyt_id">Identyfikator uzytkownika dokonujacego edycji</param>
        /// <param name="docelowo">Klasa okreslajaca czy dokument byl przeznaczony do sprzedazy czy na stan serwisu - wazne dla statystyk</param>
        /// <param name="zbiorcze_wydanie">Parametr z okreslajacy czy WZ wchodz w sklad multiwydania</param>
        /// <returns></returns>
        [WebMethod]
        public Boolean EdytujDokumentWZRynek(Int32 dokmag_id, string uwagi, Char drukowanie_uwag, Int32 uzyt_id, string docelowo,
                                             Char zbiorcze_wydanie, string autoFA, Boolean czyOdbiorOsobisty, Int32 priorytetId)
        {
            // Calls a different EdytujDokumentWZ overload than EdytujDokumentWZ does: the boolean
            // czyOdbiorOsobisty takes the place of the string, and the literal "B" is inserted
            // before priorytetId. Every call from this method therefore passes "B" in that slot,
            // ten arguments in all.
            if (!SprawdzAutoryzacje())
                return false;

            return new SVDokument().EdytujDokumentWZ(dokmag_id, uwagi, drukowanie_uwag, uzyt_id, docelowo, zbiorcze_wydanie, autoFA, czyOdbiorOsobisty, "B", priorytetId);
        }

        [WebMethod]
        public System.Data.DataTable ZwrocDokumentyPZDoZwrotu(int art_id, int kontr_id, int nr_mag, Boolean regeneracja, Boolean zwrotMM)
        {
            // regeneracja and zwrotMM are independent flags forwarded as given. Any combination,
            // including both true, reaches SVDokument.
            if (!SprawdzAutoryzacje())
                return null;

            return new SVDokument().ZwrocDokumentyPZDoZwrotu(art_id, kontr_id, nr_mag, regeneracja, zwrotMM);
        }

        [WebMethod]
        public System.Data.DataTable ZwrocDanePozycjiRegenerowanejDoZwrotu(Int32 pozreg_id)
        {
            // Takes one pozreg_id and returns SVDokument's table for it, or null on refusal.
            if (!SprawdzAutoryzacje())
                return null;

            return new SVDokument().ZwrocDanePozycjiRegenerowanejDoZwrotu(pozreg_id);
        }

        [WebMethod]
        public System.Data.DataTable ZaladujWZDoFakturowania(int kontr_id, string docelowo_in, int filia_id, string nipx)
        {
            // nipx is forwarded untouched alongside kontr_id, so both reach SVDokument. Any
            // precedence between them is decided there.
            if (!SprawdzAutoryzacje())
                return null;

            return new SVDokument().ZaladujWZDoFakturowania(kontr_id, docelowo_in, filia_id, nipx);
        }

        [WebMethod]
        public System.Data.DataTable ZaladujWZDNaRW(Int32 kontr_id, Int32 filia_id)
        {
            // Two integer filters, kontr_id and filia_id, are forwarded in that order. Refusal
            // gives null.
            if (!SprawdzAutoryzacje())
                return null;

            return new SVDokument().ZaladujWZDNaRW(kontr_id, filia_id);
        }

        [WebMethod]
        public System.Data.DataTable ZaladujNiewydrukowaneDokumentySp(Int32 kontr_id, string rodzaj, Int32 filia_id)
        {
            // rodzaj is a string passed through without validation at this layer, between kontr_id
            // and filia_id.
            if (!SprawdzAutoryzacje())
                return null;

            return new SVDokument().ZaladujNiewydrukowaneDokumentySp(kontr_id, rodzaj, filia_id);
        }

        [WebMethod]
        public decimal OdczytajSkontoZDokumentu(Int32 doksp_id)
        {
            // Returns -1 as a decimal, that is -1m, on refusal. Otherwise the decimal from
            // SVDokument.OdczytajSkontoZDokumentu is returned.
            if (!SprawdzAutoryzacje())
                return -1;

            return new SVDokument().OdczytajSkontoZDokumentu(doksp_id);
        }

        [WebMethod]
        public string[] OdczytajNrDokIExternalIdZDokumentu(Int32 dokmag_id)
        {
            // Returns an empty array rather than null on refusal, unlike most array-returning
            // methods here. A client can therefore test Length without a null check.
            if (!SprawdzAutoryzacje())
                return new string[0];

            return new SVDokument().OdczytajNrDokIExternalIdZDokumentu(dokmag_id);
        }

        [WebMethod]
        public string OdczytajDocelowoZDokumentuWZ(Int32 dokmag_id)
        {
            // Returns null on refusal. Otherwise the string is whatever
            // SVDokument.OdczytajDocelowoZDokumentuWZ gives for dokmag_id.
            if (!SprawdzAutoryzacje())
                return null;

            return new SVDokument().OdczytajDocelowoZDokumentuWZ(dokmag_id);
        }

        [WebMethod]
        public Result<MaterialMovementCreationInfo> ZapiszNowyDokumentMM(int dokMM_id_old,
                                                                         Int32 kontr_id,
                                                                         Int32 nr_waluty,
                                                                         decimal kurs,
                                                                         decimal netto,
                                                                         decimal vat,
                                                                         string uwagi,
                                                                         char drukowanie_uwag,
                                                                         Int32 uzyt_id,
                                                                         Int32 nr_magazynu_zrodlo,
                                                                         Int32 nr_magazynu_docel,
                                                                         decimal wartosc,
                                                                         Boolean w_przygotowaniu,
                                                                         Boolean wydrukWz,
                                                                         char wydanie_magazynowe,
                                                                         String stacja,
                                                                         Int32 filia_zr_id,
                                                                         Int32 filia_docel_id,
                                                                         Int32 sposob_podsumowania,
                                                                         Boolean reczny)
        {
            // Refusal is signalled by throwing AuthenticationException before the try block, so it
            // never becomes an error Result. ASMX sends an unhandled exception back to the client
            // as a SOAP fault.
            if (!SprawdzAutoryzacje())
                throw new AuthenticationException();

            // Any exception raised while MaterialMovmentBase saves the document is caught here and
            // reduced to its Message text. The exception type and stack trace are not included in
            // the response.
            try
            {
                // On success only Data is assigned. HasError and Error are not set here, so they
                // keep whatever values a new Result has.
                return new Result<MaterialMovementCreationInfo>
                {
                    Data = new MaterialMovmentBase().ZapiszNowyDokumentMM(dokMM_id_old,
                                                                          kontr_id,
                                                                          nr_waluty,
                                                                          kurs,
                                                                          netto,
                                                                          vat,
                                                                          uwagi,
                                                                          drukowanie_uwag,
                                                                          uzyt_id,
                                                                          nr_magazynu_zrodlo,
                                                                          nr_magazynu_docel,
                                                                          wartosc,
                                                                          w_przygotowaniu,
                                                                          wydrukWz,
                                                                          wydanie_magazynowe,
                                                                          stacja,
                                                                          filia_zr_id,
                                                                          filia_docel_id,
                                                                          sposob_podsumowania,
                                                                          reczny)
                };
            }
            catch (Exception e)
            {
                // Data is left unset in this branch, so a client should read HasError and Error
                // before relying on Data.
                return new Result<MaterialMovementCreationInfo>
                {
                    HasError = true,
                    Error = e.Message
                };
            }
        }

        [WebMethod]
        public void UsunDokumentMM(Int32 DokMM_id, Int32 uzyt_id)
        {
            // A void call: refusal and success both return nothing, and on refusal no
            // MaterialMovmentBase is created.
            if (!SprawdzAutoryzacje())
                return;

            new MaterialMovmentBase().UsunDokumentMM(DokMM_id, uzyt_id);
        }

        [WebMethod]
        public Int32 OdczytajNrMagazynuZDokumentu(Int32 dokmag_id)
        {
            // Returns -1 on refusal. Otherwise it returns SVDokument's
            // OdczytajNrMagazynuZDokumentu result for dokmag_id.
            if (!SprawdzAutoryzacje())
                return -1;

            return new SVDokument().OdczytajNrMagazynuZDokumentu(dokmag_id);
        }

        [WebMethod]
        public System.Data.DataTable ZaladujNaglowekDokumentu(int dok_id, Boolean mag_sp)
        {
            // Uses the same dok_id and mag_sp pair, in the same order, as
            // ZaladujNaglowekDokumentuPowiazanego. Both return null on refusal.
            if (!SprawdzAutoryzacje())
                return null;

            return new SVDokument().ZaladujNaglowekDokumentu(dok_id, mag_sp);
        }

        [WebMethod]
        public System.Data.DataTable ZaladujNaglowekDokumentuZbiorcza(int dok_id)
        {
            // Takes only dok_id and returns SVDokument's table, or null on refusal.
            if (!SprawdzAutoryzacje())
                return null;

            return new SVDokument().ZaladujNaglowekDokumentuZbiorcza(dok_id);
        }

        [WebMethod]
        public System.Data.DataTable ZaladujNaglowekDokumentuPowiazanego(int dok_id, Boolean mag_sp)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return new SVDokument().ZaladujNaglowekDokumentuPowiazanego(dok_id, mag_sp);
        }

        [WebMethod]
        public System.Data.DataSet ZwrocDokumentyPzMWz_DlaMM(Int32 doksp_id)
        {
            // Returns a DataSet, so the response can carry several tables at once. Refusal returns
            // null.
            if (!SprawdzAutoryzacje())
                return null;

            return new SVDokument().ZwrocDokumentyPzMWz_DlaMM(doksp_id);
        }

        [WebMethod]
        public System.Data.DataTable ZaladujPzKDlaKorekty(Int32 dok_id)
        {
            // Returns null on refusal. Otherwise the DataTable is the one
            // SVDokument.ZaladujPzKDlaKorekty builds for dok_id.
            if (!SprawdzAutoryzacje())
                return null;

            return new SVDokument().ZaladujPzKDlaKorekty(dok_id);
        }

        [WebMethod]
        public Boolean UsunKorektePrzygot(int doksp_id, int doksp_id_kor, int uzyt_id, int sposob_podsumowania, int filia_id)
        {
            // doksp_id and doksp_id_kor are passed in that order, followed by uzyt_id,
            // sposob_podsumowania and filia_id. Refusal returns false.
            if (!SprawdzAutoryzacje())
                return false;

            return new SVDokument().UsunKorektePrzygot(doksp_id, doksp_id_kor, uzyt_id, sposob_podsumowania, filia_id);
        }

        [WebMethod]
        public string UtworzFaktureDlaParagonu(Int32 doksp_id_par, Int32 uzyt_id, string stacja, Boolean kopia)
        {
            // The kopia flag is forwarded as given. The returned string comes from SVDokument, or
            // is null on refusal.
            if (!SprawdzAutoryzacje())
                return null;

            return new SVDokument().UtworzFaktureDlaParagonu(doksp_id_par, uzyt_id, stacja, kopia);
        }

        [WebMethod]
        public System.Data.DataTable ZaladujZablokowaneDokumenty()
        {
            // Takes no parameters and returns SVDokument's table of documents, or null on refusal.
            if (!SprawdzAutoryzacje())
                return null;

            return new SVDokument().ZaladujZablokowaneDokumenty();
        }

        [WebMethod]
        public Boolean ZmienKontrahentaDokumentu(int dok_id, string rodzaj, Boolean przelicz_ceny,
                                                 Int32 kontr_id, Int32 uzyt_id, Int32 sposob_podsumowania, Boolean kontrKasaPG)
        {
            // przelicz_ceny and kontrKasaPG are two separate flags. All seven arguments go through
            // by position to SVDokument.ZmienKontrahentaDokumentu.
            if (!SprawdzAutoryzacje())
                return false;

            return new SVDokument().ZmienKontrahentaDokumentu(dok_id, rodzaj, przelicz_ceny, kontr_id, uzyt_id, sposob_podsumowania, kontrKasaPG);
        }

        [WebMethod]
        public Boolean ZmienKontrahentaDokumentuPZ(Int32 dok_id, Int32 kontr_id, string kontr_skrot, string fiks, Int32 uzyt_id)
        {
            // kontr_skrot and fiks are strings passed alongside kontr_id without being checked
            // against it at this layer.
            if (!SprawdzAutoryzacje())
                return false;

            return new SVDokument().ZmienKontrahentaDokumentuPZ(dok_id, kontr_id, kontr_skrot, fiks, uzyt_id);
        }

        [WebMethod]
        public void WydrukujOryginal(int dok_id, string stacja, int filia_id, int znacz, string rodzaj, string rodzaj_wz, int uzyt_id, string drukPDF)
        {
            // A void method: refusal returns before SVDokument is created, and the caller gets no
            // result either way. drukPDF goes last, matching the order of the service method.
            if (!SprawdzAutoryzacje())
                return;

            new SVDokument().WydrukujOryginal(dok_id, stacja, filia_id, znacz, rodzaj, rodzaj_wz, uzyt_id, drukPDF);
        }

        [WebMethod]
        public Boolean DefiskalizujDokument(Int32 doksp_id, Int32 uzyt_id)
        {
            // Returns false on refusal. Otherwise it returns SVDokument.DefiskalizujDokument's
            // outcome for doksp_id and uzyt_id.
            if (!SprawdzAutoryzacje())
                return false;

            return new SVDokument().DefiskalizujDokument(doksp_id, uzyt_id);
        }

        [WebMethod]
        public Boolean ZapiszUwagi(Int32 doksp_id, string uwagi)
        {
            // uwagi is forwarded as passed, including empty text or null, to
            // SVDokument.ZapiszUwagi.
            if (!SprawdzAutoryzacje())
                return false;

            return new SVDokument().ZapiszUwagi(doksp_id, uwagi);
        }

        [WebMethod]
        public Boolean AktualizujTerminPlatnosci(Int32 dok_id, Boolean mag_sp, DateTime termin_platnosci, Int32 uzyt_id)
        {
            // mag_sp travels with dok_id, so one integer id can refer to either document family.
            // The due date and uzyt_id follow in that order.
            if (!SprawdzAutoryzacje())
                return false;

            return new SVDokument().AktualizujTerminPlatnosci(dok_id, mag_sp, termin_platnosci, uzyt_id);
        }

        [WebMethod]
        public Boolean ZapiszProforme(Int32 doksp_id, string uwagi, string drukowanie_uwag,
                                      decimal skonto, Int32 uzyt_id, Int32 filia_id, Int32 kontr_id, Int32 sposob_podsumowania)
        {
            // drukowanie_uwag is a string here, while EdytujDokumentSp and EdytujDokumentWZ take
            // it as a char. Callers must send the form this signature expects.
            if (!SprawdzAutoryzacje())
                return false;

            return new SVDokument().ZapiszProforme(doksp_id, uwagi, drukowanie_uwag, skonto, uzyt_id, filia_id, kontr_id, sposob_podsumowania);
        }

        [WebMethod]
        public Boolean SkasujProformePlus(Int32 doksp_id, Int32 uzyt_id)
        {
            // Returns false on refusal. Otherwise the result of SVDokument.SkasujProformePlus is
            // returned.
            if (!SprawdzAutoryzacje())
                return false;

            return new SVDokument().SkasujProformePlus(doksp_id, uzyt_id);
        }

        [WebMethod]
        public int UtworzNowyRejestrNumeracji()
        {
            // Returns -1 on refusal. A successful call returns the int from
            // SVDokument.UtworzNowyRejestrNumeracji.
            if (!SprawdzAutoryzacje())
                return -1;

            return new SVDokument().UtworzNowyRejestrNumeracji();
        }

        [WebMethod]
        public Boolean UsunRejestrNumeracji(int num_id)
        {
            // Returns false on refusal. num_id is forwarded to SVDokument.UsunRejestrNumeracji
            // unchanged.
            if (!SprawdzAutoryzacje())
                return false;

            return new SVDokument().UsunRejestrNumeracji(num_id);
        }

        [WebMethod]
        public int[] ZwrocDostepneRejestryNumeracji()
        {
            // Returns null on refusal instead of an empty int array.
            if (!SprawdzAutoryzacje())
                return null;

            return new SVDokument().ZwrocDostepneRejestryNumeracji();
        }

        [WebMethod]
        public Boolean EdytujDokumentPZ(Int32 dokpz_id,
                                        Int32 nr_sposobu_platnosci,
                                        DateTime termin_platnosci,
                                        string uwagi,
                                        char drukowanie_uwag,
                                        string nr_fak_dostawcy,
                                        DateTime data_transakcji,
                                        Int32 uzyt_id)
        {
            // The eight arguments are forwarded one to one, in the order they are declared.
            // Refusal returns false.
            if (!SprawdzAutoryzacje())
                return false;

            return new SVDokument().EdytujDokumentPZ(dokpz_id,
                                                     nr_sposobu_platnosci,
                                                     termin_platnosci,
                                                     uwagi,
                                                     drukowanie_uwag,
                                                     nr_fak_dostawcy,
                                                     data_transakcji,
                                                     uzyt_id);
        }

        [WebMethod]
        public Boolean ZmienDokumentFakturaParagon(int doksp_id_old, int doksp_id_new, string rodzaj_new, Int32 sposob_podsumowania, Int32 uzyt_id)
        {
            // Passes both the old and the new doksp id plus rodzaj_new, sposob_podsumowania and
            // uzyt_id. Refusal returns false.
            if (!SprawdzAutoryzacje())
                return false;

            return new SVDokument().ZmienDokumentFakturaParagon(doksp_id_old, doksp_id_new, rodzaj_new, sposob_podsumowania, uzyt_id);
        }

        [WebMethod]
        public Boolean ZapiszAdnotacjeDokumentu(int dok_id, Boolean sp_mag, Int32[] adnid)
        {
            // adnid is forwarded as the caller sent it, so a null or empty array reaches
            // SVDokument unchanged.
            if (!SprawdzAutoryzacje())
                return false;

            return new SVDokument().ZapiszAdnotacjeDokumentu(dok_id, sp_mag, adnid);
        }

        [WebMethod]
        public System.Data.DataTable ZaladujPozycjeKorektyZbiorczej(int dok_id)
        {
            // Returns null on refusal. Otherwise it returns SVDokument's table for dok_id.
            if (!SprawdzAutoryzacje())
                return null;

            return new SVDokument().ZaladujPozycjeKorektyZbiorczej(dok_id);
        }

        [WebMethod]
        public string WydrukujKorekteZbiorcza(int zbiorcza_id, string stacja, int uzyt_id, string drukPdf)
        {
            // Returns an empty string, not null, on refusal, the same as DodrukujKorekteZbiorcza.
            if (!SprawdzAutoryzacje())
                return "";

            return new SVDokument().WydrukujKorekteZbiorcza(zbiorcza_id, stacja, uzyt_id, drukPdf);
        }

        [WebMethod]
        public string DodrukujKorekteZbiorcza(int zbiorcza_id, string stacja, int uzyt_id, string drukPdf, bool czyOryginal)
        {
            // czyOryginal is the only argument it adds to the WydrukujKorekteZbiorcza list.
            // Refusal also gives an empty string here.
            if (!SprawdzAutoryzacje())
                return "";

            return new SVDokument().DodrukujKorekteZbiorcza(zbiorcza_id, stacja, uzyt_id, drukPdf, czyOryginal);
        }

        [WebMethod]
        public Boolean EdytujDokumentKorektaZbiorcza(Int32 zbiorcza_id, string uwagi, char drukowanie_uwag, Int32 uzyt_id)
        {
            // drukowanie_uwag is a char here. Refusal returns false.
            if (!SprawdzAutoryzacje())
                return false;

            return new SVDokument().EdytujDokumentKorektaZbiorcza(zbiorcza_id, uwagi, drukowanie_uwag, uzyt_id);
        }

        [WebMethod]
        public void UstawRezerwacjaReklamowa(Int32 rez_id, Boolean rek)
        {
            // A void method: refusal returns before SVDokument is reached, and the rek flag is
            // forwarded as given.
            if (!SprawdzAutoryzacje())
                return;

            new SVDokument().UstawRezerwacjaReklamowa(rez_id, rek);
        }

        [WebMethod]
        public DateTime ZaladujDateTransakcjiDokumentuSp(Int32 dok_id)
        {
            // Refusal returns DateTime.MinValue, because DateTime is a value type and cannot be
            // null.
            if (!SprawdzAutoryzacje())
                return DateTime.MinValue;

            return new SVDokument().ZaladujDateTransakcjiDokumentuSp(dok_id);
        }

        [WebMethod]
        public int[] PobierzIdDokumentuSprzedazyOrazNrSposobuPlatnosciPoNazwie(string nazwa_dokumentu)
        {
            // Returns an empty int array on refusal, not null, so the client can test Length
            // before reading elements.
            if (!SprawdzAutoryzacje())
                return new int[0];

            return new SVDokument().PobierzIdDokumentuSprzedazyOrazNrSposobuPlatnosciPoNazwie(nazwa_dokumentu);
        }

        [WebMethod]
        public bool WystawMM_Z_WZ(int dokmag_id, int uzyt_id, int sposob_podsumowania, int nr_mag_docel, int filia_id, int filia_id_docel)
        {
            // Delegates to MaterialMovmentFormDeliveryNote rather than SVDokument. The six integer
            // ids are forwarded in order.
            if (!SprawdzAutoryzacje())
                return false;

            return new MaterialMovmentFormDeliveryNote().WystawMM_Z_WZ(dokmag_id, uzyt_id, sposob_podsumowania, nr_mag_docel, filia_id, filia_id_docel);
        }

        [WebMethod]
        public bool CzyJestKorektaPrzyg(Int32 doksp_id)
        {
            // Returns false on refusal. Otherwise it returns SVDokument.CzyJestKorektaPrzyg's
            // answer for doksp_id.
            if (!SprawdzAutoryzacje())
                return false;

            return new SVDokument().CzyJestKorektaPrzyg(doksp_id);
        }

        [WebMethod]
        public bool ZmienKontrahentaNaRZOczek(Int32[] lista, Int32 kontr_id_new, Int32 nr_waluty, Int32 filia_id, Int32 nr_mag,
                                                     Int32 uzyt_id, Boolean przelicz_ceny)
        {
            // lista and the other arguments are forwarded unchanged. The array is neither copied
            // nor checked here.
            if (!SprawdzAutoryzacje())
                return false;

            return new SVDokument().ZmienKontrahentaNaRZOczek(lista, kontr_id_new, nr_waluty, filia_id, nr_mag, uzyt_id, przelicz_ceny);
        }

        [WebMethod]
        public string[] ZaladujFakturySkontowe(Boolean bez_korekt)
        {
            // bez_korekt is the only input. Refusal returns null.
            if (!SprawdzAutoryzacje())
                return null;

            return new SVDokument().ZaladujFakturySkontowe(bez_korekt);
        }

        [WebMethod]
        public System.Data.DataTable ZwrocFaktureSprzedazy(Int32 pozzr_id)
        {
            if (!SprawdzAutoryzacje())
                return null;

            // Returns null on refusal. Otherwise it returns SVDokument's table for pozzr_id.
            return new SVDokument().ZwrocFaktureSprzedazy(pozzr_id);
        }

        [WebMethod]
        public String WydzielNowaWZ(Int32[] lista_pozid, Int32 dokmag_id_new, Int32 sposob_podsum,
                                                Int32 uzyt_id, Int32 filia_id, Int32 kontr_id)
        {
            // lista_pozid and dokmag_id_new are passed as received, followed by the four ids.
            // Refusal returns null.
            if (!SprawdzAutoryzacje())
                return null;

            return new SVDokument().WydzielNowaWZ(lista_pozid, dokmag_id_new, sposob_podsum, uzyt_id, filia_id, kontr_id);
        }

        [WebMethod]
        public String[] ZwrocRozniceXpertisPB(DateTime dataOd, DateTime dataDo, string typDokumentu)
        {
            // Calls SVEkspertis.ZwrocRoznice rather than an SVDokument method. typDokumentu is a
            // free string passed after the date range.
            if (!SprawdzAutoryzacje())
                return null;

            return new SVEkspertis().ZwrocRoznice(dataOd, dataDo, typDokumentu);
        }

        [WebMethod]
        public string[] ZwrocDaneZrodloweDokumentuZD(int zd_id)
        {
            // Returns null on refusal. Otherwise it returns the string array from
            // SVDokument.ZwrocDaneZrodloweDokumentuZD.
            if (!SprawdzAutoryzacje())
                return null;

            return new SVDokument().ZwrocDaneZrodloweDokumentuZD(zd_id);
        }

        [WebMethod]
        public string[] ZwrocDokumentyTaxFree(DateTime dataOd, DateTime dataDo, int filia_id, bool czyRozliczone)
        {
            // The argument order changes here: filia_id moves to the front for
            // SVTaxFree.ZwrocDokumentyTaxFree, and the dates follow it. Reordering either
            // signature without the other would pass dates and ids into the wrong slots.
            if (!SprawdzAutoryzacje())
                return null;

            return new SVTaxFree().ZwrocDokumentyTaxFree(filia_id, dataOd, dataDo, czyRozliczone);
        }
        [WebMethod]
        public void ZmienStatusRozliczeniaTaxFree(Int32 taxfreeId, bool CzyRozliczone)
        {
            // Refusal throws a plain Exception whose message names this method, so the client gets
            // a SOAP fault. The other void methods here simply return instead.
            if (!SprawdzAutoryzacje())
                throw new Exception("Nieautoryzowana próba wywołania ZmienStatusRozliczeniaTaxFree");

            new SVTaxFree().ZmienStatusRozliczenia(taxfreeId, CzyRozliczone);
        }
        [WebMethod]
        public string ZwrocWybranyDokumentTaxFree(Int32 tf_id)
        {
            // Returns null on refusal. Otherwise it returns the string from SVTaxFree for tf_id.
            if (!SprawdzAutoryzacje())
                return null;

            return new SVTaxFree().ZwrocWybranyDokumentTaxFree(tf_id);
        }

        [WebMethod]
        public string DajDaneKontrahentaTaxFree(int itk_kontr_id)
        {
            // Exposed as DajDaneKontrahentaTaxFree but calls SVTaxFree.ZaladujDaneKontrahenta with
            // itk_kontr_id.
            if (!SprawdzAutoryzacje())
                return null;

            return new SVTaxFree().ZaladujDaneKontrahenta(itk_kontr_id);
        }

        [WebMethod]
        public Boolean ZapisKontrahentaTaxFree(Int32 tf_kontr_id, string nazwisko, string imie, string panstwo,
                                               string kod, string miasto, string ulica, string nr_paszportu, Int32 uzyt_id, out Int32 o_tf_kontr_id)
        {
            // -1 is assigned up front so the out value is defined when the check fails. On
            // success, SVTaxFree.ZapisKontrahentaTaxFree sets it.
            o_tf_kontr_id = -1;
            if (!SprawdzAutoryzacje())
                return false;

            // The seven strings are forwarded in declaration order, so swapping two of them at the
            // call site would not be caught by the compiler.
            return new SVTaxFree().ZapisKontrahentaTaxFree(tf_kontr_id, nazwisko, imie, panstwo,
                                                           kod, miasto, ulica, nr_paszportu, uzyt_id, out o_tf_kontr_id);
        }

        [WebMethod]
        public string[] DajKontrahentowTaxFree()
        {
            // Returns null on refusal. Otherwise it returns SVTaxFree's array.
            if (!SprawdzAutoryzacje())
                return null;

            return new SVTaxFree().DajKontrahentowTaxFree();
        }


        [WebMethod]
        public string[] DajPozycjeWybranegoParagonu(Int32 doksp_id)
        {
            // Returns null on refusal. doksp_id goes to SVTaxFree.DajPozycjeWybranegoParagonu.
            if (!SprawdzAutoryzacje())
                return null;

            return new SVTaxFree().DajPozycjeWybranegoParagonu(doksp_id);
        }

        [WebMethod]
        public string[] DajPozycjeWybranegoTaxFree(Int32 tf_id)
        {
            // Returns null on refusal. tf_id goes to SVTaxFree.DajPozycjeWybranegoTaxFree.
            if (!SprawdzAutoryzacje())
                return null;

            return new SVTaxFree().DajPozycjeWybranegoTaxFree(tf_id);
        }

        [WebMethod]
        public int AktualizujTaxFree(int tf_id, int filia_id, string numer, int doksp_id, DateTime data_wystawienia, int tf_kontr_id, string[] pozycje, int uzyt_id, out int[] pozycjeUzyte)
        {
            // pozycjeUzyte is null on refusal, so a client must check it for null as well as
            // checking for the -1 return.
            pozycjeUzyte = null;
            if (!SprawdzAutoryzacje())
                return -1;

            // pozycje is forwarded as the caller sent it. Both the return value and pozycjeUzyte
            // then come from SVTaxFree.AktualizujTaxFree.
            return new SVTaxFree().AktualizujTaxFree(tf_id, filia_id, numer, doksp_id, data_wystawienia, tf_kontr_id, pozycje, uzyt_id, out pozycjeUzyte);
        }

        [WebMethod]
        public bool Drukuj_TaxFree(Int32 tf_id, string stacja, int uzyt_id, int filia_id)
        {
            // Returns false on refusal. Otherwise it returns the result of
            // SVTaxFree.Drukuj_TaxFree.
            if (!SprawdzAutoryzacje())
                return false;

            return new SVTaxFree().Drukuj_TaxFree(tf_id, stacja, uzyt_id, filia_id);
        }

        [WebMethod]
        public bool UsunTaxFree(Int32 tf_id)
        {
            // Returns false on refusal. Otherwise it returns SVTaxFree.UsunTaxFree's result.
            if (!SprawdzAutoryzacje())
                return false;

            return new SVTaxFree().UsunTaxFree(tf_id);
        }

        [WebMethod]
        public int UsunKontrahent(Int32 tf_kontr_id, int uzyt_id)
        {
            // Refusal returns -3, a value set here rather than by SVTaxFree. Any other number is
            // the service's own result.
            if (!SprawdzAutoryzacje())
                return -3;

            return new SVTaxFree().UsunKontrahent(tf_kontr_id, uzyt_id);
        }

        [WebMethod]
        public string[] ZwrocDokumentyDoceloweDlaPZ(Int32 dokmag_id)
        {
            // Returns null on refusal. Otherwise it returns SVDokument's array for dokmag_id.
            if (!SprawdzAutoryzacje())
                return null;

            return new SVDokument().ZwrocDokumentyDoceloweDlaPZ(dokmag_id);
        }

        #region Przychody i rozchody

        [WebMethod]
        public String ObliczPrzychodyRozchody(Int32 art_id, int nr_magazynu, Boolean licz_przych_rozch, Boolean licz_wz, Boolean licz_rz,
                                 Boolean licz_pozostalo, Boolean licz_wzd_braki)
        {
            // Seven arguments are forwarded in order, and the five booleans are passed as
            // independent flags. Refusal returns null.
            if (!SprawdzAutoryzacje())
                return null;

            return new SVDokument().ObliczPrzychodyRozchody(art_id, nr_magazynu, licz_przych_rozch, licz_wz, licz_rz, licz_pozostalo, licz_wzd_braki);
        }

        #endregion

        [WebMethod]
        public bool SprawdzPrzypisanieDoDokSp(Int32 dokmag_id)
        {
            // Returns false on refusal. Otherwise it returns
            // SVDokument.SprawdzPrzypisanieDoDokSp's answer.
            if (!SprawdzAutoryzacje())
                return false;

            return new SVDokument().SprawdzPrzypisanieDoDokSp(dokmag_id);
        }

        [WebMethod]
        public String UtworzNowaWZPrzeniesienie(int kontr_id, int uzyt_id, decimal kurs, Int32 nr_waluty, Int32 nr_magazynu, int filia_id)
        {
            // Returns an empty string rather than null on refusal.
            if (!SprawdzAutoryzacje())
                return "";

            return new SVDokument().UtworzNowaWZPrzeniesienie(kontr_id, uzyt_id, kurs, nr_waluty, nr_magazynu, filia_id);
        }

        [WebMethod]
        public Boolean PrzeliczCenyNaWZ(Int32 dok_id, Int32 kontr_id, Int32 uzyt_id, Int32 sposob_podsumowania)
        {
            // Returns false on refusal. The four ids are forwarded to SVDokument.PrzeliczCenyNaWZ.
            if (!SprawdzAutoryzacje())
                return false;

            return new SVDokument().PrzeliczCenyNaWZ(dok_id, kontr_id, uzyt_id, sposob_podsumowania);
        }

        [WebMethod]
        public System.Data.DataTable ZaladujKorektyPrzygDlaKontr(Int32 kontr_id)
        {
            // Returns null on refusal. Otherwise it returns SVDokument's table for kontr_id.
            if (!SprawdzAutoryzacje())
                return null;

            return new SVDokument().ZaladujKorektyPrzygDlaKontr(kontr_id);
        }

        [WebMethod]
        public bool GenerujZbiorczaRynek(Int32 kontr_id, Int32 sposob_podsumowania, Int32 uzyt_id, Int32 filia_id, Int32 nr_waluty, Int32[] lista_kor, Int32 nrSposobuPlatnosci,
                                          decimal wartoscKasy, Boolean korektyZbiorcze, out LokalizacjaZwroty[] listaLokalizacjaZwroty, out decimal wartoscPln, out int dokspIdFkz, out string numerFkz)
        {
            // All four out parameters are set before the check so each has a defined value on
            // refusal: a null list, id 0, an empty number and a zero amount.
            listaLokalizacjaZwroty = null;
            dokspIdFkz = 0;
            numerFkz = "";
            // new decimal() is 0m, the same value as default(decimal).
            wartoscPln = new decimal();

            if (!SprawdzAutoryzacje())
                return false;

            // On success, SVDokument assigns every out value, replacing the ones set above.
            // lista_kor and korektyZbiorcze are passed as given.
            return new SVDokument().GenerujZbiorczaRynek(kontr_id, sposob_podsumowania, uzyt_id, filia_id, nr_waluty, lista_kor, nrSposobuPlatnosci, wartoscKasy, korektyZbiorcze, out listaLokalizacjaZwroty, out wartoscPln, out dokspIdFkz, out numerFkz);
        }

        [WebMethod]
        public string ZwrocDodatkowaSposobPlatnosci(int dokspId)
        {
            // Returns null on refusal. Otherwise it returns SVDokument's string for dokspId.
            if (!SprawdzAutoryzacje())
                return null;

            return new SVDokument().ZwrocDodatkowaSposobPlatnosci(dokspId);
        }

        [WebMethod]
        public void ZapiszDodatkowaFormePlatnosci(int dokspId, int nrSposobuPlatnosci, decimal wartosc)
        {
            // wartosc is forwarded without rounding at this layer. Refusal returns before the save
            // runs.
            if (!SprawdzAutoryzacje())
                return;

            new SVDokument().ZapiszDodatkowaFormePlatnosci(dokspId, nrSposobuPlatnosci, wartosc);
        }

        [WebMethod]
        public void UstawDaneWydruku(int tfId,
                                     int uzytId)
        {
            // Both ids go to SVTaxFree.UstawDaneWydruku. On refusal, the method returns before
            // that object is created.
            if (!SprawdzAutoryzacje())
                return;

            new SVTaxFree().UstawDaneWydruku(tfId, uzytId);
        }

        #region Priorytety Wz

        [WebMethod]
        public DcPriorytetWz[] ZwrocPriorytetyWz()
        {
            // Returns null on refusal. Otherwise the DcPriorytetWz array comes straight from
            // SVDokument.
            if (!SprawdzAutoryzacje())
                return null;
            return new SVDokument().ZwrocPriorytetyWz();
        }

        [WebMethod]
        public bool AktualizujPriorytetWz(int priorytetId, int kolejnosc, string nazwa, string opis)
        {
            // kolejnosc, nazwa and opis are forwarded as given, with no uniqueness or range check
            // here.
            if (!SprawdzAutoryzacje())
                return false;

            return new SVDokument().AktualizujPriorytetWz(priorytetId, kolejnosc, nazwa, opis);
        }

        [WebMethod]
        public int ZapiszPriorytet(int kolejnosc, string nazwa, string opis)
        {
            // Returns -1 on refusal. Otherwise it returns the int from SVDokument.ZapiszPriorytet.
            if (!SprawdzAutoryzacje())
                return -1;
            return new SVDokument().ZapiszPriorytet(kolejnosc, nazwa, opis);
        }

        [WebMethod]
        public bool SprawdzCzyPriorytetUzywany(int priorytetId)
        {
            // Forwards priorytetId to SVDokument.SprawdzCzyPriorytetUzywany and returns its
            // answer.
            return new SVDokument().SprawdzCzyPriorytetUzywany(priorytetId);
        }

        [WebMethod]
        public bool UsunPriorytetWz(int priorytetId)
        {
            // Returns false on refusal. Nothing in this method calls SprawdzCzyPriorytetUzywany
            // first, so any such check is the caller's step or happens inside SVDokument.
            if (!SprawdzAutoryzacje())
                return false;
            return new SVDokument().UsunPriorytetWz(priorytetId);
        }

        [WebMethod]
        public void AktualizujPrioryrtetIdWz(int dokmagId, int priorytetId)
        {
            // The web method name is part of the contract clients bind to, so renaming it breaks
            // them. Both ids are forwarded.
            if (!SprawdzAutoryzacje())
                return;
            new SVDokument().AktualizujPrioryrtetIdWz(dokmagId, priorytetId);
        }

        [WebMethod]
        public void OznaczWzJakoZeskanowany(int dokmagId, int uzytId)
        {
            // dokmagId and uzytId go to SVDokument.OznaczWzJakoZeskanowany. Refusal returns before
            // that object is built.
            if (!SprawdzAutoryzacje())
                return;
            new SVDokument().OznaczWzJakoZeskanowany(dokmagId, uzytId);
        }

        [WebMethod]
        public bool SprawdzCzySkanowany(int dokmagId)
        {
            // Returns SVDokument.SprawdzCzySkanowany's answer for dokmagId.
            return new SVDokument().SprawdzCzySkanowany(dokmagId);
        }
        #endregion

        #region MM Filia Magazyn docelowy

        [WebMethod]
        public void ZapiszFilieMagazynDocelowy(int dokspId, int filiaId, int nrMagazynu)
        {
            if (!SprawdzAutoryzacje())
                return;
            // Writes through MaterialMovmentBase, the same class ZwrocMMFilieMagazynDocelowy reads
            // from.
            new MaterialMovmentBase().ZapiszFilieMagazynDocelowy(dokspId, filiaId, nrMagazynu);
        }

        [WebMethod]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public string ZwrocMMFilieMagazynDocelowy(int dokspId)
        {
            // The result object is turned into JSON text here, so callers receive a string to
            // parse rather than a typed object.
            var result = new MaterialMovmentBase().ZwrocMMFilieMagazynDocelowy(dokspId);
            // A new JavaScriptSerializer is made for each call with its default settings,
            // including its default maximum output length.
            var serializer = new JavaScriptSerializer();
            return serializer.Serialize(result);
        }

        [WebMethod]
        public int ZwrocMagazynDocelowyPwM(int pwmId)
        {
            // Uses MaterialMovemenWithDeliveryCheckingMode.ZwrocMagazynDocelowy. Refusal returns
            // -1.
            if (!SprawdzAutoryzacje())
                return -1;

            return new MaterialMovemenWithDeliveryCheckingMode().ZwrocMagazynDocelowy(pwmId);
        }
        #endregion

        #region DaneDostawyPozycji
        [WebMethod]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public string ZwrocDaneDostawyPozycji(int pozId)
        {
            // Follows the same JSON-string pattern as ZwrocMMFilieMagazynDocelowy: the object from
            // SVDokument is serialized before it is returned.
            var result = new SVDokument().ZwrocDaneDostawyPozycji(pozId);
            var serializer = new JavaScriptSerializer();
            return serializer.Serialize(result);
        }

        [WebMethod]
        public int ZwrocLiczbeOtwartychRZInternetowych()
        {
            // Returns SVDokument's count as is.
            return new SVDokument().ZwrocLiczbeOtwartychRZInternetowych();
        }
        [WebMethod]
        public System.Data.DataTable ZaladujNaglowekAutomatycznegoDokumentuWzd(int kontrId)
        {
            // Returns null on refusal. Otherwise it returns the table SVDokument builds for
            // kontrId.
            if (!SprawdzAutoryzacje())
                return null;

            return new SVDokument().ZaladujNaglowekAutomatycznegoDokumentuWzd(kontrId);
        }

        [WebMethod]
        public string ZwrocPozycjeKorekty(int dokspId)
        {
            // Returns JSON text like the ScriptMethod-tagged methods but has no ScriptMethod
            // attribute, so the JSON arrives inside an ordinary web-service string response.
            if (!SprawdzAutoryzacje())
                return null;

            var result = new SVDokument().ZwrocPozycjeKorekty(dokspId);
            var serializer = new JavaScriptSerializer();
            return serializer.Serialize(result);
        }

        [WebMethod]
        public void DoliczArtykulNaLiscieZeskanowanychPozycjiWz(int pozId, decimal ilosc, int uzytId)
        {
            // ilosc is a decimal passed without any sign or range check here.
            if (!SprawdzAutoryzacje())
                return;
            new SVDokument().DoliczArtykulNaLiscieZeskanowanychPozycjiWz(pozId, ilosc, uzytId);
        }

        [WebMethod]
        public IloscZeskanowanychPozycjiDto[] ZwrocIloscZeskanowanychDlaPozycjiWz(int[] pozycjeWz)
        {
            // pozycjeWz is forwarded as given, and the DTO array comes back from SVDokument
            // unchanged.
            return new SVDokument().ZwrocIloscZeskanowanychDlaPozycjiWz(pozycjeWz);
        }

        #endregion

        [WebMethod]
        public void UstawStatusMagazynowyWz(int dokmagId, int status)
        {
            // status is a raw int, and which values it may take is decided inside SVDokument.
            if (!SprawdzAutoryzacje())
                return;
            new SVDokument().UstawStatusMagazynowyWz(dokmagId, status);
        }

        [WebMethod]
        public void UsunBrakiMagazynowe(UsunBrakiMagazynoweCommand command)
        {
            // The whole command object is forwarded exactly as it was deserialized from the
            // request.
            if (!SprawdzAutoryzacje())
                return;
            new SVDokument().UsunBrakiMagazynowe(command);
        }

        [WebMethod]
        public WydrukDataDto ZwrocDaneDlaEtykietyWz(string numerWz)
        {
            // Returns null on refusal. Otherwise it returns SVDokument's WydrukDataDto for
            // numerWz.
            if (!SprawdzAutoryzacje())
                return null;
            return new SVDokument().ZwrocDaneDlaEtykietyWz(numerWz);
        }

        [WebMethod]
        public void UstawNajblizszaDostawe(int kontrahentId, int dokumentMagazynowyId, Boolean odbiorOsobisty)
        {
            // Exposed as UstawNajblizszaDostawe but calls SVDokument.UstawNajblizszaTrase with the
            // same three arguments.
            if (!SprawdzAutoryzacje())
                return;
            new SVDokument().UstawNajblizszaTrase(kontrahentId, dokumentMagazynowyId, odbiorOsobisty);
        }

        [WebMethod]
        public Boolean EdytujDokumentMagazynowyWKoszyku(Int32 dokmag_id, string uwagi, Char drukowanie_uwag, Int32 uzyt_id,
                                                        string docelowo, Boolean specjalna, Char zbiorcze_wydanie, string autoFA, Boolean czyOdbiorOsobisty,
                                                        Int32 priorytetId, string trasaOdbior, int dostawaId, int trasaId)
        {
            // Like EdytujDokumentWZRynek, it inserts the literal "B" before priorytetId. It also
            // adds specjalna, trasaOdbior, dostawaId and trasaId, fourteen arguments in all.
            if (!SprawdzAutoryzacje())
                return false;

            return new SVDokument().EdytujDokumentMagazynowyWKoszyku(dokmag_id, uwagi, drukowanie_uwag, uzyt_id, docelowo, specjalna,
                                                       zbiorcze_wydanie, autoFA, czyOdbiorOsobisty, "B", priorytetId, trasaOdbior, dostawaId, trasaId);
        }

        [WebMethod]
        public DownloadStatusLog GetDownloadStatusInfo(int docId, string docType)
        {
            if (!SprawdzAutoryzacje())
                return null;

            // A repository is built per call with docType as its only constructor argument. Each
            // request configures its own instance, and nothing is cached between calls.
            var downloadLogRepository = new DownloadLogRepository(docType);
            return downloadLogRepository.GetDownloadStatusInfo(docId);
        }

        [WebMethod]
        public void RemoveDownloadInfo(int docId, string docType)
        {
            if (!SprawdzAutoryzacje())
                return;

            // Constructed exactly as in GetDownloadStatusInfo, with docType as its only
            // constructor argument, before docId is removed.
            var downloadLogRepository = new DownloadLogRepository(docType);
            downloadLogRepository.RemoveDownloadInfo(docId);
        }


        [WebMethod]
        public bool CheckDocumentWithMpp(Int32 id)
        {
            if (!SprawdzAutoryzacje())
                return false;

            // Returns false on refusal. Otherwise it returns SVDokument.CheckDocumentWithMpp's
            // answer for id.
            return new SVDokument().CheckDocumentWithMpp(id);
        }

        [WebMethod]
        public string GetMppSPtagFromDocument(Int32 dokId)
        {
            // Returns SVDokument.GetMppSPtagFromDocument's string for dokId.
            return new SVDokument().GetMppSPtagFromDocument(dokId);
        }

        [WebMethod]
        public Int32 ZwrocIDKorekty(Int32 dokId)
        {
            if (!SprawdzAutoryzacje())
                return -1;

            // Returns -1 on refusal. Otherwise it returns the Int32 from
            // SVDokument.ZwrocIDKorekty.
            return new SVDokument().ZwrocIDKorekty(dokId);
        }

        [WebMethod]
        public String[] ZwrocPozycjeOczekujaceDlaRezerwacji(string dokument_rezerwacja)
        {
            // Returns an empty array on refusal, like OdczytajNrDokIExternalIdZDokumentu.
            if (!SprawdzAutoryzacje())
                return new string[0];

            return new SVDokument().ZwrocPozycjeOczekujaceDlaRezerwacji(dokument_rezerwacja);
        }


        [WebMethod]
        public Boolean CheckIfOnlyOnInvoice(int dokId, Boolean dokMag)
        {
            // Refusal returns true here, while most boolean methods in this class return false on
            // refusal.
            if (!SprawdzAutoryzacje())
                return true;

            return new SVDokument().CheckIfOnlyOnInvoice(dokId, dokMag);
        }

        [WebMethod]
        public string ZwrocUrlFaKsef(int dokspId)
        {
            // Returns an empty string on refusal. Otherwise it returns the string
            // SVDokument.ZwrocUrlFaKsef gives for dokspId.
            if (!SprawdzAutoryzacje())
                return "";

            return new SVDokument().ZwrocUrlFaKsef(dokspId);
        }

        [WebMethod]
        public int ZliczBledyKsef()
        {
            // Returns 0 on refusal, which is the same value as a count of no errors.
            if (!SprawdzAutoryzacje())
                return 0;

            return new SVDokument().ZliczBledyKsef();
        }

        [WebMethod]
        public void ZapiszNumerKsefNaDoksp(int doksp_id, string numerKsef)
        {
            // numerKsef is forwarded as passed. Because the method is void, the caller receives no
            // result whether or not the check passed.
            if (!SprawdzAutoryzacje())
                return;

            new SVDokument().ZapiszNumerKsefNaDoksp(doksp_id, numerKsef);
        }
    }
}

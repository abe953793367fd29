/*
 * Exposes article operations (lookups, updates, locations, discount groups) as ASMX web methods.
 * Each method first calls SprawdzAutoryzacje, inherited from WSBazowy, and when it returns false
 * returns a fixed value without reaching the data layer. Authorized calls build a fresh SVArtykul
 * and forward their arguments, or call the discount-group service held in _grRabatowa, or a
 * DiscoutGroupContractorValue built for that call. The only state shared between requests is the
 * CLCacheSlowniki object kept in the ASP.NET cache under "slowniki". The constructor loads or
 * creates it, and the listing methods pass its Przeliczniki, KursyExportowe and KursyDetaliczne to
 * SVArtykul. The value returned on a refused call differs from method to method, so each caller
 * must know its method's own marker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Data;
using System.Xml.Serialization;
using SelroTro.MotoDB;
using System.Web.SessionState;
using System.Transactions;
using SelroTro.Ogolne;
using SelroTro.Ogolne.Interfaces;
using SelroTro.MotoDB.GrupyRabatowe.Services;
using SelroTro.MotoDB.GrupyRabatowe.Services.Helpers;
using SelroTro.Ogolne.Slowniki.Models.DiscoutGroupsUnit;
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using Newtonsoft.Json;
using SelroTro.MotoDB.Dtos;
using SelroTro.Ogolne.Abstractions.Articles;
using SelroTro.Ogolne.Dto.Artykuly;
using SelroTro.Ogolne.Models;
using SelroTro.Ogolne.Global;

namespace SelroTro.ProfiBiznesWS
{
    /// <summary>
    /// ASP.NET creates a new instance of an ASMX service for each request, so the constructor and
    /// its cache check run once per call and the instance fields live only for that call.
    /// </summary>
    [System.Web.Services.WebService(Namespace = "http://services.example/")]
    public class WSArtykul : WSBazowy
    {
        /// <summary>
        /// Discount-group service used by GetStandardPositionForArticleById, GetArticleGroups,
        /// GetPositionForArticleBiId, both ChangeArticleDiscoutGroup overloads and
        /// GetStandardArticleGroups; it is assigned only in the constructor.
        /// </summary>
        private IUSGrupaRabatowa _grRabatowa;
        /// <summary>
        /// The instance holds its own reference to the shared object, so it keeps using the same
        /// CLCacheSlowniki for the rest of the call even if the cache entry expires meanwhile.
        /// </summary>
        private CLCacheSlowniki cacheSlowniki;

        /// <summary>
        /// Every web method below relies on both fields being set here: cacheSlowniki by the
        /// listing methods and _grRabatowa by the discount-group methods.
        /// </summary>
        public WSArtykul()
        {
            // The application lock serializes the read-then-insert sequence across concurrent
            // requests, so two requests that both find the entry missing cannot each create and
            // insert their own CLCacheSlowniki; the cache indexer yields null when the key was
            // never stored or has expired.
            Application.Lock();
            //pobieranie cachedslownikow
            this.cacheSlowniki = (CLCacheSlowniki)HttpContext.Current.Cache["slowniki"];
            // This line sits outside the null check, so a new discount-group service and
            // connection handler are built on every request whatever the cache state.
            _grRabatowa = new ArticleGroupComboBoxServiceSource(new SimpleConnectionHandler());
            //nowa instancja obiektu ze slownikami
            if (this.cacheSlowniki == null)
            {
                // Reached only when the cache held no "slowniki" entry; the new object is kept in
                // the field and also published for later requests.
                this.cacheSlowniki = new CLCacheSlowniki();
                // Absolute expiration one minute ahead, with TimeSpan.Zero meaning no sliding
                // expiration: an entry inserted at time T is dropped at T plus 60 seconds however
                // often it is read, and the first request after that builds a fresh
                // CLCacheSlowniki.
                HttpContext.Current.Cache.Insert("slowniki", this.cacheSlowniki, null, DateTime.Now.AddMinutes(1), TimeSpan.Zero);
            }
            // Released only after both the read and the optional insert, so the lock covers the
            // whole check-and-create sequence.
            Application.UnLock();
        }


        /// <summary>
        /// Widest listing call. The three cache collections are inserted into the forwarded
        /// argument list right after zaladujCene, so any change to the SVArtykul signature must
        /// keep that position; tryb is the TrybFiltrowaniaDanych type here.
        /// </summary>
        [WebMethod]
        public string[] ZwrocArtykuly(int art_id, int kontrId, char ujemny_rabat, String sort, String wartosc_sort,
            Boolean Tylko_aktywny, int rozmiar, int waluta, int waluta_domyslna, int nrMag, Boolean zaladujCene,
            Boolean tylko_niezerowe, Boolean zwrocStanMP, String prefiks, Boolean ostatnia, String filtr,
            Boolean kierunek, String FTS_filtr, TrybFiltrowaniaDanych tryb, int? nowoscIleDniOdZalozenia)
        {
            // Every web method in this class begins with this guard; only the value returned on
            // refusal changes, here null.
            if (!SprawdzAutoryzacje())
                return null;

            var Artykuly = new SVArtykul();
            return Artykuly.ZwrocArtykuly(art_id, kontrId, ujemny_rabat, sort, wartosc_sort, Tylko_aktywny, rozmiar, waluta, waluta_domyslna, nrMag, zaladujCene, cacheSlowniki.Przeliczniki, cacheSlowniki.KursyExportowe, cacheSlowniki.KursyDetaliczne, tylko_niezerowe, zwrocStanMP, prefiks, ostatnia, filtr, kierunek, FTS_filtr, tryb, nowoscIleDniOdZalozenia);
        }

        /// <summary>
        /// The code string is forwarded unchanged, and the SimpleArticleDto comes straight from
        /// SVArtykul with no post-processing.
        /// </summary>
        [WebMethod]
        public SimpleArticleDto ZwrocArtykulKodKreskowy(string kod)
        {
            if (!SprawdzAutoryzacje())
                return null;

            var Artykuly = new SVArtykul();
            return Artykuly.ZwrocArtykulKodKreskowy(kod);
        }

        /// <summary>
        /// kontrID travels with the symbol to SVArtykul; the wrapper does no lookup of its own.
        /// </summary>
        [WebMethod]
        public SimpleArticleDto ZwrocArtykulNaPodstawieSymbolu(String symbol, int kontrID)
        {
            if (!SprawdzAutoryzacje())
                return null;

            SVArtykul Artykuly = new SVArtykul();
            return Artykuly.ZwrocArtykulNaPodstawieSymbolu(symbol, kontrID);
        }

        /// <summary>
        /// The combined prefiks_index string is passed unsplit; any parsing of it is left to
        /// SVArtykul.
        /// </summary>
        [WebMethod]
        public SimpleArticleDto ZwrocArtykulNaPodstawiePrefiksuIndeksu(String prefiks_index)
        {
            if (!SprawdzAutoryzacje())
                return null;

            SVArtykul Artykuly = new SVArtykul();
            return Artykuly.ZwrocArtykulNaPodstawiePrefiksuIndeksu(prefiks_index);
        }

        /// <summary>
        /// The id array and warehouse number go straight through; a refused call gets null rather
        /// than an empty array.
        /// </summary>
        [WebMethod]
        public ArticleLocationDto[] ZwrocLokalizacjeArtykulow(int[] artykuly_id, int nr_magazynu)
        {
            if (!SprawdzAutoryzacje())
                return null;

            SVArtykul Artykuly = new SVArtykul();
            return Artykuly.ZwrocLokalizacjeArtykulow(artykuly_id, nr_magazynu);
        }

        /// <summary>
        /// Declared void, so a refused call returns silently and the caller gets no sign that
        /// nothing was written.
        /// </summary>
        [WebMethod]
        public void UstawLokalizacjeArtykulow(String lokacja, int nr_magazynu, int[] artykuly_id)
        {
            if (!SprawdzAutoryzacje())
                return;

            SVArtykul Artykuly = new SVArtykul();
            Artykuly.UstawLokalizacjeArtykulow(lokacja, nr_magazynu, artykuly_id);
        }

        /// <summary>
        /// Only the Table property of the service result is sent back, because this web method is
        /// declared to return a DataTable.
        /// </summary>
        [WebMethod]
        public DataTable ZwrocArtykulID(int idArt)
        {
            if (!SprawdzAutoryzacje())
                return null;

            SVArtykul Artykuly = new SVArtykul();

            return Artykuly.ZwrocArtykulId(idArt).Table;
        }

        /// <summary>
        /// idKontr and idArt are forwarded in that order, matching the service parameter order.
        /// </summary>
        [WebMethod]
        public String ZwrocSymbol(int idKontr, int idArt)
        {
            if (!SprawdzAutoryzacje())
                return null;

            var artykuly = new SVArtykul();
            return artykuly.ZwrocSymbol(idKontr, idArt);
        }

        /// <summary>
        /// Zwraca id artykulu, pozwala wykluczyc MBIZ
        /// </summary>
        [WebMethod]
        public int ZwrocArtykulIdMBIZ(String prefiks, String indeks)
        {
            // -1 on refusal matches the two ZwrocArtId overloads, so callers of these id lookups
            // can test for a negative id.
            if (!SprawdzAutoryzacje())
                return -1;

            var artykuly = new SVArtykul();
            return artykuly.ZwrocArtykulIdMBIZ(prefiks, indeks);
        }

        /// <summary>
        /// Uses the integer-id overload of SVArtykul.ZwrocArtykul; ZwrocArtykulPrefInd below
        /// reaches the string overload with the same remaining arguments.
        /// </summary>
        [WebMethod]
        public String ZwrocArtykul(int idArt, int kontrId, int waluta, bool zaladujCeny, int nrMag, bool zwrocStanMP)
        {
            if (!SprawdzAutoryzacje())
                return null;

            SVArtykul Artykuly = new SVArtykul();

            return Artykuly.ZwrocArtykul(idArt, kontrId, waluta, zaladujCeny, nrMag, zwrocStanMP);
        }

        /// <summary>
        /// Same as ZwrocArtykul, except that the combined prefiks_indeks string comes first, and
        /// its static type picks the string overload of SVArtykul.ZwrocArtykul.
        /// </summary>
        [WebMethod]
        public String ZwrocArtykulPrefInd(String prefiks_indeks, int kontrId, int waluta, bool zaladujCeny, int nrMag, bool zwrocStanMP)
        {
            if (!SprawdzAutoryzacje())
                return null;

            SVArtykul Artykuly = new SVArtykul();
            return Artykuly.ZwrocArtykul(prefiks_indeks, kontrId, waluta, zaladujCeny, nrMag, zwrocStanMP);
        }
        
        /// <summary>
        /// Passes the whole input array in one call; the array is not checked or changed here.
        /// </summary>
        [WebMethod]
        public String[] ZwrocDaneArtykulu(String[] lista)
        {
            if (!SprawdzAutoryzacje())
                return null;

            SVArtykul Artykuly = new SVArtykul();
            return Artykuly.ZwrocDaneArtykulu(lista);
        }

        /// <summary>
        /// A single idArt is forwarded; the result array comes from SVArtykul as is.
        /// </summary>
        [WebMethod]
        public String[] ZwrocDaneMagazynowe(int idArt)
        {
            if (!SprawdzAutoryzacje())
                return null;

            SVArtykul Artykuly = new SVArtykul();
            return Artykuly.ZwrocDaneMagazynowe(idArt);
        }

        /// <summary>
        /// One taryfa value is applied to every id in art_id through a single service call; false
        /// is also what a refused call receives.
        /// </summary>
        [WebMethod]
        public Boolean AktualizujTaryfeCelna(int[] art_id, String taryfa)
        {
            if (!SprawdzAutoryzacje())
                return false;

            SVArtykul artykuly = new SVArtykul();
            return artykuly.AktualizujTaryfeCelna(art_id, taryfa);
        }

        /// <summary>
        /// Same shape as AktualizujTaryfeCelna: an id array plus one kod value, with false on
        /// refusal.
        /// </summary>
        [WebMethod]
        public bool AktualizujKodKraju(int[] art_id, string kod)
        {
            if (!SprawdzAutoryzacje())
                return false;

            SVArtykul art = new SVArtykul();
            return art.AktualizujKodKraju(art_id, kod);
        }

        /// <summary>
        /// null on refusal; otherwise the array SVArtykul builds for menager_id.
        /// </summary>
        [WebMethod]
        public String[] ZwrocPrefiksy(int menager_id)
        {
            if (!SprawdzAutoryzacje())
                return null;

            SVArtykul artykuly = new SVArtykul();
            return artykuly.ZwrocPrefiksy(menager_id);
        }

        /// <summary>
        /// Returns the status char of SVArtykul.AktualizujArtykul. A space is the guard's marker
        /// for a refused call, so code that reads the status must handle ' ' apart from the
        /// service's own codes. All eleven arguments are forwarded in declaration order.
        /// </summary>
        [WebMethod]
        public char AktualizujArtykul(List<String> ListaUpdate, String prefiks_indeks, Boolean sprawdzPrefInd, int art_id, decimal cena_Spec, DateTime cena_spec_dataod, DateTime cena_spec_datado,
            int kontr_id, int record_update, int uzyt_id, decimal cena_spec_przedZmiana)
        {
            if (!SprawdzAutoryzacje())
                return ' ';

            SVArtykul artykuly = new SVArtykul();
            return artykuly.AktualizujArtykul(ListaUpdate, prefiks_indeks, sprawdzPrefInd, art_id, cena_Spec,
                cena_spec_dataod, cena_spec_datado, kontr_id, record_update, uzyt_id, cena_spec_przedZmiana);
        }

        /// <summary>
        /// Zapisuje nowy artykul zwraca znacznik (B/L - brak miejsca, O - juz istnieje, I - nowy, ? - nie mozna zapisac) i id artykulu.
        /// </summary>
        [WebMethod]
        public char ZapiszArtykul(List<String> ListaInsert, String prefiks_indeks, Decimal cena_Spec, 
            DateTime cena_spec_dataod, DateTime cena_spec_datado, int kontr_id, int uzyt_id, ref int art_id)
        {
            // The space returned here is not among the markers in the summary. art_id is left as
            // the caller sent it because the service is never called.
            if (!SprawdzAutoryzacje())
                return ' ';
            SVArtykul artykuly = new SVArtykul();
            // art_id is passed by ref, so the id that SVArtykul.ZapiszArtykul assigns goes back to
            // the caller in the SOAP response along with the status char.
            return artykuly.ZapiszArtykul(ListaInsert, prefiks_indeks, cena_Spec,
                cena_spec_dataod, cena_spec_datado, kontr_id, uzyt_id,  ref art_id);
        }

        /// <summary>
        /// Zwraca artykul wyselekcjonowany pod potrzeby marż. Zwraca tylko takie dane artykułu, które są potrzebne do marż.
        /// </summary>
        /// <param name="prefiks_indeks">Prefiks i indeks artykułu rozdzielony znakiem [.]</param>
        [WebMethod]
        public ArticleForMarginDto ZwrocArtykulDlaMarzy(String prefiks_indeks, int nrMag)
        {
            // prefiks_indeks is forwarded unsplit together with nrMag.
            if (!SprawdzAutoryzacje())
                return null;

            SVArtykul artykuly = new SVArtykul();
            return artykuly.ZwrocArtykulDlaMarzy(prefiks_indeks, nrMag);
        }

        /// <summary>
        /// Returns false without reaching SVArtykul when authorization fails.
        /// </summary>
        [WebMethod]
        public Boolean UsunArtykul(int art_id)
        {
            if (!SprawdzAutoryzacje())
                return false;

            SVArtykul artykuly = new SVArtykul();
            return artykuly.UsunArtykul(art_id);
        }


        /// <summary>
        /// SOAP operations cannot share a name, so this overload is published as
        /// ZwrocArtIdPrefiksIndeks and the one-argument overload as ZwrocArtIdKodKreskowy. Renaming
        /// either MessageName changes the operation clients call.
        /// </summary>
        [WebMethod(MessageName = "ZwrocArtIdPrefiksIndeks", Description = "")]
        public int ZwrocArtId(String prefiks, String indeks)
        {
            if (!SprawdzAutoryzacje())
                return -1;

            SVArtykul artykuly = new SVArtykul();
            return artykuly.ZwrocArtId(prefiks, indeks);
        }


        /// <summary>
        /// Single-string overload; like the two-string one it returns -1 on refusal.
        /// </summary>
        [WebMethod(MessageName = "ZwrocArtIdKodKreskowy", Description = "")]
        public int ZwrocArtId(String kodKreskowy)
        {
            if (!SprawdzAutoryzacje())
                return -1;

            SVArtykul artykuly = new SVArtykul();
            return artykuly.ZwrocArtId(kodKreskowy);
        }
        /// <summary>
        /// SVArtykul is created inline and dropped after the call; null on refusal.
        /// </summary>
        [WebMethod]
        public DataTable ZwrocTabelePrefiks()
        {
            if (!SprawdzAutoryzacje())
                return null;

            return new SVArtykul().ZwrocTabelePrefiks();
        }

        /// <summary>
        /// Same space-character convention as ZapiszArtykul: ' ' means the guard refused, and any
        /// other char is the service's result.
        /// </summary>
        [WebMethod]
        public char ZapiszPrefiks(List<String> ListaInsert, String prefiks, int uzty_id)
        {
            if (!SprawdzAutoryzacje())
                return ' ';
            SVArtykul artykuly = new SVArtykul();
            return artykuly.ZapiszPrefiks(ListaInsert, prefiks, uzty_id);
        }

        /// <summary>
        /// pref_id is forwarded last, after uzyt_id, matching the service parameter order.
        /// </summary>
        [WebMethod]
        public char AktualizujPrefiks(List<String> ListaUpdate, String prefiks, int uzyt_id, int pref_id)
        {
            if (!SprawdzAutoryzacje())
                return ' ';
            SVArtykul artykuly = new SVArtykul();
            return artykuly.AktualizujPrefiks(ListaUpdate, prefiks, uzyt_id, pref_id);
        }

        /// <summary>
        /// Takes the prefix string itself rather than a numeric id, unlike UsunRotacje, which takes
        /// rot_id.
        /// </summary>
        [WebMethod]
        public Boolean UsunPrefiks(String pref)
        {
            if (!SprawdzAutoryzacje())
                return false;

            SVArtykul artykuly = new SVArtykul();
            return artykuly.UsunPrefiks(pref);
        }

        /// <summary>
        /// Same pattern as ZwrocTabelePrefiks: an inline SVArtykul, with null on refusal.
        /// </summary>
        [WebMethod]
        public DataTable ZwrocTabeleRotacja()
        {
            if (!SprawdzAutoryzacje())
                return null;

            return new SVArtykul().ZwrocTabeleRotacja();
        }

        /// <summary>
        /// A space char on refusal; otherwise the status char from SVArtykul.ZapiszRotacje.
        /// </summary>
        [WebMethod]
        public char ZapiszRotacje(List<String> ListaInsert, String nazwaRotacji, int uzty_id)
        {
            if (!SprawdzAutoryzacje())
                return ' ';

            var artykuly = new SVArtykul();
            return artykuly.ZapiszRotacje(ListaInsert, nazwaRotacji, uzty_id);
        }

        /// <summary>
        /// rot_id is forwarded last, mirroring how AktualizujPrefiks passes pref_id.
        /// </summary>
        [WebMethod]
        public char AktualizujRotacje(List<String> ListaUpdate, String nazwaRotacji, int uzyt_id, int rot_id)
        {
            if (!SprawdzAutoryzacje())
                return ' ';

            var artykuly = new SVArtykul();
            return artykuly.AktualizujRotacje(ListaUpdate, nazwaRotacji, uzyt_id, rot_id);
        }

        /// <summary>
        /// Returns false on refusal without calling the service.
        /// </summary>
        [WebMethod]
        public Boolean UsunRotacje(int rot_id)
        {
            if (!SprawdzAutoryzacje())
                return false;

            var artykuly = new SVArtykul();
            return artykuly.UsunRotacje(rot_id);
        }

        /// <summary>
        /// Here the cache collections go after nrMag and before zwrocStanMP, a different slot than
        /// in ZwrocArtykuly, so each call site has to follow its own service signature.
        /// </summary>
        [WebMethod]
        public String[] ZwrocListeSkladowychZestawu(int zestaw_id, int waluta, int waluta_domyslna, int nrMag, bool zwrocStanMP)
        {
            if (!SprawdzAutoryzacje())
                return null;

            SVArtykul artykuly = new SVArtykul();
            return artykuly.ZwrocListeSkladowychZestawu(zestaw_id, waluta, waluta_domyslna, nrMag, cacheSlowniki.Przeliczniki,
                cacheSlowniki.KursyExportowe, cacheSlowniki.KursyDetaliczne, zwrocStanMP);
        }

        /// <summary>
        /// Published under a different name from the service method it calls,
        /// SVArtykul.ZapiszZestaw; zest_id, znacznik and listaInsert go through in the same order.
        /// </summary>
        [WebMethod]
        public Boolean ZapiszArtykulZestaw(int zest_id, int znacznik, String[] listaInsert)
        {
            if (!SprawdzAutoryzacje())
                return false;

            SVArtykul Artykuly = new SVArtykul();
            return Artykuly.ZapiszZestaw(zest_id, znacznik, listaInsert);
        }

        /// <summary>
        /// Returns -1 as a decimal on refusal; otherwise the service's value for artId between
        /// dataOd and dataDo.
        /// </summary>
        [WebMethod]
        public decimal UtraconaSprzedaz(int artId, DateTime dataOd, DateTime dataDo)
        {
            if (!SprawdzAutoryzacje())
                return -1;

            SVArtykul Artykuly = new SVArtykul();
            return Artykuly.UtraconaSprzedaz(artId, dataOd, dataDo);
        }

        /// <summary>
        /// Takes the id as decimal, unlike the int ids elsewhere in this class, and forwards it
        /// without conversion.
        /// </summary>
        [WebMethod]
        public String DajArtykul(decimal id_artykulu)
        {
            if (!SprawdzAutoryzacje())
                return null;

            SVArtykul Artykuly = new SVArtykul();
            return Artykuly.DajArtykul(id_artykulu);
        }

        /// <summary>
        /// All three values, including typ_zamiennika, go to SVArtykul unchanged.
        /// </summary>
        [WebMethod]
        public Boolean ZapiszZamiennik(int art_id, int zam_id, int typ_zamiennika)
        {
            if (!SprawdzAutoryzacje())
                return false;

            SVArtykul Artykuly = new SVArtykul();
            return Artykuly.ZapiszZamiennik(art_id, zam_id, typ_zamiennika);

        }

        /// <summary>
        /// Takes the same three arguments as ZapiszZamiennik and forwards them unchanged; false on
        /// refusal.
        /// </summary>
        [WebMethod]
        public Boolean UsunZamiennik(int art_id, int zam_id, int typ_zamiennika)
        {
            if (!SprawdzAutoryzacje())
                return false;

            SVArtykul Artykuly = new SVArtykul();
            return Artykuly.UsunZamiennik(art_id, zam_id, typ_zamiennika);
        }

        /// <summary>
        /// The third argument is named typ here but fills the same position as typ_zamiennika in
        /// the sibling methods.
        /// </summary>
        [WebMethod]
        public Boolean EdytujZamiennik(int art_id, int zam_id, int typ)
        {
            if (!SprawdzAutoryzacje())
                return false;

            SVArtykul Artykuly = new SVArtykul();
            return Artykuly.EdytujZamiennik(art_id, zam_id, typ);
        }

        /// <summary>
        /// Calls the full ZwrocListeZamiennikow overload, with the three cache collections placed
        /// after nrMag. ZwrocListeZamiennikowRap further down calls the two-argument overload,
        /// which receives no cache data.
        /// </summary>
        [WebMethod]
        public String[] ZwrocListeZamiennikow(int art_id, int kontrId, char ujemny_rabat, int waluta, int waluta_domyslna, Boolean zaladujCene,
            int nrMag, Boolean zwrocStanMP, Boolean czyTylkoPriorytetowe, Boolean loadAll)
        {
            if (!SprawdzAutoryzacje())
                return null;

            SVArtykul Artykuly = new SVArtykul();
            return Artykuly.ZwrocListeZamiennikow(art_id, kontrId, ujemny_rabat, waluta, waluta_domyslna, zaladujCene,
                nrMag, cacheSlowniki.Przeliczniki, cacheSlowniki.KursyExportowe, cacheSlowniki.KursyDetaliczne, zwrocStanMP, czyTylkoPriorytetowe, loadAll);
        }

        /// <summary>
        /// The whole array and uzyt_id are passed in one call; false on refusal.
        /// </summary>
        [WebMethod]
        public Boolean ZapiszCeneZbytu(String[] listaCenZbytu, int uzyt_id)
        {
            if (!SprawdzAutoryzacje())
                return false;

            var artykuly = new SVArtykul();
            return artykuly.ZapiszCeneZbytu(listaCenZbytu, uzyt_id);
        }

        /// <summary>
        /// The cache collections are placed after tryb, with zwrocStanMP and tylko_niezerowe
        /// following them. Note that tryb is an int here, while ZwrocArtykuly takes
        /// TrybFiltrowaniaDanych.
        /// </summary>
        [WebMethod]
        public String[] ZwrocArtykulySzukaj(int kontrId, String filtr, char ujemny_rabat, String pole_sort, Boolean tylko_aktywne,
            int waluta, int waluta_domyslna, int nrMag, Boolean zaladujCeny, int tryb, Boolean zwrocStanMP, bool tylko_niezerowe)
        {
            if (!SprawdzAutoryzacje())
                return null;

            SVArtykul artykuly = new SVArtykul();
            return artykuly.ZwrocArtykulySzukaj(kontrId, filtr, ujemny_rabat, pole_sort, tylko_aktywne, waluta, waluta_domyslna,
                nrMag, zaladujCeny, tryb, cacheSlowniki.Przeliczniki, cacheSlowniki.KursyExportowe, cacheSlowniki.KursyDetaliczne,
                zwrocStanMP, tylko_niezerowe);
        }

        /// <summary>
        /// null on refusal; otherwise the array from SVArtykul for art_id.
        /// </summary>
        [WebMethod]
        public String[] WczytajNumeryArtykulu(int art_id)
        {
            if (!SprawdzAutoryzacje())
                return null;

            SVArtykul artykuly = new SVArtykul();
            return artykuly.WczytajNumeryArtykulu(art_id);
        }

        /// <summary>
        /// numery goes through unchanged; any validation of its entries is left to the service.
        /// </summary>
        [WebMethod]
        public Boolean ZapiszDodatkoweNumeryArtykulu(int art_id, String[] numery)
        {
            if (!SprawdzAutoryzacje())
                return false;

            SVArtykul artykuly = new SVArtykul();
            return artykuly.ZapiszDodatkoweNumeryArtykulu(art_id, numery);
        }

        /// <summary>
        /// Nine arguments are forwarded in declaration order; aktywny is a String and is not
        /// converted here.
        /// </summary>
        [WebMethod]
        public Boolean ZapiszArtykulRegeneracja(int artzr_id, decimal cenaZbytu, int nrWalZbytu, int nr_jm, int nrStavkiVat,
            int uzyt_id, int manager_id, String opis, String aktywny)
        {
            if (!SprawdzAutoryzacje())
                return false;

            SVArtykul artykuly = new SVArtykul();
            return artykuly.ZapiszArtykulRegeneracja(artzr_id, cenaZbytu, nrWalZbytu, nr_jm, nrStavkiVat,
            uzyt_id, manager_id, opis, aktywny);
        }

        /// <summary>
        /// Takes regeneracja_id instead of artzr_id and adds tylko_fa, which is also a String
        /// passed without conversion.
        /// </summary>
        [WebMethod]
        public Boolean EdytujArtykulRegeneracja(int regeneracja_id, decimal cenaZbytu, int nrWalZbytu, int nrJM, int nrStawkiVat,
            int uzyt_id, int manager_id, String opis, String aktywny, String tylko_fa)
        {
            if (!SprawdzAutoryzacje())
                return false;

            SVArtykul artykuly = new SVArtykul();
            return artykuly.EdytujArtykulRegeneracja(regeneracja_id, cenaZbytu, nrWalZbytu, nrJM, nrStawkiVat,
                uzyt_id, manager_id, opis, aktywny, tylko_fa);
        }

        /// <summary>
        /// Same parameter shape and null-on-refusal rule as ZwrocArtykul, applied to idReg.
        /// </summary>
        [WebMethod]
        public String ZwrocArtykulRegenerowany(int idReg, int kontrId, int waluta, bool zaladujCeny, int nrMag, bool zwrocStanMP)
        {
            if (!SprawdzAutoryzacje())
                return null;

            SVArtykul artykuly = new SVArtykul();
            return artykuly.ZwrocArtykulRegenerowany(idReg, kontrId, waluta, zaladujCeny, nrMag, zwrocStanMP);
        }

        /// <summary>
        /// The entries of lista_artid_regid are passed untouched; the wrapper neither splits nor
        /// checks them.
        /// </summary>
        [WebMethod]
        public Boolean ZapiszMapowanieRegeneracji(String[] lista_artid_regid)
        {
            if (!SprawdzAutoryzacje())
                return false;

            SVArtykul artykuly = new SVArtykul();
            return artykuly.ZapiszMapowanieRegeneracji(lista_artid_regid);
        }

        /// <summary>
        /// Calls the two-argument SVArtykul.ZwrocListeZamiennikow, so none of the cache collections
        /// are passed.
        /// </summary>
        [WebMethod]
        public String[] ZwrocListeZamiennikowRap(int art_id, int nrMag)
        {
            if (!SprawdzAutoryzacje())
                return null;

            SVArtykul artykuly = new SVArtykul();
            return artykuly.ZwrocListeZamiennikow(art_id, nrMag);
        }

        /// <summary>
        /// A refused call reads as false, the same as a negative answer from the service.
        /// </summary>
        [WebMethod]
        public Boolean CzyArtykulMaZamiennikiPriorytetowe(int art_id)
        {
            if (!SprawdzAutoryzacje())
                return false;

            SVArtykul Artykuly = new SVArtykul();
            return Artykuly.CzyArtykulMaZamiennikiPriorytetowe(art_id);
        }

        /// <summary>
        /// Same false-on-refusal rule as CzyArtykulMaZamiennikiPriorytetowe.
        /// </summary>
        [WebMethod]
        public Boolean SprawdzRuchNaArtykule(int art_id)
        {
            if (!SprawdzAutoryzacje())
                return false;

            SVArtykul Artykuly = new SVArtykul();
            return Artykuly.SprawdzRuchNaArtykule(art_id);
        }

        /// <summary>
        /// oferowany is a String flag passed through as received.
        /// </summary>
        [WebMethod]
        public String[] ZwrocPrefiksyOfer(int menager_id, String oferowany)
        {
            if (!SprawdzAutoryzacje())
                return null;

            var artykuly = new SVArtykul();
            return artykuly.ZwrocPrefiksyOfer(menager_id, oferowany);
        }

        /// <summary>
        /// -1 on refusal; otherwise the number SVArtykul computes for prefiks.
        /// </summary>
        [WebMethod]
        public int ZwrocNumerKoduKreskowego(string prefiks)
        {
            if (!SprawdzAutoryzacje())
                return -1;

            var artykuly = new SVArtykul();
            return artykuly.ZwrocNumerKoduKreskowego(prefiks);
        }

        /// <summary>
        /// The zapisz flag goes to a single service method together with the other arguments; this
        /// wrapper does not branch on it.
        /// </summary>
        [WebMethod]
        public Boolean ZapiszEdytujKodKreskowy(string kod, int art_id, Boolean zapisz, string typ)
        {
            if (!SprawdzAutoryzacje())
                return false;

            var artykuly = new SVArtykul();
            return artykuly.ZapiszEdytujKodKreskowy(kod, art_id, zapisz, typ);
        }

        [WebMethod]
        public String[] ZwrocListeArtykulowBezKoduImport(String[] listaArt)
        {
            // null on refusal; listaArt is handed to SVArtykul in one call.
            if (!SprawdzAutoryzacje())
                return null;

            SVArtykul artykuly = new SVArtykul();
            return artykuly.ZwrocListeArtykulowBezKoduImport(listaArt);
        }
        [WebMethod]
        public void ZapiszKodKreskowyUniv(int art_id, String[] listaKodow, Boolean czyNadpisacKodyKreskowe)
        {
            // Declared void, so a refused call returns silently. czyNadpisacKodyKreskowe is
            // forwarded for the service to act on.
            if (!SprawdzAutoryzacje())
                return;

            SVArtykul artykuly = new SVArtykul();
            artykuly.ZapiszKodKreskowyUniv(art_id, listaKodow, czyNadpisacKodyKreskowe);
        }

        /// <summary>
        /// Published as ZwrocArtykulyNaPodstawieKodow, but it calls the service method spelled
        /// ZwrocArtykuluNaPodstawieKodow.
        /// </summary>
        [WebMethod]
        public List<ArtykulDto> ZwrocArtykulyNaPodstawieKodow(List<KodKreskowyDto> kodyKreskowe, int idArtykulu)
        {
            if (!SprawdzAutoryzacje())
                return null;

            SVArtykul artykuly = new SVArtykul();
            return artykuly.ZwrocArtykuluNaPodstawieKodow(kodyKreskowe, idArtykulu);
        }

        /// <summary>
        /// null on refusal; otherwise the array from SVArtykul for art_id.
        /// </summary>
        [WebMethod]
        public String[] ZwrocListeKodowKreskowych(int art_id)
        {
            if (!SprawdzAutoryzacje())
                return null;

            SVArtykul artykuly = new SVArtykul();
            return artykuly.ZwrocListeKodowKreskowych(art_id);
        }

        [WebMethod]
        public String[] ZapiszListeKodowImport(String[] listaKodow)
        {
            // The import list is forwarded whole and the service's array is returned as is.
            if (!SprawdzAutoryzacje())
                return null;

            SVArtykul artykuly = new SVArtykul();
            return artykuly.ZapiszListeKodowImport(listaKodow);
        }

        /// <summary>
        /// Zwraca artykuly wraz ze stanem.
        /// </summary>
        [WebMethod]
        public String[] ZaladujArtykulyStany(String prefiks, Boolean tylko_reg, int nr_magazynu)
        {
            // null on refusal; the three filter values go through unchanged.
            if (!SprawdzAutoryzacje())
                return null;

            SVArtykul artykuly = new SVArtykul();

            return artykuly.ZaladujArtykulyStany(prefiks, tylko_reg, nr_magazynu);
        }

        [WebMethod]
        public string ZwrocPrefiksIndeksKodKreskowy(string kod)
        {
            // null on refusal; otherwise the string SVArtykul builds for kod.
            if (!SprawdzAutoryzacje())
                return null;

            SVArtykul artykuly = new SVArtykul();
            return artykuly.ZwrocPrefiksIndeksKodKreskowy(kod);
        }

        [WebMethod]
        public String[] PobierzFiltrArtykuluPoKodzieKreskowym(string typ, string kod, string kolumna)
        {
            // The guard is written as an if/else here, and a refused call gets a two-element array
            // instead of null, so callers that index into the result keep the same shape.
            if (this.SprawdzAutoryzacje())
            {
                var arty = new SVArtykul();
                // The service returns a tuple: Item1 is turned into text with Convert.ToString,
                // and Item2 fills the second slot as is.
                var wynik = arty.OdwolajSieDoArtykuluNaPodstawieKoduKreskowego(typ, kod, kolumna);

                return new[] {
                    Convert.ToString(wynik.Item1),
                    wynik.Item2
                };
            }
            else
            {
                // Same layout as the success array: "0" in the first slot and an empty string in
                // the second.
                return new[] {"0", ""};
            }

        }

        /// <summary>
        /// Zapisuje ścieżkę do zdjęc z konfiguracji programu, a następnie tworzy nowe powiązanie do każdego prefiksu
        /// </summary>
        /// <param name="iSciezka">Ścieżka</param>
        /// <param name="iPrefiksy">Prefiks</param>
        [WebMethod]
        public void ZapiszSciezkiISynchronizuj(string iSciezka, string iPrefiksy)
        {
            // Declared void, so a refused call returns silently; iPrefiksy is a single string
            // handed over unsplit.
            if (!SprawdzAutoryzacje())
                return;

            SVArtykul artykuly = new SVArtykul();
            artykuly.ZapiszSciezkiISynchronizuj(iSciezka, iPrefiksy);
        }

        [WebMethod]
        public String[] ZwrocSciezkiZdjecDoPrefiksow()
        {
            // null on refusal; otherwise the array from SVArtykul.
            if (!SprawdzAutoryzacje())
                return null;

            SVArtykul artykuly = new SVArtykul();
            return artykuly.ZwrocSciezkiZdjecDoPrefiksow();
        }

        [WebMethod]
        public DataTable ZaladujZamowieniaDlaArtykulu(int art_id, int filia_id, String dataOd)
        {
            // dataOd arrives as a String and is not parsed here.
            if (!SprawdzAutoryzacje())
                return null;

            SVArtykul Artykuly = new SVArtykul();
            return Artykuly.ZaladujZamowieniaDlaArtykulu(art_id, filia_id, dataOd);
        }

        [WebMethod]
        public int[] ZwrocArtykulyZastepowane(int artId)
        {
            // null on refusal rather than an empty array.
            if (!SprawdzAutoryzacje())
                return null;

            SVArtykul artykuly = new SVArtykul();
            return artykuly.ZwrocArtykulyZastepowane(artId);
        }

        [WebMethod]
        public DataTable ZwrocWierszArtykulu(String prefiks, String indeks)
        {
            // As in ZwrocArtykulID, only the Table property of the service result is returned.
            if (!SprawdzAutoryzacje())
                return null;

            SVArtykul artykuly = new SVArtykul();

            return artykuly.ZwrocWierszArtykulu(prefiks, indeks).Table;
        }

        [WebMethod]
        public string[] WeryfikujListeArtykulow(string[] lista)
        {
            // The input array is forwarded whole; the result array comes from SVArtykul.
            if (!SprawdzAutoryzacje())
                return null;

            SVArtykul artykuly = new SVArtykul();
            return artykuly.WeryfikujListeArtykulow(lista);
        }

        /// <summary>
        /// Wywołuje procedurę przeliczającą stan MP
        /// </summary>
        /// <returns>0 - poprawnie, 1 - błąd</returns>
        [WebMethod]
        public Int32 AktualizujStanyMP()
        {
            // The -1 from the guard lies outside the 0 and 1 in the summary, so a caller can tell
            // a refused call from an error the procedure reports.
            if (!SprawdzAutoryzacje())
                return -1;

            SVArtykul artykuly = new SVArtykul();
            return artykuly.AktualizujStanyMP();
        }

        [WebMethod]
        public void AktualizujStanMP(int art_id, int stan)
        {
            // Declared void, so a refused call returns silently without updating stan.
            if (!SprawdzAutoryzacje())
                return;

            SVArtykul artykuly = new SVArtykul();
            artykuly.AktualizujStanMP(art_id, stan);
        }

        [WebMethod]
        public String ZwrocArtykulUtworzyl(int art_id)
        {
            // Returns an empty string on refusal, not null like most string methods here.
            if (!SprawdzAutoryzacje())
                return "";

            SVArtykul artykuly = new SVArtykul();
            return artykuly.ZwrocArtykulUtworzyl(art_id);
        }

        [WebMethod]
        public ArtykulNumerDostawcyDto[] ZwrocNumeryDostawcy(int artId)
        {         
            // null on refusal; the service result is otherwise required by the ToArray call below.
            if (!SprawdzAutoryzacje())
                return null;

            var artykul = new SVArtykul();
            var numery = artykul.ZwrocNumeryDostawcy(artId);

            // ToArray turns the service result into the array type this method declares; nothing
            // is filtered or sorted here.
            return numery.ToArray();
        }

        [WebMethod]
        public int ZapiszNumeryPowiazaneDostawcy(int artId, ArtykulNumerDostawcyDto[] numery)
        {
            // Calls the differently named SVArtykul.ZapiszNumeryPowiazane; -1 marks a refused
            // call.
            if (!SprawdzAutoryzacje())
                return -1;

            var artyk = new SVArtykul();
            return artyk.ZapiszNumeryPowiazane(artId, numery);
        }

        [WebMethod]
        public int UsunNumeryPowiazaneDostawcy(int artId, int kontrId)
        {
            // -1 on refusal; otherwise the service's integer result for the artId and kontrId
            // pair.
            if (!SprawdzAutoryzacje())
                return -1;

            var artyk = new SVArtykul();
            return artyk.UsunNumeryPowiazaneDostawcy(artId, kontrId);
        }

        [WebMethod]
        public SelroTro.Ogolne.Dto.Artykuly.NumerMotonetDto ZwrocPrefiksIndeks(int artId)
        {
            // null on refusal; the DTO comes from SVArtykul as is.
            if (!SprawdzAutoryzacje())
                return null;

            var artyk = new SVArtykul();
            return artyk.ZwrocPrefiksIndeks(artId);
        }
        [WebMethod]
        public bool ResetTotalState(int locationID, int userID, bool komis_domyslna)
        {
            // Returns false on refusal; all three arguments are forwarded unchanged.
            if (!SprawdzAutoryzacje())
                return false;

            var artyk = new SVArtykul();
            return artyk.ResetTotalState(locationID, userID, komis_domyslna);
        }

        [WebMethod]
        public bool RemoveArticlesFromLocation(int locationID, int userID, bool onlyZeroAndNotDefaultLocations)
        {
            // onlyZeroAndNotDefaultLocations is passed through; this wrapper applies no filtering
            // of its own.
            if (!SprawdzAutoryzacje())
                return false;
            var artyk = new SVArtykul();
            return artyk.RemoveArticlesFromLocation(locationID, userID, onlyZeroAndNotDefaultLocations);
        }


        [WebMethod]
        public List<string> RemoveAllArticlesWithZeroLication(List<int> locationID, int userID)
        {
            // A refused call gets a one-item list containing "error" instead of null, so on
            // refusal the caller still receives a list to iterate.
            if (!SprawdzAutoryzacje())
                return new List<string>(new string[]  { "error"});
            var artyk = new SVArtykul();
            return artyk.RemoveAllArticlesWithZeroLication(locationID, userID);
        }

        [WebMethod]
        public List<Article> GetArticlesForLocationAndWareHouse (int locationID)
        {
            // Returns an empty list on refusal, unlike CheckIfLocationIsDefault, which returns
            // null.
            if (!SprawdzAutoryzacje())
                return new List<Article>();
            var artyk = new SVArtykul();
            return artyk.GetArticlesForLocationAndWareHouse(locationID);
        }

        [WebMethod]
        public bool RemoveArticlesForWareHouse(int wareHouseID, int userID)
        {
            // Returns false on refusal without calling the service.
            if (!SprawdzAutoryzacje())
                return false;
            var artyk = new SVArtykul();
            return artyk.RemoveArticlesForWareHouse(wareHouseID, userID);
        }

        [WebMethod]
        public bool RemoveArticlesWithZeroLocation(int locationID, int userID, bool komis_domyslna)
        {
            // Same argument shape as ResetTotalState; false on refusal.
            if (!SprawdzAutoryzacje())
                return false;

            var artyk = new SVArtykul();
            return artyk.RemoveArticlesWithZeroLocation(locationID, userID, komis_domyslna);
        }

        [WebMethod]
        public List<Article> CheckIfLocationIsDefault(int locationID)
        {
            // Returns null on refusal, even though it has the same return type as
            // GetArticlesForLocationAndWareHouse, which returns an empty list.
            if (!SprawdzAutoryzacje())
                return null;
            var artyk = new SVArtykul();
            return artyk.CheckIfLocationIsDefault(locationID);
        }

        [WebMethod]
        public int GetStandardPositionForArticleById(int articleId)
        {
            // Goes to the discount-group service in _grRabatowa rather than to SVArtykul; 0 on
            // refusal.
            if (!SprawdzAutoryzacje())
                return 0;       

            return _grRabatowa.GetStandardPositionForArticleById(articleId);
        }


        [WebMethod]
        public List<USGrupaRabatowaOnView> GetArticleGroups()
        {
            // null on refusal; the list comes from _grRabatowa unchanged.
            if (!SprawdzAutoryzacje())
                return null;

            return _grRabatowa.GetArticleGroups();
        }

        [WebMethod]
        public DiscoutGroupPosition GetPositionForArticleBiId(int articleId, decimal basePrice = -1)
        {
            // basePrice defaults to -1 in C# and is forwarded unchanged; the web method name
            // differs from the service method GetPositionForArticleById.
            if (!SprawdzAutoryzacje())
                return null;

            return _grRabatowa.GetPositionForArticleById(articleId, basePrice);
        }

        [WebMethod]
        public DiscoutGroupContractorValue.ContractorDiscouts GetContractorDiscoutByArticleId(int contractorId, int profile, string jsondgp)
        {
            // Builds its own SimpleConnectionHandler and DiscoutGroupContractorValue for this call
            // instead of using _grRabatowa.
            if (!SprawdzAutoryzacje())
                return null;

            IConnectionHandler conn = new SimpleConnectionHandler();
            DiscoutGroupContractorValue discoutGroup = new DiscoutGroupContractorValue(conn);

            // jsondgp goes to the service as a JSON string.
            return discoutGroup.GetContractorDiscoutByArticleId(contractorId, profile, jsondgp);
        }

        /// <summary>
        /// The MessageName is distinct from the method name, so this overload and the two-argument
        /// one below are published as separate SOAP operations.
        /// </summary>
        [WebMethod(MessageName = "Change tree schema discout group for article")]
        public bool ChangeArticleDiscoutGroup(int dg, int sg, int rot, int pi, int artId)
        {
            if (!SprawdzAutoryzacje())
                return false;

            return _grRabatowa.ChangeArticleDiscoutGroup(dg, sg, rot, pi, artId);
        }

        /// <summary>
        /// Forwards newDiscoutGroup and art_id, in that order, to the service's two-argument
        /// overload.
        /// </summary>
        [WebMethod]
        public bool ChangeArticleDiscoutGroup(int newDiscoutGroup, int art_id)
        {
            if (!SprawdzAutoryzacje())
                return false;

            return _grRabatowa.ChangeArticleDiscoutGroup(newDiscoutGroup, art_id);
        }

        [WebMethod]
        public string GetStandardArticleGroups()
        {
            // Returns null on refusal, not the JSON text "null".
            if (!SprawdzAutoryzacje())
                return null;

            // The result is serialized with JsonConvert into a string, so callers receive JSON
            // text instead of SOAP-serialized objects.
            return JsonConvert.SerializeObject(_grRabatowa.GetStandardArticleGroups());
        }

        [WebMethod(MessageName = "Set all new articles as handled")]
        public bool SetNewArticlesAsHandled()
        {
            // Exposed under the MessageName given in the attribute instead of the method name;
            // false on refusal.
            if (!SprawdzAutoryzacje())
                return false;

            return new SVArtykul().SetNewArticlesAsHandled();
        }

        [WebMethod(MessageName = "Count new articles")]
        public int CountNewArticles()
        {
            // A refused call returns 0, the same value as an empty count from the service, so the
            // number alone does not show whether the call was authorized.
            if (!SprawdzAutoryzacje()) 
                return 0;
            return new SVArtykul().CountNewArticles();
        }

        [WebMethod]
        public string[] GetArticlesShortInfo(int[] artIds)

        {
            // null on refusal; the int array goes to SVArtykul as received.
            if (!SprawdzAutoryzacje())
                return null;

            return new SVArtykul().GetArticlesShortInfo(artIds);
        }

        [WebMethod]
        public string GetArticleName(string prefix, string index)

        {
            // null on refusal; prefix and index are passed as two separate strings.
            if (!SprawdzAutoryzacje())
                return null;

            return new SVArtykul().GetArticleName(prefix, index);
        }

        [WebMethod]
        public int GetArticleId(string prefix, string index)

        {
            // Returns 0 on refusal, unlike ZwrocArtId and ZwrocArtykulIdMBIZ, which use -1.
            if (!SprawdzAutoryzacje())
                return 0;

            return new SVArtykul().GetArticleId(prefix, index);
        }

        [WebMethod]
        public List<WarehouseStock> ReturnStockStatusForItem(List<int> artIds)
        {

            // Returns an empty list on refusal, so callers can iterate without a null check.
            if (!SprawdzAutoryzacje())
                return new List<WarehouseStock>();

            return new SVArtykul().ReturnStockStatusForItem(artIds);
        }

        [WebMethod]
        public bool RemoveArticleFromLocalisation(Article article, int localisationId, int userId)
        {

            // The Article object arrives from the client and is passed to the service as received,
            // along with both ids.
            if (!SprawdzAutoryzacje())
                return false;

            return new SVArtykul().RemoveArticleFromLocalisation(article, localisationId, userId);
        }


    }

}

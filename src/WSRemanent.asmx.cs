/*
 * Exposes inventory-count (remanent) operations as ASMX SOAP web methods. Every method first calls
 * the inherited SprawdzAutoryzacje and, if that returns false, ends at once with a fixed value
 * chosen for its return type (false, -1, -2, 0, null, an empty string or an empty list) instead of
 * throwing. Otherwise it creates a new service or handler object and passes its arguments on,
 * returning the result unchanged. The class keeps no fields, so nothing is shared between calls
 * and each request works on its own short-lived objects. The Ryn and Komis methods go through
 * SVRemanentRynek, while the partial-inventory methods use the PartialInventory snapshot, scan,
 * localisation and document classes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Services;
using SelroTro.MotoDB;
using SelroTro.MotoDB.Remanent.Services;
using SelroTro.Ogolne.Enums;
using SelroTro.Ogolne.Models.Inventory;
using SelroTro.RemanentRynek.Services;
using SelroTro.MotoDB.Reports.EndOfInvetoryYear.Models;
using SelroTro.MotoDB.Reports.EnedOfInvetoryYear;
using SelroTro.Ogolne.Models;
using SelroTro.MotoDB.Remanent.Abstract;
using SelroTro.Ogolne.Abstractions.Inventory;

namespace SelroTro.ProfiBiznesWS
{
    /// <summary>
    /// Serwis udostępniający metody do remanentu.
    /// </summary>
    [System.Web.Services.WebService(Namespace = "http://inventory-services.example/")]
    public class WSRemanent : WSBazowy
    {
        /// <summary>
        /// The date, filter and only-uncounted flag reach SVRemanentRynek.UsunSnapshotRyn
        /// unchanged, so which snapshot rows are removed is decided there; a false result alone
        /// does not show whether the authorization check or the service produced it.
        /// </summary>
        [WebMethod]
        public bool UsunSnapshotRyn(int nr_magazynu, DateTime data, string filtr, bool tylko_niepoliczone)
        {
            // The check comes before any service object is built, so a refused caller never
            // reaches the database layer; the same ordering is kept in every method below.
            if (!SprawdzAutoryzacje())
                return false;

            return new SVRemanentRynek().UsunSnapshotRyn(nr_magazynu,data,filtr,tylko_niepoliczone);
        }

        /// <summary>
        /// The counted quantity stan is a decimal and is passed through without rounding, together
        /// with the remarks and the zerowanie flag, for one article in one warehouse.
        /// </summary>
        [WebMethod]
        public bool AktualizujArtykulRemanentRyn(int art_id, int nr_magazynu, decimal stan, string uwagi, int uzyt_id, bool zerowanie)
        {
            if (!SprawdzAutoryzacje())
                return false;

            return new SVRemanentRynek().AktualizujArtykulRemanentRyn(art_id,nr_magazynu,stan,uwagi,uzyt_id,zerowanie);
        }

        [WebMethod]
        public bool UtworzDokumentyRemanentRyn(int nr_waluty, int sposob_podsumowania, int filia_id, int uzyt_id)
        {
            if (!SprawdzAutoryzacje())
                return false;

            return new SVRemanentRynek().UtworzDokumentyRemanentRyn(nr_waluty, sposob_podsumowania, filia_id, uzyt_id);
        }

        /// <summary>
        /// Returns the int produced by the service; a refused caller receives -1.
        /// </summary>
        [WebMethod]
        public int UtworzPustyDokRemRyn(string rodzaj, int nr_waluty, int nr_magazynu, int filia_id, int uzyt_id)
        {
            if (!SprawdzAutoryzacje())
                return -1;

            return new SVRemanentRynek().UtworzPustyDokRemRyn(rodzaj, nr_waluty, nr_magazynu, filia_id, uzyt_id);
        }

        [WebMethod]
        public bool UtworzPzKRemRyn(int doksp_id, string numer, int filia_id, int sposob_podsumowania, string stacja, int uzyt_id)
        {
            if (!SprawdzAutoryzacje())
                return false;

            return new SVRemanentRynek().UtworzPzKRemRyn(doksp_id, numer, filia_id, sposob_podsumowania, stacja, uzyt_id);
        }


        /// <summary>
        /// A refused caller gets null rather than an empty array, so clients must handle null
        /// separately from an empty result.
        /// </summary>
        [WebMethod]
        public string[] ZaladujPlusyMinusyRyn(string rodzaj, int filia_id)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return new SVRemanentRynek().ZaladujPlusyMinusyRyn(rodzaj, filia_id);
        }

        /// <summary>
        /// The imported lines in lista are handed over as received; any parsing and validation
        /// happen in the service, which returns its own string array.
        /// </summary>
        [WebMethod]
        public string[] ImportujStanyRyn(string[] lista, int uzyt_id, int nr_magazynu)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return new SVRemanentRynek().ImportujStanyRyn(lista, uzyt_id, nr_magazynu);
        }

        /// <summary>
        /// The remanentKomisu flag is passed to the same service method that handles the other
        /// mode, and -1 is returned on refusal.
        /// </summary>
        [WebMethod]
        public int ZamknijMinusRemRyn(int dok_id, int uzyt_id, int sposob_podsumowania, int filia_id, bool remanentKomisu)
        {
            if (!SprawdzAutoryzacje())
                return -1;

            return new SVRemanentRynek().ZamknijMinusRemRyn(dok_id, uzyt_id, sposob_podsumowania, filia_id, remanentKomisu);
            
        }

        /// <summary>
        /// PodsumowanieRemRyn and PodsumowanieRemKomis take the same warehouse number but call
        /// separate service methods.
        /// </summary>
        [WebMethod]
        public string PodsumowanieRemRyn(int nr_magazynu)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return new SVRemanentRynek().PodsumowanieRemRyn(nr_magazynu);
        }

        [WebMethod]
        public string PodsumowanieRemKomis(int nr_magazynu)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return new SVRemanentRynek().PodsumowanieRemKomis(nr_magazynu);
        }


        /// <summary>
        /// The Ryn and Komis export loaders differ only in the service method they call;
        /// tylko_roznice is forwarded as given.
        /// </summary>
        [WebMethod]
        public string[] ZaladujArtykulyDoEksportuRemanentRyn(int nr_magazynu, bool tylko_roznice)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return new SVRemanentRynek().ZaladujArtykulyDoEksportuRemanentRyn(nr_magazynu,tylko_roznice);
        }

        [WebMethod]
        public string[] ZaladujArtykulyDoEksportuRemanentKomis(int nr_magazynu, bool tylko_roznice)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return new SVRemanentRynek().ZaladujArtykulyDoEksportuRemanentKomis(nr_magazynu, tylko_roznice);
        }

        /// <summary>
        /// Looks up by article, warehouse and mig_id; -1 is the refused value.
        /// </summary>
        [WebMethod]
        public int OdczytajRS_IDRyn(int art_id, int nr_magazynu, int mig_id)
        {
            if (!SprawdzAutoryzacje())
                return -1;

            return new SVRemanentRynek().OdczytajRS_IDRyn(art_id,nr_magazynu,mig_id);
        }


        [WebMethod]
        public bool UzupelnijREGNaRemanencieRyn(int uzyt_id, string[] art_bez_reg)
        {
            if (!SprawdzAutoryzacje())
                return false;

            return new SVRemanentRynek().UzupelnijREGNaRemanencieRyn(uzyt_id, art_bez_reg);
        }

        /// <summary>
        /// The eleven arguments are positional and keep the service's order exactly, including the
        /// char sztywna_cena, so inserting a parameter here means matching the service signature
        /// position by position.
        /// </summary>
        [WebMethod]
        public bool NowaPozycjaMinusRRyn(int art_id, int nr_magazynu, decimal ilosc, decimal cena, int dokmag_id, int waluta_dom, char sztywna_cena, int uzyt_id, string nazwa, int filia_id, int sposob_podsumowania)
        {
            if (!SprawdzAutoryzacje())
                return false;

            return new SVRemanentRynek().NowaPozycjaMinusRRyn(art_id,nr_magazynu,ilosc,cena,dokmag_id,waluta_dom,sztywna_cena,uzyt_id,nazwa, filia_id, sposob_podsumowania);
        }

        /// <summary>
        /// The DataTable is returned as the service built it and is serialized into the SOAP
        /// response; null comes back on refusal.
        /// </summary>
        [WebMethod]
        public DataTable ZaladujListeZeskanowanychRyn(int rs_id)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return new SVRemanentRynek().ZaladujListeZeskanowanychRyn(rs_id);
        }

        /// <summary>
        /// Refusal returns an empty string, not null, and the service always receives null as its
        /// seventh argument because this web signature has no value for it.
        /// </summary>
        [WebMethod]
        public string ZeskanujArtykulRyn(int art_id, int nr_magazynu, string kod, int ilosc, int uzyt_id, int filia_id)
        {
            if (!SprawdzAutoryzacje())
                return "";

            return new SVRemanentRynek().ZeskanujArtykulRyn(art_id,nr_magazynu,kod,ilosc,uzyt_id, filia_id, null);
        }

        [WebMethod]
        public bool UsunPozycjeSkanRyn(int rskan_id, int art_id, int nr_magazynu, decimal stan_docelowy, int uzyt_id)
        {
            if (!SprawdzAutoryzacje())
                return false;

            return new SVRemanentRynek().UsunPozycjeSkanRyn(rskan_id,art_id,nr_magazynu,stan_docelowy, uzyt_id);
        }

        /// <summary>
        /// The decimal result is replaced by -1 when the caller is refused.
        /// </summary>
        [WebMethod]
        public decimal ZwrocStanRZDoRemRyn(int art_id, int nr_magazynu)
        {
            if (!SprawdzAutoryzacje())
                return -1;

            return new SVRemanentRynek().ZwrocStanRZDoRemRyn(art_id,nr_magazynu);
        }

        /// <summary>
        /// The two remaining boolean arguments of the service call are always passed as false
        /// because this web signature does not expose them.
        /// </summary>
        [WebMethod]
        public string[] PrzygotujDaneDoMigawkiRyn(int nr_magazynu, string filtr, bool roznice_jeszcze_raz, int uzyt_id, int filia_id, int art_id_src, bool zerowanie, bool tylko_niezerowe)
        {
            if (!SprawdzAutoryzacje())
                return null;

            // Filled by the service's out parameter and then dropped; only the returned string
            // array goes to the client.
            string[] lista_uwag;
            return new SelroTro.MotoDB.SVRemanentRynek().PrzygotujDaneDoMigawkiRyn(nr_magazynu,filtr,roznice_jeszcze_raz,uzyt_id,filia_id,art_id_src,zerowanie, false, tylko_niezerowe, false, out lista_uwag);
        }

        /// <summary>
        /// The out parameter lista_stanrez is sent back as an extra element of the SOAP response.
        /// </summary>
        [WebMethod]
        public string[] ZaladujSnapshotRyn(string sort, string wartosc_sortu, int rs_id, int rozmiar, int filia_id, int nr_magazynu, bool ostatnia, int tryb, string filtrMig, DateTime filtrData, bool tylko_niezerowe, bool dol_gora, string filtr, out decimal[] lista_stanrez)
        {
            // An out parameter must be assigned on every return path, including the early return
            // after a refused check, so it is set to null first; the service then receives that
            // null by ref and may replace it.
            lista_stanrez = null;

            if (!SprawdzAutoryzacje())
                return null;

            return new SVRemanentRynek().ZaladujSnapshotRyn(sort, wartosc_sortu, rs_id, rozmiar, filia_id, nr_magazynu, ostatnia, tryb, filtrMig, filtrData, tylko_niezerowe, dol_gora, filtr, ref lista_stanrez);
        }

        /// <summary>
        /// Being void, a refused call and a successful one look the same to the client.
        /// </summary>
        [WebMethod]
        public void OdblokujArtykulSnapshotRyn(int rs_id)
        {
            if (!SprawdzAutoryzacje())
                return;

            new SVRemanentRynek().OdblokujArtykulSnapshotRyn(rs_id);
        }

        /// <summary>
        /// Returns an empty string on refusal; the locking logic and the meaning of the returned
        /// text belong to the service.
        /// </summary>
        [WebMethod]
        public string ZablokujArtykulWMigawceRyn(int nr_magazynu, int art_id, int uzyt_id)
        {
            if (!SprawdzAutoryzacje())
                return "";

            return new SVRemanentRynek().ZablokujArtykulWMigawceRyn(nr_magazynu, art_id, uzyt_id);
        }

        /// <summary>
        /// Refreshes by snapshot row rs_id only; an empty string is the refused value.
        /// </summary>
        [WebMethod]
        public string OdswiezArtykulZMigawkiRyn(int rs_id)
        {
            if (!SprawdzAutoryzacje())
                return "";

            return new SVRemanentRynek().OdswiezArtykulZMigawkiRyn(rs_id);
        }

        /// <summary>
        /// Returns the warehouse stock report lines from the service, or null on refusal.
        /// </summary>
        [WebMethod]
        public string[] RaportStanowMagRemanentRyn(int nr_magazynu)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return new SVRemanentRynek().RaportStanowMagRemanentRyn(nr_magazynu);
        }

        [WebMethod]
        public string[] ZaladujSnapshotTylkoRozniceRyn(string filtr, int nr_magazynu, string filtrMig, DateTime filtrData)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return new SVRemanentRynek().ZaladujSnapshotTylkoRozniceRyn(filtr,nr_magazynu,filtrMig,filtrData);
        }

        /// <summary>
        /// data_dodania and tryb are forwarded together with the filters; the export table is built
        /// entirely by the service.
        /// </summary>
        [WebMethod]
        public DataTable ZaladujSnapshotEksportRyn(int filia_id, string filtr, DateTime data_dodania, bool tylko_niezerowe, int tryb)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return new SVRemanentRynek().ZaladujSnapshotEksportRyn(filia_id,filtr,data_dodania,tylko_niezerowe, tryb);
        }

        /// <summary>
        /// Like the snapshot loader, lista_rezerwacji is set to null before the check so the early
        /// return compiles, and then it is filled directly by the service's out parameter.
        /// </summary>
        [WebMethod]
        public string[] SprawdzDanePrzedMigawkaRyn(string filtr, bool roznice_jeszcze_raz, int art_id_src, int nr_magazynu, out string[] lista_rezerwacji)
        {
            lista_rezerwacji = null;

            if (!SprawdzAutoryzacje())
                return null;

            return new SVRemanentRynek().SprawdzDanePrzedMigawkaRyn(filtr,roznice_jeszcze_raz,art_id_src,nr_magazynu,out lista_rezerwacji);
        }

        /// <summary>
        /// ImportPlusaZPlikuRyn and ImportMinusaZPlikuRyn take identical parameters and differ only
        /// in the service method they call.
        /// </summary>
        [WebMethod]
        public string[] ImportPlusaZPlikuRyn(string[] plik, int uzyt_id, int nr_waluty, int nr_magazynu, int filia_id, int sposob_podsumowania)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return new SVRemanentRynek().ImportPlusaZPlikuRyn(plik,uzyt_id,nr_waluty,nr_magazynu,filia_id,sposob_podsumowania);

        }


        [WebMethod]
        public string[] ImportMinusaZPlikuRyn(string[] plik, int uzyt_id, int nr_waluty, int nr_magazynu, int filia_id, int sposob_podsumowania)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return new SVRemanentRynek().ImportMinusaZPlikuRyn(plik,uzyt_id,nr_waluty,nr_magazynu,filia_id,sposob_podsumowania);

        }

        /// <summary>
        /// Returns false on refusal, which a client cannot tell apart from a service result of
        /// false.
        /// </summary>
        [WebMethod]
        public bool SprawdzCzyJestMigawka(int filia_id)
        {
            if (!SprawdzAutoryzacje())
                return false;

            return new SVRemanentRynek().SprawdzCzyJestMigawka(filia_id);
        }

        /// <summary>
        /// Uses -2 as the refused value, unlike the -1 of other int methods.
        /// </summary>
        [WebMethod]
        public int PrzeniesRZNaMinR(int filia_id, int nr_magazynu, int uzyt_id, int sposob_podsumowania)
        {
            if (!SprawdzAutoryzacje())
                return -2;

            return new SVRemanentRynek().PrzeniesRZNaMinR(filia_id, nr_magazynu, uzyt_id, sposob_podsumowania);
        }


        /// <summary>
        /// Metoda aktualizuje lokalizacje
        /// </summary>
        /// <param name="nr_magazynu">Numer magazynu</param>
        /// <param name="uzyt_id">Identyfikator użytkownika</param>
        /// <param name="lokalizacja">Miejsce magazynowania</param>
        /// <param name="RenamentSnapShotId">Id lokalizacji w migawce</param>
        /// <param name="artId">Identyfikator artykulu</param>
        [WebMethod]
        public int AktualizujLokalizacje(int nr_magazynu,int uzyt_id ,string lokalizacja, int RenamentSnapShotId,int artId)
        {
            if (!SprawdzAutoryzacje())
                return -2;

            // The argument order differs from this method's own: artId moves first, and the
            // remaining values follow in a different order, so keep this mapping when editing
            // either signature.
            return new SVRemanentRynek().UpdateLokalizacji(artId, nr_magazynu, uzyt_id, lokalizacja, RenamentSnapShotId);
        }

        /// <summary>
        /// The nullable bool gives a third state: null only when the caller is refused, otherwise
        /// the service's true or false.
        /// </summary>
        [WebMethod]
        public bool? SprawdzCzyRemanentKomisu(int nrMagazynu)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return new SVRemanentRynek().SprawdzCzyRemanentKomisu(nrMagazynu);
        }

        /// <summary>
        /// Pobranie listy niezamkniętych lokalizacji komisowych
        /// </summary>
        /// <returns>lista ciągów -> id mig licznik</returns>
        [WebMethod]
        public string[] ZwrocListeNiezaokoczonychLokKomisowych()
        {
            // Returns null on refusal; the service method takes no parameters and builds the list
            // itself.
            if (!SprawdzAutoryzacje())
                return null;

            return new SVRemanentRynek().ZwrocListeNiezaokoczonychLokKomisowych();
        }

        [WebMethod]
        public ResultReportData ZwrocDaneRaportKonfiguracja(InputEOIYReportData data)
        {
            if (!SprawdzAutoryzacje())
                return null;
            // The generator is constructed around the whole input object and produces the report
            // data in a single call.
            return new EndOfInventoryYearDataGenerator(data).GetDataForReport();
        }

        /// <summary>
        /// Metoda zablokowuje artykuł do edytowania oraz zwraca pozycje w snapshocie
        /// </summary>
        /// <param name="wareHouseID">Identyfikator magazynu</param>
        /// <param name="articleID">Identyfikator aryykułu</param>
        /// <param name="locationID">Identyfikator Lokalizacji</param>
        /// <param name="userID">Identyfikator użytkownika</param>
        [WebMethod]
        public InventoryPartial LockSnapShotForEditing(int wareHouseID,int articleID,decimal locationID,int userID)
        {
            if (!SprawdzAutoryzacje())
                return null;
            
            // The location id is a decimal here and in ReleaseTheLock, and that method takes the
            // same article and location pair.
            return new PartialInventorySnapshotHandler().LockSnapShotForEditing(wareHouseID, articleID, locationID, userID);
        }

        /// <summary>
        /// Despite its name, id is a list of InventoryPartial items, which are forwarded whole to
        /// the scan handler.
        /// </summary>
        [WebMethod]
        public List<SelroTro.Ogolne.Models.Inventory.InventoryPartialScan> GetPositions(List<InventoryPartial> id)
        {
            if (!SprawdzAutoryzacje())
                return null;
            
            return new PartialInventoryScanHandler().GetPositions(id);
        }

        /// <summary>
        /// Both the snapshot id and the location id are decimals and are passed in the same order.
        /// </summary>
        [WebMethod]
        public List<InventoryPartialScan> GetAllScanItems(decimal id,decimal locationID)
        {
            if (!SprawdzAutoryzacje())
                return null;
            
            return new PartialInventoryScanHandler().GetAllScanItems(id,locationID);
        }

        [WebMethod]
        public List<InventoryPartial> GetAllPositionFromSnapShot(int warehouseID, int filia_id, string prefiks_indeks_rem)
        {
            if (!SprawdzAutoryzacje())
                return null;
            
            // Returns all snapshot positions for the warehouse and branch, narrowed by the index
            // prefix the client sends.
            return new PartialInventorySnapshotHandler().GetAllPositionFromSnapShot(warehouseID, filia_id, prefiks_indeks_rem);
        }

        [WebMethod]
        public int ReleaseTheLock(int art_id, decimal locationID)
        {
            // A refused caller gets 0; any other int comes from the handler.
            if(!SprawdzAutoryzacje())
                return 0;
            
            return new PartialInventorySnapshotHandler().ReleaseTheLock(art_id, locationID);
        }

        /// <summary>
        /// Summaryzuje całe drzewko pozycji do reamenetu
        /// </summary>
        [WebMethod]
        public List<SummaryPartialInvetory> SummaryPriceForArticle(int warehouseID)
        {
            // The summary is computed by the snapshot handler for the whole warehouse.
            if (!SprawdzAutoryzacje())
                return null;
            
            return new PartialInventorySnapshotHandler().SummaryPriceForArticle(warehouseID);
        }

        [WebMethod]
        public bool RemoveScanArticle(int idScan)
        {
            if(!SprawdzAutoryzacje())
                return false;
            
            // Removes one scan row by its id; false is the refused value.
            return new PartialInventorySnapshotHandler().RemoveScanArticle(idScan);

        }

        /// <summary>
        /// Void, so a refused call gives the client no signal.
        /// </summary>
        [WebMethod]
        public void ClosePartialInventory(ClosePartialInventoryDTO c)    
        {
            if (!SprawdzAutoryzacje())
                return;

            // The service is used through IGenerateInventoryDocuments, so only that interface's
            // members are reachable here.
            IGenerateInventoryDocuments service = new PartialInventoryService();
            service.ClosePartialInventory(c);
        }    

        [WebMethod]
        public List<UnclosedPartialInventoryDocuments> GetUnclosedDocuments(int branchId)
        {
            // Refusal returns an empty list instead of null, unlike the other list methods in this
            // class.
            if (!SprawdzAutoryzacje())
                return new List<UnclosedPartialInventoryDocuments>();

            // The manager is used through IPartialInventoryDocumentManager, in the same way as the
            // service in ClosePartialInventory.
            IPartialInventoryDocumentManager documentManager = new PartialInventoryDocumentManager();
            return documentManager.GetUnclosedDocuments(branchId);

        }

        [WebMethod]
        public bool IsArticleBlockedByPartialInventory(int articleId,int warehouseId)
        {
            if (!SprawdzAutoryzacje())
                return false;
            
            // The InventorySpecialOperations helper is built around a new snapshot handler and
            // answers for a single article and warehouse pair.
            return new SelroTro.MotoDB.Remanent.Helpers.InventorySpecialOperations(new PartialInventorySnapshotHandler()).IsArticleBlockedByPartialInventory(articleId, warehouseId);
        }  

        /// <summary>
        /// Gives the localisation statuses for one warehouse.
        /// </summary>
        [WebMethod]
        public InventoryLocalisationStatus[] GetWarehouseLocalisationsStatuses(int warehouseId)
        {
            if (!SprawdzAutoryzacje())
                return null;
            
            return new PartialInventoryLocalisationStatusHandler().GetWarehouseLocalisationsStatuses(warehouseId);
        }  
        /// <summary>
        /// Takes no warehouse and returns whatever set the handler provides.
        /// </summary>
        [WebMethod]
        public InventoryLocalisationStatus[] GetLocalisationStatus()
        {
            if (!SprawdzAutoryzacje())
                return null;
            
            return new PartialInventoryLocalisationStatusHandler().GetLocalisationStatus();
        }
        /// <summary>
        /// Both reset and revert are void and call PartialInventoryService directly rather than
        /// through an interface.
        /// </summary>
        [WebMethod]
        public void ResetScanPartialInventory(int userId, int localisationId)
        {
            if (!SprawdzAutoryzacje())
                return;
            
            new PartialInventoryService().ResetPartialRemanentScan(userId, localisationId);
        }

        /// <summary>
        /// Reverts by localisation id only.
        /// </summary>
        [WebMethod]
        public void RevertPartialInventoryProcess(int localisationId)
        {
            if (!SprawdzAutoryzacje())
                return;
            
            new PartialInventoryService().RevertInventoryProcess(localisationId);
        }
        
        /// <summary>
        /// Commission localisation statuses come from SVRemanentRynek rather than from the
        /// partial-inventory status handler used above.
        /// </summary>
        [WebMethod]
        public InventoryLocalisationStatus[] GetWarehouseCommissionLocalisationsStatuses(int warehouseId)
        {
            if (!SprawdzAutoryzacje())
                return null;
            
            return new SVRemanentRynek().GetWarehouseCommissionLocalisationsStatuses(warehouseId);
        }
        
        /// <summary>
        /// Returns null on refusal, otherwise the service's list of commission items for the
        /// warehouse.
        /// </summary>
        [WebMethod]
        public List<CommissionInventoryItem> GetCommissionInventoryItems(int nrMagazynu)
        {
            if (!SprawdzAutoryzacje())
                return null;
            
            return new SVRemanentRynek().GetCommissionInventoryItems(nrMagazynu);
        }
    }
}

/*
 * Exposes report queries as SOAP web methods on a class derived from WSBazowy. Every method
 * follows the same two steps. First it calls the inherited SprawdzAutoryzacje, and on false it
 * returns null (an empty list in GetCustomerStaff) without creating any data-layer object.
 * Otherwise it builds a fresh SVRaport, SVDokument or UserInterfaceDataSource and returns that
 * object's result as is. The class declares no fields, so nothing here is shared between requests.
 * Integer codes are cast to enums only in the two receivables methods; all other arguments are
 * forwarded as received.
 */
namespace SelroTro.ProfiBiznesWS
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Web;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using SelroTro.MotoDB;
    using SelroTro.MotoDB.Reports.Helpers;
    using SelroTro.MotoDB.Reports.ProductGroupSales.Models.Enums;
    using SelroTro.MotoDB.ResponseObjects;
    using SelroTro.MotoDB.Temp;
    using SelroTro.Ogolne.Dto.Raporty.Params;
    using SelroTro.Ogolne.Enums;
    using SelroTro.Ogolne.Models.Reports;
    using ProfiBiznesRynkowy.Dostawy.DTO;
    using ProfiBiznesRynkowy.Dostawy.Queries.Queries;

    /// <summary>
    /// The WebService attribute fixes the XML namespace used in the SOAP messages and the WSDL, so
    /// changing it changes the contract that generated client proxies bind to.
    /// </summary>
    [WebService(Namespace = "http://parts-service.example/")]
    public class WSRaport : WSBazowy
    {
        /// <summary>
        /// Each report method below has this shape. The check runs first, so a refused call never
        /// reaches the data layer, and the caller receives null instead of a report.
        /// </summary>
        [WebMethod]
        public string[] RaportDokumenty(string filtr, int rodzaj_filtra, DateTime data_od, DateTime data_do, string rodzaj_dok, int baza)
        {
            // Only the boolean result of SprawdzAutoryzacje is used here; false ends the call
            // before any data-layer object is created.
            if (!this.SprawdzAutoryzacje())
            {
                return null;
            }

            // Document reports are served by SVDokument, not SVRaport. Arguments are passed by
            // position, so reordering this signature changes which SOAP element feeds which
            // data-layer parameter.
            return new SVDokument().RaportDokumenty(filtr, rodzaj_filtra, data_od, data_do, rodzaj_dok, baza);
        }

        [WebMethod]
        public string RaportZakupyZwroty(int kontr_id, DateTime data_od, DateTime data_do, bool regeneracje)
        {
            if (!this.SprawdzAutoryzacje())
            {
                return null;
            }

            // Also goes to SVDokument; regeneracje is forwarded unchanged as the last argument.
            return new SVDokument().RaportZakupyZwroty(kontr_id, data_od, data_do, regeneracje);
        }

        [WebMethod]
        public string[] RaportDokumentySprzedazyPrefiksy(DateTime dataOd, DateTime dataDo, int kontr_id, string prefiks, int[] nrFilii, int wystawiajacy)
        {
            if (!this.SprawdzAutoryzacje())
            {
                return null;
            }

            // The SOAP operation name ends in Prefiksy while the SVRaport method does not; clients
            // call the web method name, so that name must stay stable when the data-layer method
            // is renamed.
            return new SVRaport().RaportDokumentySprzedazy(dataOd, dataDo, kontr_id, prefiks, nrFilii, wystawiajacy);
        }

        [WebMethod]
        public DataSet RaportWartosciDokumentow(DateTime dataOd, DateTime dataDo, char[] rodzajDok, int[] nrFilii, int kontr_id, string[] rodzZaf, bool poDacieZakupu)
        {
            if (!this.SprawdzAutoryzacje())
            {
                return null;
            }

            // Reached through the GeneratorRaportuWartosciDokumentow member of a new SVRaport
            // rather than a method on SVRaport itself. The result is a DataSet, which can hold
            // more than one table.
            return new SVRaport().GeneratorRaportuWartosciDokumentow.RaportWartosciDokumentow(dataOd, dataDo, rodzajDok, nrFilii, kontr_id, rodzZaf);
        } 

        [WebMethod]
        public decimal[] ReturnDailyTurnover(DateTime date, int branchId)
        {
            if (!this.SprawdzAutoryzacje())
            {
                return null;
            }

            // Uses the DailySalesWorthGenerator member of SVRaport. A refused call yields null,
            // not an empty decimal array, so callers must test for null before indexing.
            return new SVRaport().DailySalesWorthGenerator.ReturnDailyTurnover(date, branchId);
        }

        [WebMethod]
        public DataTable RaportNierotujaceArtykuly(DateTime dataOd, DateTime dataDo, string prefiks, bool tylko_niezerowe, int[] filia, int nrMag)
        {
            if (!this.SprawdzAutoryzacje())
            {
                return null;
            }

            // filia is an array, so one request can name several branches; nrMag and the prefix
            // are forwarded alongside it unchanged.
            return new SVRaport().RaportNierotujaceArtykuly(dataOd, dataDo, prefiks, tylko_niezerowe, filia, nrMag);
        }

        [WebMethod]
        public DataTable RaportUtraconaSprzedaz(DateTime dataOd, DateTime dataDo, string prefiks, int kontr_id)
        {
            if (!this.SprawdzAutoryzacje())
            {
                return null;
            }

            // The four arguments are forwarded in the order SVRaport declares them.
            return new SVRaport().RaportUtraconaSprzedaz(dataOd, dataDo, prefiks, kontr_id);
        }

        [WebMethod]
        public string[] RaportCalosciowy(DateTime dataOd, DateTime dataDo, int nrFilii, int nr_magazynu, bool marzaNaUslugach)
        {
            if (!this.SprawdzAutoryzacje())
            {
                return null;
            }

            // Returns a string array built by SVRaport; marzaNaUslugach is forwarded as the last
            // argument.
            return new SVRaport().RaportCalosciowy(dataOd, dataDo, nrFilii, nr_magazynu, marzaNaUslugach);
        }

        /// <summary>
        /// Two C# overloads share this method name. ASMX cannot publish overloads under one
        /// operation, so MessageName exposes this one as Wierzytelnosci and the next as
        /// WierzytelnosciStanNaDzien, and clients call those names instead.
        /// </summary>
        [WebMethod(MessageName="Wierzytelnosci",Description="")]
        public DataTable ZwrocWierzytelnosciRaport(DateTime dataOd, DateTime dataDo, DateTime terminPlat, int kontr_id, int opcjaSplacenia, int[] filia, string rodzaj, bool aktywni_wszyscy, int nr_obslugi, string fiks, bool warunek, int sposob_plat)
        {
            if (!this.SprawdzAutoryzacje())
            {
                return null;
            }

            // opcjaSplacenia arrives as a plain int and is cast to OpcjeSplacenia here. A C# enum
            // cast does not check that the value is defined, so for example 99 reaches the data
            // layer as an undefined enum value.
            return new SVRaport().ZwrocWierzytelnosciRaport(
                dataOd,
                dataDo,
                terminPlat,
                kontr_id,
                (SelroTro.MotoCls.WierzytelnosciAgregacja.OpcjeSplacenia)opcjaSplacenia,
                filia,
                rodzaj,
                aktywni_wszyscy,
                nr_obslugi,
                fiks,
                warunek,
                sposob_plat);
        }

        /// <summary>
        /// Extends the previous overload with dzien, parametrAgragacji, wszystkiefilieKontrahenta,
        /// iloscDniPrzeterminowanychOd and iloscPrzeterminowanychDo. The eleventh parameter is
        /// wgDatySplaty, where the previous overload has warunek.
        /// </summary>
        [WebMethod(MessageName = "WierzytelnosciStanNaDzien", Description = "")]
        public DataTable ZwrocWierzytelnosciRaport(
            DateTime dataOd, 
            DateTime dataDo, 
            DateTime terminPlat, 
            int kontr_id, 
            int opcjaSplacenia, 
            int[] filia, 
            string rodzaj, 
            bool aktywni_wszyscy, 
            int nr_obslugi, 
            string fiks, 
            bool wgDatySplaty,
            int sposob_plat,
            DateTime dzien,
            int parametrAgragacji,
            bool wszystkiefilieKontrahenta,
            int iloscDniPrzeterminowanychOd,
            int iloscPrzeterminowanychDo)
        { 
            if (!this.SprawdzAutoryzacje())
            {
                return null;
            }

            // Both integer codes are cast without range checks: opcjaSplacenia to OpcjeSplacenia
            // and parametrAgragacji to RodzajAgregacji. The literal null fills the argument
            // between dzien and the aggregation kind, which this web method does not expose to
            // clients.
            return new SVRaport().ZwrocWierzytelnosciRaport(
                dataOd,
                dataDo,
                terminPlat,
                kontr_id,
                    (SelroTro.MotoCls.WierzytelnosciAgregacja.OpcjeSplacenia)opcjaSplacenia,
                filia,
                rodzaj,
                aktywni_wszyscy,
                nr_obslugi,
                fiks,
                wgDatySplaty,
                sposob_plat,
                dzien,
                null,
                (SelroTro.MotoCls.WierzytelnosciAgregacja.RodzajAgregacji)parametrAgragacji,
                wszystkiefilieKontrahenta,
                iloscDniPrzeterminowanychOd,
                iloscPrzeterminowanychDo);
        }

        [WebMethod]
        public DataTable ZwrocDokumentyPlatnosci(DateTime dataOd, DateTime dataDo, int kontr_id, int[] filia, int sposobPlatnosci)
        {
            if (!this.SprawdzAutoryzacje())
            {
                return null;
            }

            // sposobPlatnosci is a plain int, forwarded without conversion, unlike the enum casts
            // in the receivables methods above.
            return new SVRaport().ZwrocDokumentyPlatnosci(dataOd, dataDo, kontr_id, filia, sposobPlatnosci);
        }

        /// <summary>
        /// Several parameters are typed enums or enum arrays
        /// (ProductGroupsSalesReportDocumentsTypeConstraint, ProductGroupsSalesReportGrouping,
        /// ContractorType, ContractorKind). The SOAP serializer therefore exchanges them as their
        /// member names, not raw integers.
        /// </summary>
        [WebMethod]
        public string[] ProductGroupsSalesReport(
            DateTime fromDate,
            DateTime toDate,
            string prefixes,
            int[] branchesIds,
            ProductGroupsSalesReportDocumentsTypeConstraint documentsTypeConstraint,
            bool includeServices,
            bool includeDiscounts,
            bool includeRegenerationArticles,
            int serviceAgentId,
            bool isSummaryByFiksNumber,
            ProductGroupsSalesReportGrouping groupingType,
            ContractorType[] contractorTypes,
            ContractorKind contractorKind,
            bool filterByStaff)
        {
            if (!this.SprawdzAutoryzacje())
            {
                return null;
            }

            // All fourteen arguments go to SVRaport in declared order; the many adjacent bools are
            // matched only by position, so a swap would still compile.
            return new SVRaport().ProductGroupsSalesReport(
                fromDate,
                toDate,
                prefixes,
                branchesIds,
                documentsTypeConstraint,
                includeServices,
                includeDiscounts,
                includeRegenerationArticles,
                serviceAgentId,
                isSummaryByFiksNumber,
                groupingType,
                contractorTypes,
                contractorKind,
                filterByStaff);
        }

        /// <summary>
        /// prefiksy is a List&lt;string&gt;, which ASMX publishes in the WSDL as an array of
        /// strings; paragony, kontr_rodzaj, kontr_fiks and nr_filii follow it positionally.
        /// </summary>
        [WebMethod]
        public DataTable RaportNaglowkiDokumentowSprzedazy(DateTime dataOd, DateTime dataDo, int kontr_id, List<string> prefiksy, bool paragony, string kontr_rodzaj, string kontr_fiks, int nr_filii)
        {
            if (!this.SprawdzAutoryzacje())
            {
                return null;
            }

            return new SVRaport().RaportNaglowkiDokumentowSprzedazy(dataOd, dataDo, kontr_id, prefiksy, paragony, kontr_rodzaj, kontr_fiks, nr_filii);
        }

        /// <summary>
        /// The three discount reports take no parameters; their contents are decided entirely
        /// inside SVRaport.
        /// </summary>
        [WebMethod]
        public DataTable RaportRabaty()
        {
            if (!this.SprawdzAutoryzacje())
            {
                return null;
            }

            return new SVRaport().RaportRabaty();
        }

        [WebMethod]
        public DataTable RaportRabatyKsztaltowanie()
        {
            if (!this.SprawdzAutoryzacje())
            {
                return null;
            }

            return new SVRaport().RaportRabatyKsztaltowanie();
        }

        [WebMethod]
        public DataTable RaportRabatyKsztaltowanieSlowniki()
        {
            if (!this.SprawdzAutoryzacje())
            {
                return null;
            }

            return new SVRaport().RaportRabatyKsztaltowanieSlowniki();
        }

        /// <summary>
        /// czyDolaczDokumentyKasowe and czPodzialNaUzytkownikow are adjacent bools passed by
        /// position, so exchanging them at a call site compiles without warning.
        /// </summary>
        [WebMethod]
        public DataTable RaportDokumentyWgTras(DateTime DataOd, DateTime DataDo, int[] nrFilii, int nrTrasy, int nrSposobPlatnosci, bool czyDolaczDokumentyKasowe, bool czPodzialNaUzytkownikow)
        {
            if (!this.SprawdzAutoryzacje())
            {
                return null;
            }

            return new SVRaport().RaportDokumentyWgTras(DataOd, DataDo, nrFilii, nrTrasy, nrSposobPlatnosci, czyDolaczDokumentyKasowe, czPodzialNaUzytkownikow);
        }

        [WebMethod]
        public DataTable RaportZablokowaniKontrahenci(int kontr_id, int filia_id)
        {
            if (!this.SprawdzAutoryzacje())
            {
                return null;
            }

            return new SVRaport().RaportZablokowaniKontrahenci(kontr_id, filia_id);
        }

        /// <summary>
        /// The four flags mm, wz, sp and wzNieprzypisane are passed positionally and must keep the
        /// order SVRaport.ZaladujArtSprzedazDzien declares.
        /// </summary>
        [WebMethod]
        public DataTable ZaladujArtSprzedazDzien(int nr_magazynu, DateTime data_od, DateTime data_do, bool mm, bool wz, bool sp, bool wzNieprzypisane)
        {           
            if (!this.SprawdzAutoryzacje())
            {
                return null;
            }

            return new SVRaport().ZaladujArtSprzedazDzien(nr_magazynu, data_od, data_do, mm, wz, sp, wzNieprzypisane);
        }

        /// <summary>
        /// filia is an array, as in the other receivables methods, and aktywni_wszyscy and
        /// nr_obslugi are forwarded unchanged.
        /// </summary>
        [WebMethod]
        public DataTable ZwrocWierzytelnosciZestawienieRaport(int kontr_id, int[] filia, bool aktywni_wszyscy, int nr_obslugi)
        {
            if (!this.SprawdzAutoryzacje())
            {
                return null;
            }

            return new SVRaport().ZwrocWierzytelnosciZestawienieRaport(kontr_id, filia, aktywni_wszyscy, nr_obslugi);
        }

        [WebMethod]
        public DataTable RaportUprawnieniaUzytkownikow(bool TylkoAktywni, int filiaId)
        {
            if (!this.SprawdzAutoryzacje())
            {
                return null;
            }

            return new SVRaport().RaportUprawnieniaUzytkownikow(TylkoAktywni, filiaId);
        }

        /// <summary>
        /// docelowo is a single char in the contract and reaches SVRaport unchanged.
        /// </summary>
        [WebMethod]
        public DataTable ZwrocWzPozycjeRaport(DateTime dataOd, DateTime dataDo, int obs_id, char docelowo, bool tylko_nierozliczone, int kontrId, bool wg_fiks, int filia_id)
        {
            if (!this.SprawdzAutoryzacje())
            {
                return null;
            }

            return new SVRaport().ZwrocWzPozycjeRaport(dataOd, dataDo, obs_id, docelowo, tylko_nierozliczone, kontrId, wg_fiks, filia_id);
        }

        /// <summary>
        /// kontrIdLista lets one call cover several contractors; the seven trailing booleans are
        /// matched to SVRaport only by position.
        /// </summary>
        [WebMethod]
        public DataTable RaportZestawieniZakupow(int[] kontrIdLista, string prefiks, DateTime dataOd, DateTime dataDo, int manager_id, bool iDataZakupu, bool iTylkoPodsumowanie, bool iBezRegeneracji, bool sumawPln, bool pozkazFADost, bool tylkoUslugi)
        {
            if (!this.SprawdzAutoryzacje())
            {
                return null;
            }

            return new SVRaport().RaportZestawieniZakupow(kontrIdLista, prefiks, dataOd, dataDo, manager_id, iDataZakupu, iTylkoPodsumowanie, iBezRegeneracji, sumawPln, pozkazFADost, tylkoUslugi);

        }

        [WebMethod]
        public DataTable RaportMagazynPodsumowanie(string prefiks, int nrMag, bool niezerowe)
        {
            if (!this.SprawdzAutoryzacje())
            {
                return null;
            }

            return new SVRaport().RaportMagazynPodsumowanie(prefiks, nrMag, niezerowe);
        }

        /// <summary>
        /// The two warehouse numbers, iMagDoc and iMagZr, are adjacent ints of the same type, so
        /// their order here must match the data-layer method.
        /// </summary>
        [WebMethod]
        public string[] DajDaneDoRaportuDokumentowMM(DateTime iDataOd, DateTime iDataDo, int iMagDoc, int iMagZr, int iKontr_id)
        {
            if (!this.SprawdzAutoryzacje())
            {
                return null;
            }

            return new SVRaport().DajDaneDoRaportuDokumentowMM(iDataOd, iDataDo, iMagDoc, iMagZr, iKontr_id);
        }

        [WebMethod]
        public string[] DajDaneDoRaportuNieoddanychRegeneracji(int iNumerMagazynu, string prefiksy, int kontrId)
        {
            if (!this.SprawdzAutoryzacje())
            {
                return null;
            }

            return new SVRaport().DajDaneDoRaportuNieoddanychRegeneracji(iNumerMagazynu, prefiksy, kontrId);
        }

        [WebMethod]
        public string[] DajDaneDoRaportuZalegajacychRegeneracji(int kontrId)
        {
            if (!this.SprawdzAutoryzacje())
            {
                return null;
            }

            return new SVRaport().DajDaneDoRaportuZalegajacychRegeneracji(kontrId);
        }

        /// <summary>
        /// Takes one UserTurnoverReportRepositoryQueryParams object instead of separate arguments,
        /// so a new filter changes that type rather than this signature. ZwrocDokumentyWzWgTras and
        /// GenerateStockReport use the same pattern.
        /// </summary>
        [WebMethod]
        public string[] RaportObrotyPracownikow(UserTurnoverReportRepositoryQueryParams query)
        {
            if (!this.SprawdzAutoryzacje())
            {
                return null;
            }

            return new SVRaport().RaportObrotyPracownikow(query);
        }

        [WebMethod]
        public DataTable ZwrocZastepniki()
        {
            if (!this.SprawdzAutoryzacje())
            {
                return null;
            }

            return new SVRaport().ZwrocZastepniki();
        }

        [WebMethod]
        public string[] RaportKosztSprzedazy(DateTime data_od, DateTime data_do, int kontr_id)
        {
            if (!this.SprawdzAutoryzacje())
            {
                return null;
            }

            return new SVRaport().RaportKosztSprzedazy(data_od, data_do, kontr_id);
        }

        /// <summary>
        /// kontrId is nullable here, unlike the int contractor ids elsewhere, so a null value can
        /// be sent and is passed to SVRaport unchanged.
        /// </summary>
        [WebMethod]
        public string[] RaportZamowieniaInternetowe(DateTime data_od, DateTime data_do, int? kontrId)
        {
            if (!this.SprawdzAutoryzacje())
            {
                return null;
            }

            return new SVRaport().RaportZamowieniaInternetowe(data_od, data_do, kontrId);
        }

        [WebMethod]
        public string[] RaportZamowien(DateTime iDataOd, DateTime iDataDo, string iPrefiks, bool iZamowieniaNieZrealizowane, int iKontrId, int iUtworzylId)
        {
            if (!this.SprawdzAutoryzacje())
            {
                return null;
            }

            return new SVRaport().RaportZamowien(iDataOd, iDataDo, iPrefiks, iZamowieniaNieZrealizowane, iKontrId, iUtworzylId);
        }

        /// <summary>
        /// filtr is an int code forwarded without validation together with the prefix.
        /// </summary>
        [WebMethod]
        public string[] RaportRemanent(int filtr, string prefiks)
        {
            if (!this.SprawdzAutoryzacje())
            {
                return null;
            }

            return new SVRaport().RaportRemanent(filtr, prefiks);
        }

        /// <summary>
        /// Returns a DataSet rather than a single table, built by SVRaport from the two dates
        /// alone.
        /// </summary>
        [WebMethod]
        public DataSet RaportDokumentyXpertis(DateTime dataOd, DateTime dataDo)
        {
            if (!this.SprawdzAutoryzacje())
            {
                return null;
            }

            return new SVRaport().RaportDokumentyXpertis(dataOd, dataDo);
        }

        [WebMethod]
        public DataTable RaportStrefyRegalyMagazyn(string prefiks, bool tylkoAktywne, bool tylkoNiezerowe, string[] listaStref)
        {
            if (!this.SprawdzAutoryzacje())
            {
                return null;
            }

            return new SVRaport().RaportStrefyRegalyMagazyn(prefiks, tylkoAktywne, tylkoNiezerowe, listaStref);
        }

        [WebMethod]
        public string[] ZwrocRemanentBledneKodyKreskowe()
        {
            if (!this.SprawdzAutoryzacje())
            {
                return null;
            }

            return new SVRaport().ZwrocRemanentBledneKodyKreskowe();
        }

        [WebMethod]
        public DataTable RaportWyprzedazy(int kontr_id, DateTime data_od, DateTime data_do)
        {
            if (!this.SprawdzAutoryzacje())
            {
                return null;
            }

            return new SVRaport().RaportWyprzedazy(kontr_id, data_od, data_do);
        }

        [WebMethod]
        public string[] ZwrocSkasowaneOdpietePozycjeWzd(DateTime dataOd, DateTime dataDo)
        {
            if (!this.SprawdzAutoryzacje())
            {
                return null;
            }

            return new SVRaport().ZwrocSkasowaneOdpietePozycjeWzd(dataOd, dataDo);
        }

        /// <summary>
        /// Returns typed UserTurnoverReportLoadIndexesDto items instead of a table. tryb and the
        /// three flags are forwarded unchanged, and refusal yields null, not an empty array.
        /// </summary>
        [WebMethod]
        public UserTurnoverReportLoadIndexesDto[] RaportObrotyPracownikowIndeksy(DateTime data_od, DateTime data_do, int tryb, bool wz_nieprzypisane, bool wz_przypisane, bool korekty, int filia_id, string prefiks, int uzyt_id)
        {
            if (!this.SprawdzAutoryzacje())
            {
                return null;
            }

            return new SVRaport().RaportObrotyPracownikowIndeksy(data_od, data_do, tryb, wz_nieprzypisane, wz_przypisane, korekty, filia_id, prefiks, uzyt_id);
        }

        [WebMethod]
        public DataTable KontrDoRapZablokKontr()
        {
            if (!this.SprawdzAutoryzacje())
            {
                return null;
            }

            return new SVRaport().KontrDoRapZablokKontr();
        }

        /// <summary>
        /// The DocumentsWzByRoutesQuery object is handed to SVRaport unchanged, and the typed
        /// result items come straight back.
        /// </summary>
        [WebMethod]
        public DocumentsWzByRouteQueryResultItem[] ZwrocDokumentyWzWgTras(DocumentsWzByRoutesQuery query)
        {
            if (!this.SprawdzAutoryzacje())
            {
                return null;
            }
            
            return new SVRaport().ZwrocDokumentyWzWgTras(query);
        }

        /// <summary>
        /// The DepotStockReportQuery object goes through unchanged, and the report comes back as a
        /// string array.
        /// </summary>
        [WebMethod]
        public string[] GenerateStockReport(DepotStockReportQuery query)
        {
            if (!this.SprawdzAutoryzacje())
            {
                return null;
            }
            
            return new SVRaport().GenerateStockReport(query);
        }

        /// <summary>
        /// nonLocationReleasedArticlesFlag is forwarded as the last argument after
        /// pokazujTylkoNiezerowe.
        /// </summary>
        [WebMethod]
        public DataTable RaportTowarNaLokalizacje(int idMag, string lokalizacja_nazwa, bool pokazujTylkoNiezerowe, bool nonLocationReleasedArticlesFlag)
        {
            if (!this.SprawdzAutoryzacje())
            {
                return null;
            }

            return new SVRaport().RaportTowarNaLokalizacje(idMag, lokalizacja_nazwa, pokazujTylkoNiezerowe, nonLocationReleasedArticlesFlag);
        }

        [WebMethod]
        public DataTable RaportWydanieTowaru(DateTime dataOd, DateTime dataDo, int uzytkownik_id, int filia_id)
        {
            if (!this.SprawdzAutoryzacje())
            {
                return null;
            }

            return new SVRaport().RaportWydanieTowaru(dataOd, dataDo, uzytkownik_id, filia_id);
        }

        /// <summary>
        /// This is the only method here that answers a refused call with an empty
        /// List&lt;CustomerStaff&gt; instead of null, so refusal looks like an empty result. It is
        /// also the only one served by UserInterfaceDataSource.
        /// </summary>
        [WebMethod]
        public List<CustomerStaff> GetCustomerStaff()
        {
            if (!this.SprawdzAutoryzacje())
            {
                return new List<CustomerStaff>();
            }

            return new UserInterfaceDataSource().GetCustomerStaff();
        }

        [WebMethod]
        public DataTable RaportKodyGTUNaDokumentach(DateTime dataOd, DateTime dataDo, char rodzajDok)
        {
            if (!this.SprawdzAutoryzacje())
            {
                return null;
            }

            return new SVRaport().RaportKodyGTUNaDokumentach(dataOd, dataDo, rodzajDok);
        }

        /// <summary>
        /// gtuCodes uses the GTUKod type from SelroTro.MotoCls; the three booleans after it are
        /// forwarded in the same order.
        /// </summary>
        [WebMethod]
        public DataTable GetGtuMppArticles(ArticleGtuMppFilter filters, List<SelroTro.MotoCls.GTUKod> gtuCodes, bool mpp, bool hasGtu, bool articlesWithMoreThanZeroQuantit)
        {
            if (!this.SprawdzAutoryzacje())
            {
                return null;
            }

            return new SVRaport().GetGtuMppArticles(filters, gtuCodes, mpp, hasGtu, articlesWithMoreThanZeroQuantit);
        }

        [WebMethod]
        public DataTable GetContractorMotoProfitHistory(int kontr_id, DateTime dateFrom)
        {
            if (!this.SprawdzAutoryzacje())
            {
                return null;
            }

            return new SVRaport().GetContractorMotoProfitHistory(kontr_id, dateFrom);
        }

        /// <summary>
        /// Takes only dateFrom; the method above takes kontr_id as well, and both return a
        /// DataTable from SVRaport.
        /// </summary>
        [WebMethod]
        public DataTable GetAllContractorsMotoProfitHistory(DateTime dateFrom)
        {
            if (!this.SprawdzAutoryzacje())
            {
                return null;
            }

            return new SVRaport().GetAllContractorsMotoProfitHistory(dateFrom);
        }
    }
}

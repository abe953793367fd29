/*
 * Exposes import and export operations as SOAP web methods, each guarded by the inherited
 * SprawdzAutoryzacje check before any work is done. Most methods create a fresh SVImportEksport
 * per call and pass their arguments straight through, so the class holds no state between
 * requests; a few use SVArtykul or OptiSyncService the same way. When the check fails, the older
 * methods return a sentinel (null, -1, false or 0) or simply return, while the Xpertis and JPK
 * exports throw AuthenticationException. Those exports open one database connection per call, wire
 * repositories, AutoMapper profiles and query handlers around it, and run a single query. The JPK
 * exports then turn the result into a byte array with JpkXmlSerializer before the connection is
 * disposed.
 */
#region

using System;
using System.Data;
using System.Linq;
using System.Security.Authentication;
using System.Web.Services;
using AutoMapper;
using SelroTro.MotoCls.WierzytelnosciAgregacja;
using SelroTro.MotoDB;
using SelroTro.MotoDB.Dtos;
using SelroTro.MotoDB.Exports.Accounting.Jpk;
using SelroTro.MotoDB.Exports.Accounting.Jpk.JpkDepot;
using SelroTro.MotoDB.Exports.Accounting.Xpertis.Repositories;
using SelroTro.MotoDB.OptiSync;
using SelroTro.MotoDB.Slowniki;
using SelroTro.Ogolne.Integracje.Accounting.Jpk;
using SelroTro.Ogolne.Integracje.Accounting.Xpertis;
using SelroTro.Ogolne.Integracje.Accounting.Xpertis.Repositories;
using ProfiBiznesRynkowy.Integracje.Exports.Accounting.Jpk.Depot.Queries;
using ProfiBiznesRynkowy.Integracje.Exports.Accounting.Jpk.Factories;
using ProfiBiznesRynkowy.Integracje.Exports.Accounting.Jpk.Invoices;
using ProfiBiznesRynkowy.Integracje.Exports.Accounting.Jpk.Profiles;
using ProfiBiznesRynkowy.Integracje.Exports.Accounting.Jpk.Queries.Handlers;
using ProfiBiznesRynkowy.Integracje.Exports.Accounting.Xpertis.Profiles;
using ProfiBiznesRynkowy.Integracje.Exports.Accounting.Xpertis.Queries;
using ProfiBiznesRynkowy.Integracje.Exports.Accounting.Xpertis.Queries.Handlers;
using ProfiBiznesRynkowy.Integrations.Jpk.Definitions.Abstractions;
using ProfiBiznesRynkowy.Integrations.Jpk.Definitions.Queries;
using ProfiBiznesRynkowy.Integrations.Jpk.Definitions.Xml;

#endregion

namespace SelroTro.ProfiBiznesWS
{
    /// <summary>
    /// Komponent implementujący usługi internetowe dotyczące importów/eksportów
    /// </summary>
    [WebService(Namespace = "http://selrotro.pl/")]
    public class WSImportEksport : WSBazowy
    {
        #region Import

        /// <summary>
        /// Every web method below begins with the same authorization gate. Here a refused call
        /// returns null without touching the database, so a null result may also mean the caller
        /// was not authorized.
        /// </summary>
        [WebMethod]
        public DataTable ZwrocKolumny(string tabela)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new SVImportEksport().ZwrocKolumny(tabela));
        }

        /// <summary>
        /// The table name, column list and condition are forwarded to SVImportEksport exactly as
        /// received; this layer neither inspects nor rewrites them.
        /// </summary>
        [WebMethod]
        public DataTable ZwrocDaneDoExportu(string tabela, string kolumny, string warunek)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new SVImportEksport().ZwrocDaneDoExportu(tabela, kolumny, warunek));
        }

        /// <summary>
        /// The dictionary methods that follow forward slownikOdwrocony unchanged, so the shape of
        /// the returned array is decided entirely by SVImportEksport.
        /// </summary>
        [WebMethod]
        public string[] DajSlownikWaluty(bool slownikOdwrocony)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new SVImportEksport().DajSlownikWaluty(slownikOdwrocony));
        }

        [WebMethod]
        public string[] DajSlownikStawkiVAT(bool slownikOdwrocony)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new SVImportEksport().DajSlownikStawkiVAT(slownikOdwrocony));
        }

        /// <summary>
        /// parentNot0 is forwarded next to the inversion flag, in the same order as the service
        /// parameters.
        /// </summary>
        [WebMethod]
        public string[] DajSlownikGrupyRabatowe(bool slownikOdwrocony, bool parentNot0)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new SVImportEksport().DajSlownikGrupyRabatowe(slownikOdwrocony, parentNot0));
        }

        /// <summary>
        /// Unlike its siblings this method takes no flag and always passes false as the single
        /// argument to SVImportEksport.
        /// </summary>
        [WebMethod]
        public string[] DajSlownikPodgrupyRabatowe()
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new SVImportEksport().DajSlownikPodgrupyRabatowe(false));
        }

        [WebMethod]
        public string[] DajSlownikJednostkiMiary(bool slownikOdwrocony)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new SVImportEksport().DajSlownikJednostkiMiary(slownikOdwrocony));
        }

        [WebMethod]
        public string[] DajSlownikSposobyPlatnosci(bool slownikOdwrocony)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new SVImportEksport().DajSlownikSposobyPlatnosci(slownikOdwrocony));
        }

        /// <summary>
        /// The import methods return the string arrays built by SVImportEksport. nadpiszIstniejace
        /// and uzytId are passed through, so the overwrite behaviour and the acting user id are
        /// applied there.
        /// </summary>
        [WebMethod]
        public string[] ImportGrupRabatowych(string[] listaGrupRabatowych, bool nadpiszIstniejace, int uzytId)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new SVImportEksport().ImportGrupRabatowych(listaGrupRabatowych, nadpiszIstniejace, uzytId));
        }

        /// <summary>
        /// pola and typy are forwarded together with the data rows, in the order the service
        /// expects; no length check between the arrays is done here.
        /// </summary>
        [WebMethod]
        public string[] ImportKontrahentow(string[] pola, string[] typy,
            string[] listaKontrahentow, bool nadpiszIstniejace, int uzytId)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new SVImportEksport().ImportKontrahentow(pola, typy,
                listaKontrahentow, nadpiszIstniejace, uzytId));
        }

        /// <summary>
        /// nazwaKlucza is handed on as given, alongside the same pola and typy pair used by the
        /// import methods.
        /// </summary>
        [WebMethod]
        public string[] AktualizacjaKontrahentow(string[] pola, string[] typy, string[] listaKontr, int uzyt_id,
            string nazwaKlucza)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new SVImportEksport().AktualizacjaKontrahentow(pola, typy, listaKontr, uzyt_id, nazwaKlucza));
        }

        /// <summary>
        /// Both the processed list and listaArtykulowOryginal are forwarded, so the service
        /// receives the two arrays side by side.
        /// </summary>
        [WebMethod]
        public string[] ImportArtykulow(string[] pola, string[] typy,
            string[] listaArtykulow, bool nadpiszIstniejace, int uzytId, string[] listaArtykulowOryginal)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new SVImportEksport().ImportArtykulow(pola, typy,
                listaArtykulow, nadpiszIstniejace, uzytId, listaArtykulowOryginal));
        }


        /// <summary>
        /// nrMagazynu and uzyt_id are passed through unchanged; the magazine update itself happens
        /// in SVImportEksport.
        /// </summary>
        [WebMethod]
        public string[] AktualizacjaMagazynu(string[] pola, string[] typy, string[] dane,
            int nrMagazynu, int uzyt_id)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new SVImportEksport().AktualizacjaMagazynu(pola, typy, dane, nrMagazynu, uzyt_id));
        }

        /// <summary>
        /// filiaId is added as the last argument, after listaArtykulowOryginal.
        /// </summary>
        [WebMethod]
        public string[] AktualizacjaArtykulow(string[] pola, string[] typy, string[] listaArt,
            int uzyt_id, string[] listaArtykulowOryginal, int filiaId)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new SVImportEksport().AktualizacjaArtykulow(pola, typy, listaArt, uzyt_id, listaArtykulowOryginal,
                filiaId));
        }

        [WebMethod]
        public string[] DajSlownikKontrahentow(bool slownikOdwrocony)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new SVImportEksport().DajSlownikKontrahentow(slownikOdwrocony));
        }

        [WebMethod]
        public string[] DajSlownikUzytkownikow(bool slownikOdwrocony)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new SVImportEksport().DajSlownikUzytkownikow(slownikOdwrocony));
        }

        [WebMethod]
        public string[] DajSlownikFilie(bool slownikOdwrocony)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new SVImportEksport().DajSlownikFilie(slownikOdwrocony));
        }

        /// <summary>
        /// The date bounds and the single-character rodzaj are forwarded as received; the DataTable
        /// comes straight from the service.
        /// </summary>
        [WebMethod]
        public DataTable ZaladujDokumentyRaks(DateTime data_od, DateTime data_do, Char rodzaj)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new SVImportEksport().ZaladujDokumentyRaks(data_od, data_do, rodzaj));
        }

        [WebMethod]
        public DataTable ZaladujArtykulyRaks(int[] lista_art)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new SVImportEksport().ZaladujArtykulyRaks(lista_art));
        }

        [WebMethod]
        public DataTable ZaladujKontrahentowRaks(int[] lista_kontr)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new SVImportEksport().ZaladujKontrahentowRaks(lista_kontr));
        }

        /// <summary>
        /// The return type is int, so a refused call yields -1 instead of null, and callers must
        /// read -1 as a refusal.
        /// </summary>
        [WebMethod]
        public int ObliczIloscDokumentow(DateTime data_od, DateTime data_do)
        {
            if (!SprawdzAutoryzacje())
                return -1;

            return (new SVImportEksport().ObliczIloscDokumentow(data_od, data_do));
        }

        [WebMethod]
        public string[] ImportZamiennikow_PrefiksIndeks(string[] lista)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new SVImportEksport().ImportZamiennikow_PrefiksIndeks(lista));
        }

        [WebMethod]
        public string[] ImportZamiennikow_NumeryOE(string[] lista)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new SVImportEksport().ImportZamiennikow_NumeryOE(lista));
        }

        /// <summary>
        /// Takes no arguments; the whole result is built by SVImportEksport.
        /// </summary>
        [WebMethod]
        public DataTable EksportZamiennikow()
        {
            if (!SprawdzAutoryzacje())
                return null;

            return new SVImportEksport().EksportZamiennikow();
        }

        [WebMethod]
        public DataTable ZaladujDokumentyCDN(DateTime data_od, DateTime data_do, Char rodzaj)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new SVImportEksport().ZaladujDokumentyCDN(data_od, data_do, rodzaj));
        }

        [WebMethod]
        public DataTable ZwrocDaneDoZaplatyNew(string numerFaktury, string typ)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new SVImportEksport().ZwrocDaneDoZaplatyNew(numerFaktury, typ));
        }

        /// <summary>
        /// Special prices are handled by SVArtykul rather than SVImportEksport, and so is their
        /// removal below.
        /// </summary>
        [WebMethod]
        public string[] ImportCenSpecjalnych(string[] lista, int[] listaKontr, DateTime dataOd, DateTime dataDo, bool profi_auto)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new SVArtykul().ImportCenSpecjalnych(lista, listaKontr, dataOd, dataDo, profi_auto));
        }


        /// <summary>
        /// A refused call returns false, the same value SVArtykul may return, so a false result
        /// alone does not show whether authorization failed.
        /// </summary>
        [WebMethod]
        public bool UsunCenySpecjalne(int[] lista_kontr)
        {
            if (!SprawdzAutoryzacje())
                return false;

            return (new SVArtykul().UsunCenySpecjalne(lista_kontr));
        }

        #endregion

        #region Eksport

        /// <summary>
        /// The export section follows the same pattern: authorize, then forward the date range and
        /// document type string to a new SVImportEksport.
        /// </summary>
        [WebMethod]
        public DataTable EksportCDNOPtimaSprzedaz(DateTime dataOd, DateTime dataDo, string typyDokumentow)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new SVImportEksport().EksportCDNOPtimaSprzedaz(dataOd, dataDo, typyDokumentow));
        }

        [WebMethod]
        public DataTable EksportCDNOPtimaPozycje(int doksp_id)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new SVImportEksport().EksportCDNOPtimaPozycje(doksp_id));
        }

        [WebMethod]
        public DataTable EksportCDNOptimaKontrahent(DateTime dataOd, DateTime dataDo, bool paragony)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new SVImportEksport().EksportCDNOptimaKontrahent(dataOd, dataDo, paragony));
        }

        [WebMethod]
        public DataTable EksportCDNOPtimaZakup(DateTime dataOd, DateTime dataDo)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new SVImportEksport().EksportCDNOPtimaZakup(dataOd, dataDo));
        }

        /// <summary>
        /// splacona arrives as a plain int over SOAP. The cast to OpcjeSplacenia is not
        /// range-checked, so any integer reaches the service as an enum value, even one that no
        /// member defines.
        /// </summary>
        [WebMethod]
        public DataTable EkportCDNOptimaPlatnosci(string rodzaj, string idDokumentow, int splacona)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new SVImportEksport().EkportCDNOptimaPlatnosci(rodzaj, idDokumentow,
                (OpcjeSplacenia)splacona));
        }

        /// <summary>
        /// The array of skroty is forwarded whole; the service returns one string array for all of
        /// them.
        /// </summary>
        [WebMethod]
        public string[] ZwrocDaneKontrahentaWgSkrotu(string[] skroty)
        {
            if (!SprawdzAutoryzacje())
                return null;
            return (new SVImportEksport().ZwrocDaneKontrahentaWgSkrotu(skroty));
        }

        /// <summary>
        /// The return type is string, so a refused call yields null.
        /// </summary>
        [WebMethod]
        public string ZwrocDaneTeleadresowe(int kontrId)
        {
            if (!SprawdzAutoryzacje())
                return null;
            return (new SVImportEksport().ZwrocDaneTeleadresowe(kontrId));
        }

        [WebMethod]
        public DataTable ZwrocSplatyZaOkres(DateTime dataOd, DateTime dataDo)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return (new SVImportEksport().ZwrocSplatyZaOkres(dataOd, dataDo));
        }

        #endregion

        #region Import/Eksport dla lokalizacji

        /// <summary>
        /// nr_magazynu and userId are forwarded with the list; the import result is the service's
        /// string array.
        /// </summary>
        [WebMethod]
        public String[] ImportLokalizacji(String[] lista, int nr_magazynu, int userId)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return new SVImportEksport().ImportLokalizacji(lista, nr_magazynu, userId);
        }

        /// <summary>
        /// The web method name EksportLokalizacji maps to ExportLokalizacji on the service object.
        /// </summary>
        [WebMethod]
        public String[] EksportLokalizacji(int nr_magazynu)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return new SVImportEksport().ExportLokalizacji(nr_magazynu);
        }

        #endregion Import/Eksport dla lokalizacji

        #region Nowy rodzaj eksportu z definicją

        /// <summary>
        /// Builds an Xpertis export for one date. type and version arrive as ints and are cast to
        /// their enums; version also selects which DTO repository is used.
        /// </summary>
        [WebMethod]
        public XpertisOutput XpertisExportDate(DateTime date, int type, int version)
        {
            // Unlike the older methods this one throws. The ASMX stack reports the exception to
            // the client as a SOAP fault rather than as an empty result.
            if (!SprawdzAutoryzacje())
                throw new AuthenticationException();

            // One connection serves every repository built below and is disposed when the using
            // block exits, so nothing created here may be used after Handle returns.
            using (var connection = SVDBManager.OpenConnection())
            {
                // The configuration holds both profiles. CreateMapper is called on it twice,
                // giving the invoice factory and the export handler separate mappers with
                // identical maps.
                var mapperConfiguration = new MapperConfiguration(cfg =>
                {
                    cfg.AddProfile<XpertisMapperProfile>();
                    cfg.AddProfile<JpkMapperProfile>();
                });

                // The same invoice repository instance goes both into the invoice query handler
                // and directly into the export handler.
                var jpkInvoiceRepository = new JpkInvoiceRepository(connection);
                var jpkInvoiceQueryHandler = new JpkInvoiceQueryHandler(jpkInvoiceRepository,
                    new FakturaJpkFactory(mapperConfiguration.CreateMapper()));

                IXpertisDtoRepository repositoryDto;
                // Only Version1, Version4, Version5, Version6 and Version7 have their own
                // repository classes. Any other value, including one outside the enum, falls
                // through to the default branch and gets the v2 repository.
                switch ((XpertisExportVersion) version)
                {
                    case XpertisExportVersion.Version1:
                        repositoryDto = new XpertisDtoRepository(connection);
                        break;
                    case XpertisExportVersion.Version4:
                        repositoryDto = new XpertisDtoRepository_v4(connection);
                        break;
                    case XpertisExportVersion.Version5:
                        repositoryDto = new XpertisDtoRepository_v5(connection);
                        break;
                    case XpertisExportVersion.Version6:
                        repositoryDto = new XpertisDtoRepository_v6(connection);
                        break;
                    case XpertisExportVersion.Version7:
                        repositoryDto = new XpertisDtoRepository_v7(connection);
                        break;
                    default:
                        repositoryDto = new XpertisDtoRepository_v2(connection);
                        break;
                }

                var handler = new XpertisExportDateQueryHandler(mapperConfiguration.CreateMapper(),
                    repositoryDto, jpkInvoiceRepository, jpkInvoiceQueryHandler);
                // The query keeps the raw casts of type and version. An undefined version
                // therefore reaches the handler unchanged, even though the switch above fell back
                // to the v2 repository.
                var query = new XpertisExportQuery
                {
                    Date = date,
                    Type = (XpertisExportType) type,
                    Version = (XpertisExportVersion) version
                };

                return handler.Handle(query);
            }
        }

        #region JPK_FA

        /// <summary>
        /// Produces a JPK_FA document as bytes. The version string inside the query decides which
        /// handler builds it.
        /// </summary>
        [WebMethod]
        public byte[] ExportJpkFa(ExportJpkFaQuery query)
        {
            if (!SprawdzAutoryzacje())
                throw new AuthenticationException();

            using (var connection = SVDBManager.OpenConnection())
            {
                // This local mapper carries only JpkMapperProfile and is used solely by
                // FakturaJpkFactory.
                var mapper = new MapperConfiguration(cfg =>
                {
                    cfg.AddProfile<JpkMapperProfile>();
                }).CreateMapper();

                var invoicesQueryHandler = new JpkInvoiceQueryHandler(new JpkInvoiceRepository(connection),
                    new FakturaJpkFactory(mapper));

                // The result is held as object so that whichever versioned handler ran, its output
                // goes to the same serializer.
                object jpk = getJpkSchemaVersion(query, connection, invoicesQueryHandler);

                return new JpkXmlSerializer().Serialize(jpk);
            }
        }

        /// <summary>
        /// Compares ExportVersion by exact, case-sensitive equality with v1 to v4, so "V2" or a
        /// null version matches nothing. The chosen handler gets a MainBranchRepository on the
        /// caller's connection and the shared invoice handler. It also receives the static
        /// Mapper.Instance, not the local mapper from ExportJpkFa, so it depends on the static
        /// AutoMapper configuration.
        /// </summary>
        private object getJpkSchemaVersion(ExportJpkFaQuery query,
            IDbConnection dbConnection, JpkInvoiceQueryHandler invoiceHandler)
        {
            if (query.ExportVersion == "v1")
                return new JpkFaExportQueryHandler_v1(new MainBranchRepository(dbConnection), invoiceHandler,
                    Mapper.Instance).Handle(query);

            if (query.ExportVersion == "v2")
                return new JpkFaExportQueryHandler_v2(new MainBranchRepository(dbConnection),
                    invoiceHandler, Mapper.Instance).Handle(query);

            if (query.ExportVersion == "v3")
                return new JpkFaExportQueryHandler_v3(new MainBranchRepository(dbConnection), invoiceHandler,
                    Mapper.Instance).Handle(query);

            if (query.ExportVersion == "v4")
                return new JpkFaExportQueryHandler_v4(new MainBranchRepository(dbConnection), invoiceHandler,
                    Mapper.Instance).Handle(query);

            // Reached for any unrecognised version; the caller then passes this null to
            // JpkXmlSerializer.Serialize.
            return null;
        }

        #endregion JPK_FA

        #region JPK_MAG

        /// <summary>
        /// Produces a JPK_MAG document from receipts, issues and release documents read over one
        /// connection.
        /// </summary>
        [WebMethod]
        public byte[] ExportJpkMag(ExportJpkMagQuery query)
        {
            if (!SprawdzAutoryzacje())
                throw new AuthenticationException();

            using (var connection = SVDBManager.OpenConnection())
            {
                // One mapper holding both JPK_MAG profiles is shared by the release-documents
                // handler and the export handler.
                IMapper mapper = new MapperConfiguration(cfg =>
                        {
                            cfg.AddProfile<JpkMagMapperProfile>();
                            cfg.AddProfile<JpkEntityMapperProfile>();
                        })
                    .CreateMapper();

                // The main branch repository is shared by two consumers, while the receipts and
                // issues repositories go only to the export handler.
                var mainBranchRepository = new MainBranchRepository(connection);
                var receiptsRepository = new JpkDepotGoodsReceiptRepository(connection);
                var issuesRepository = new JpkDepotGoodsIssueRepository(connection);

                var depotDocumentsQueryHandler =
                    new JpkDepotReleaseDocumentsQueryHandler(new JpkDepotReleaseRepository(connection),
                        mainBranchRepository,
                        mapper);

                var jpkMagExportHandler = new ExportJpkMagQueryHandler(mainBranchRepository, receiptsRepository,
                    depotDocumentsQueryHandler,
                    issuesRepository, mapper, new CurrencyRepository(connection));

                // Handle runs inside the using block, so all reads finish before the connection
                // closes; its result is serialized at once.
                return new JpkXmlSerializer().Serialize(jpkMagExportHandler.Handle(query));
            }
        }

        #endregion JPK_MAG

        #region JPK_V7M

        /// <summary>
        /// Produces a JPK_V7M document that draws on both invoices and orders.
        /// </summary>
        [WebMethod]
        public byte[] ExportJpkV7M(ExportJpkV7MgQuery query)
        {
            if (!SprawdzAutoryzacje())
                throw new AuthenticationException();

            using (var connection = SVDBManager.OpenConnection())
            {
                // The single mapper is shared by the invoice and order factories.
                var mapper = new MapperConfiguration(cfg =>
                {
                    cfg.AddProfile<JpkMapperProfile>();
                }).CreateMapper();

                var mainBranchRepository = new MainBranchRepository(connection);

                var invoicesQueryHandler = new JpkInvoiceQueryHandler(new JpkInvoiceRepository(connection),
                    new FakturaJpkFactory(mapper));

                var ordersQueryHandler = new JpkOrderQueryHandler(new JpkOrderRepository(connection),
                    new ZamowienieJpkFactory(mapper));

                // The handler receives the branch repository and both query handlers, all bound to
                // the same open connection.
                var jpkV7MExportHandler = new ExportJpkV7MQueryHandler(mainBranchRepository,
                    invoicesQueryHandler, ordersQueryHandler);

                var jpk = jpkV7MExportHandler.Handle(query);

                // Serialization happens before the using block ends, while the connection is still
                // open.
                return new JpkXmlSerializer().Serialize(jpk);
            }
        }

        #endregion JPK_V7M

        /// <summary>
        /// The JPK code lookups return null on refusal and otherwise pass the id straight to
        /// SVImportEksport.
        /// </summary>
        [WebMethod]
        public string[] ZwrocKodyJpkKontrahenta(int kontrId)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return new SVImportEksport().ZwrocKodyJpkKontrahenta(kontrId);
        }

        /// <summary>
        /// id is a string here, unlike the int kontrId above, and is forwarded as such.
        /// </summary>
        [WebMethod]
        public string[] ZwrocKodyJpkSprzedaz(string id)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return new SVImportEksport().ZwrocKodyJpkSprzedaz(id);
        }

        [WebMethod]
        public string[] ZwrocKodyJpkZakup(string id)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return new SVImportEksport().ZwrocKodyJpkZakup(id);
        }

        /// <summary>
        /// dokId is forwarded unchanged; the GTU codes come back as a string array.
        /// </summary>
        [WebMethod]
        public string[] GetGtuCodesOfDocument(int dokId)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return new SVImportEksport().GetGtuCodesOfDocument(dokId);
        }

        /// <summary>
        /// The GTU and colour dictionaries follow the same inversion-flag pattern as the import
        /// dictionaries.
        /// </summary>
        [WebMethod]
        public string[] DajSlownikGtuArtykul(bool slownikOdwrocony)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return new SVImportEksport().DajSlownikGtuArtykul(slownikOdwrocony);
        }

        [WebMethod]
        public string[] DajSlownikKolorArtykul(bool slownikOdwrocony)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return new SVImportEksport().DajSlownikKolorArtykul(slownikOdwrocony);
        }

        [WebMethod]
        public string[] DajSlownikKolorKontrahent(bool slownikOdwrocony)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return new SVImportEksport().DajSlownikKolorKontrahent(slownikOdwrocony);
        }

        /// <summary>
        /// This is a void method, so a refused call returns silently and the client gets no sign
        /// that the update did not run.
        /// </summary>
        [WebMethod]
        public void UpdateArticleGtuToNull()
        {
            if (!SprawdzAutoryzacje())
                return;

            new SVImportEksport().UpdateArticleGtuToNull();
        }

        #endregion Nowy rodzaj eksportu z definicją

        #region OpticSync

        /// <summary>
        /// Each OptiSync method creates a new OptiSyncService and returns nothing, so a refused
        /// call is indistinguishable from a completed one.
        /// </summary>
        [WebMethod]
        public void OpticSync_AddEditContrahent(int[] contrahentsId)
        {
            if (!SprawdzAutoryzacje())
                return;

            new OptiSyncService().AddContrahent(contrahentsId);
        }

        /// <summary>
        /// documentsId and documentsType are forwarded as two separate arrays; no check that their
        /// lengths match is made here.
        /// </summary>
        [WebMethod]
        public void OpticSync_AddDocument(int[] documentsId, char[] documentsType)
        {
            if (!SprawdzAutoryzacje())
                return;

            new OptiSyncService().AddDocument(documentsId, documentsType);
        }

        [WebMethod]
        public void OpticSync_AddCashRaport(int[] raportId)
        {
            if (!SprawdzAutoryzacje())
                return;

            new OptiSyncService().AddCashRaport(raportId);
        }

        /// <summary>
        /// A single dateTime is forwarded; unlike the other OptiSync calls, this one takes no id
        /// array.
        /// </summary>
        [WebMethod]
        public void OpticSync_AddRegularRaport(DateTime dateTime)
        {
            if (!SprawdzAutoryzacje())
                return;

            new OptiSyncService().AddRegularRaport(dateTime);
        }

        #endregion OpticSync

        #region ArticlesCounters

        /// <summary>
        /// A refused call returns 0. The array is copied with ToList before forwarding, which
        /// throws ArgumentNullException if the client sends no array.
        /// </summary>
        [WebMethod]
        public int InsertArticlesNumber(ArtykulDodatkowyNumer[] artykulyZNumerami, int rodzaj)
        {
            if (!SprawdzAutoryzacje())
                return 0;

            return new SVImportEksport().InsertArticlesNumber(artykulyZNumerami.ToList(), rodzaj);
        }

        #endregion ArticlesCounters

        #region PBR2

        /// <summary>
        /// The four filter values are forwarded in order; the filtering itself happens in
        /// SVImportEksport.
        /// </summary>
        [WebMethod]
        public DataTable ReturnArticlesToExportPBR2(string prefix, bool onlyActive, bool onlyOffered, bool cargoOnly)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return new SVImportEksport().ReturnArticlesToExportPBR2(prefix, onlyActive, onlyOffered, cargoOnly);
        }

        [WebMethod]
        public DataTable ReturnContrahentsToExportPBR2()
        {
            if (!SprawdzAutoryzacje())
                return null;

            return new SVImportEksport().ReturnContrahentsToExportPBR2();
        }

        /// <summary>
        /// Unlike the other PBR2 methods this one returns a string array, not a DataTable.
        /// </summary>
        [WebMethod]
        public string[] ReturnContractorsCountries()
        {
            if (!SprawdzAutoryzacje())
                return null;

            return new SVImportEksport().ReturnContractorsCountries();
        }

        [WebMethod]
        public DataTable ReturnCategoriesToExportPBR2()
        {
            if (!SprawdzAutoryzacje())
                return null;

            return new SVImportEksport().ReturnCategoriesToExportPBR2();
        }

        /// <summary>
        /// Last of the PBR2 exports; it follows the same authorize-then-forward pattern with no
        /// arguments.
        /// </summary>
        [WebMethod]
        public DataTable ReturnAttributesToExportPBR2()
        {
            if (!SprawdzAutoryzacje())
                return null;

            return new SVImportEksport().ReturnAttributesToExportPBR2();
        }

        #endregion PBR2
    }
}

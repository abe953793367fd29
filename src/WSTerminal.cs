/*
 * Exposes a SOAP web service for handheld warehouse terminals, with no state kept between calls.
 * Each web method builds a fresh service object, passes its arguments through and returns that
 * object's answer, so every call stands alone. The local logic is small: barcode prefix stripping,
 * reading version files from disk into byte arrays, deciding whether a delivery can be marked as
 * checked, wrapping some results in a success-or-error object, and sorting label-print requests
 * into printed and not-printed articles. Document locks, partial inventories and similar flows
 * rely on the client calling the matching begin, scan, finish and release methods in order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Services;
using SelroTro.MotoDB;
using SelroTro.MotoCls;
using SelroTro.MotoCls.Terminal;
using SelroTro.MotoCls.Printer.Models;
using SelroTro.MotoDB.Printer.Services;
using SelroTro.MotoDB.Printer.Services.Source;
using SelroTro.MotoCls.Enums;
using System.Data.SqlClient;
using SelroTro.ProfiBiznesWS.Responses;
using SelroTro.MotoDB.Terminal.Services;
using SelroTro.RemanentRynek.Services;
using SelroTro.Ogolne.Abstractions.Inventory;
using static SelroTro.MotoDB.SVRemanentRynek;

namespace SelroTro.ProfiBiznesWS
{
    /// <summary>
    /// SOAP endpoint for the terminals; every public method marked [WebMethod] is callable
    /// remotely, and only ZbierzPliki is internal.
    /// </summary>
    [WebService(Namespace = "http://terminal-service.example/")]
    public class WSTerminal : WSBazowy
    {
        /// <summary>
        /// Returns the three-element array produced by the warehouse-user lookup, or three empty
        /// strings when the code is not in the expected shape.
        /// </summary>
        [WebMethod]
        public string[] WeryfikujUzytkownika(string kodKreskowy)
        {
            // Only codes that start with "UZ" and are exactly 15 characters long reach the lookup.
            // A null code throws here, because StartsWith is called on it directly.
            if (kodKreskowy.StartsWith("UZ") && kodKreskowy.Length == 15)
            {
                SVTerminalWersje _svTerminal = new SVTerminalWersje();
                return _svTerminal.WeryfikujUzytkownikaMagazynu(kodKreskowy);
            }
            // Same length as a real answer, so the caller can index all three elements without a
            // length check.
            return new string[] { "", "", "" };
        }

        /// <summary>
        /// Returns one entry per file lying directly in the version's folder, holding the file name
        /// and its full content. Subfolders are ignored; PobierzWersjeAktualizatorPb includes them.
        /// </summary>
        [WebMethod]
        public ClDanePliku[] PobierzWersje(int wersjaId)
        {
            SVTerminalWersje _svTerminal = new SVTerminalWersje();
            var sciezka = _svTerminal.ZwrocSciezkeDoWersji(wersjaId);

            // An unknown version yields null rather than an empty array, so callers must check for
            // null before iterating.
            if (string.IsNullOrEmpty(sciezka))
            {
                return null;
            }

            byte[] bytes = null;
            // GetFiles lists only the top level of the folder. A folder path that does not exist
            // throws here, outside the try block, so the exception reaches the SOAP caller as a
            // fault.
            var multipleFiles = Directory.GetFiles(sciezka);
            var result = new List<ClDanePliku>();

            foreach (var file in multipleFiles)
            {
                try
                {
                    // Opened read-only. The using blocks dispose the reader and the stream even
                    // when reading throws partway through.
                    using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read))
                    {
                        using (BinaryReader reader = new BinaryReader(fs))
                        {
                            var size = fs.Length;
                            bytes = new byte[size];
                            // Fills an array sized to the stream length one byte at a time. For a
                            // 3-byte file, indexes 0, 1 and 2 are read and the loop stops at i ==
                            // 3.
                            for (long i = 0; i < size; i += 1)
                            {
                                bytes[i] = reader.ReadByte();
                            }
                            reader.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any read failure still produces an entry: the file name is kept and
                    // ZawartoscPliku is null. Because bytes is reset here, a failed file never
                    // carries the previous file's content.
                    bytes = null;
                }

                var fileName = Path.GetFileName(file);

                // Entries keep the order GetFiles returned, and Katalog is left unset.
                result.Add(new ClDanePliku
                {
                    NazwaPliku = fileName,
                    ZawartoscPliku = bytes,
                });
            }

            return result.ToArray();
        }

        /// <summary>
        /// Like PobierzWersje but one level deeper: files in the version folder come first with an
        /// empty Katalog, then the files of each immediate subfolder tagged with that subfolder's
        /// name. Example: root a.dll and pl\b.dll give (a.dll, "") and (b.dll, "pl").
        /// </summary>
        [WebMethod]
        public ClDanePliku[] PobierzWersjeAktualizatorPb(int wersjaId)
        {
            SVTerminalWersje _svTerminal = new SVTerminalWersje();
            var sciezka = _svTerminal.ZwrocSciezkeDoWersji(wersjaId);

            if (string.IsNullOrEmpty(sciezka))
            {
                return null;
            }

            // Only direct subfolders are listed, so files nested two or more levels down are never
            // returned.
            var folders = Directory.GetDirectories(sciezka);
            var result = new List<ClDanePliku>();

            // Root files are collected before any subfolder, which fixes their position at the
            // front of the result.
            ZbierzPliki(sciezka, result, false);

            if (folders != null)
            {
                // false for the root and true here decide whether Katalog is filled with the
                // folder name.
                foreach (var f in folders)
                {
                    ZbierzPliki(f, result, true);
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Appends to wersja one ClDanePliku per file directly inside sciezkaPliki. A file that
        /// cannot be read is still appended with null content. When ustawKatalog is true, Katalog
        /// carries the last segment of sciezkaPliki; otherwise it is an empty string.
        /// </summary>
        private static void ZbierzPliki(string sciezkaPliki, List<ClDanePliku> wersja, bool ustawKatalog)
        {
            var multipleFiles = Directory.GetFiles(sciezkaPliki);

            foreach (var file in multipleFiles)
            {
                byte[] bytes;

                try
                {
                    using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read))
                    {
                        using (BinaryReader reader = new BinaryReader(fs))
                        {
                            var size = fs.Length;
                            bytes = new byte[size];
                            for (long i = 0; i < size; i += 1)
                            {
                                bytes[i] = reader.ReadByte();
                            }
                            reader.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    bytes = null;
                }

                var fileName = Path.GetFileName(file);
                // DirectoryInfo.Name gives only the final path segment, e.g. "pl" for ...\1234\pl,
                // so the client receives a relative folder name and not a server path.
                var parentFolderName = new DirectoryInfo(sciezkaPliki).Name;
                var katalog = ustawKatalog ? parentFolderName : "";

                wersja.Add(new ClDanePliku
                {
                    NazwaPliku = fileName,
                    ZawartoscPliku = bytes,
                    Katalog = katalog
                });
            }
        }

        /// <summary>
        /// The version id is returned through the out parameter. ASMX sends it back to the client
        /// in the response next to the bool.
        /// </summary>
        [WebMethod]
        public bool SprawdzCzyJestNowaWersja(string nazwaUrzadzenia, string aplikacja, out int wersjaId)
        {
            SVTerminalWersje _svTerminal = new SVTerminalWersje();

            return _svTerminal.SprawdzCzyJestNowaWersja(nazwaUrzadzenia, aplikacja, out wersjaId);
        }

        /// <summary>
        /// Passes the update report straight to the service; the zaktualizowano text is not checked
        /// here.
        /// </summary>
        [WebMethod]
        public void WstawInformacjeOAktualizacji(int wersjaId, string ip, string pc, string zaktualizowano)
        {
            SVTerminalWersje _svTerminal = new SVTerminalWersje();

            _svTerminal.WstawInformacjeOAktualizacji(wersjaId, ip, pc, zaktualizowano);
        }

        /// <summary>
        /// Returns whatever id the service reports as the newest version for the given application
        /// name.
        /// </summary>
        [WebMethod]
        public int ZwrocOstatniaWersja(string aplikacja)
        {
            SVTerminalWersje _svTerminal = new SVTerminalWersje();
            return _svTerminal.ZwrocOstatniaWersja(aplikacja);
        }

        /// <summary>
        /// Calls the prefix lookup with the fixed argument 0. Terminals have no way to choose a
        /// different value.
        /// </summary>
        [WebMethod]
        public string[] ZwrocPrefiksy()
        {
            var _svArtykul = new SVArtykul();
            return _svArtykul.ZwrocPrefiksy(0);
        }

        [WebMethod]
        public string[] ZwrocArtykulyOPoczatkuIndeksu(int nrMagazynu, int lokalizacjaId, string prefiks, string indeks)
        {
            var _svArtykul = new SVArtykul();
            return _svArtykul.ZwrocArtykulyOPoczatkuIndeksu(nrMagazynu, lokalizacjaId, prefiks, indeks);
        }

        /// <summary>
        /// Removes an "MP" or "PBR" prefix before the lookup, so prefixed and bare codes resolve
        /// the same way. Example: "MP12345" is looked up as "12345", while "12345" passes
        /// unchanged.
        /// </summary>
        [WebMethod]
        public ClArtykul ZwrocPrefiksIndeksDlaKodKreskowy(string kodKreskowy, int nrMagazynu)
        {
            var _svMagazyn = new SVMagazyn();
            string kodSkan = kodKreskowy;
            string prefiksAmentum = null;
            // Only one prefix is ever removed. The checks are exclusive, so "MPPBR1" loses just
            // "MP". A null code throws at this call.
            if (kodKreskowy.StartsWith("MP"))
            {
                prefiksAmentum = "MP";
            }
            else if (kodKreskowy.StartsWith("PBR"))
            {
                prefiksAmentum = "PBR";
            }
            if (!string.IsNullOrEmpty(prefiksAmentum))
            {
                // Cuts exactly as many characters as the matched prefix has, two or three.
                kodSkan = kodSkan.Substring(prefiksAmentum.Length);
            }
            // The lookup always receives the code with any prefix removed, never the raw scan.
            return _svMagazyn.ZwrocPrefiksIndeksDlaKodKreskowy(kodSkan, nrMagazynu);
        }

        [WebMethod]
        public string[] ZwrocFilie()
        {
            var _svRemanent = new SVRemanentRynek();
            return _svRemanent.ZwrocFilie();
        }

        [WebMethod]
        public string[] ZwrocMagazynyFilii(int filiaId)
        {
            SVRemanentRynek _svRemanent = new SVRemanentRynek();
            return _svRemanent.ZwrocMagazynyFilii(filiaId);
        }

        /// <summary>
        /// Checks a permission code for a user within a branch; the result comes entirely from
        /// SVUprawnienia.
        /// </summary>
        [WebMethod]
        public bool SprawdzUprawnienie(int uzyt_id, string kod, int filiaId)
        {
            SVUprawnienia uprawnienia = new SVUprawnienia();
            return uprawnienia.SprawdzUprawnienie(uzyt_id, kod, filiaId);
        }

        /// <summary>
        /// Records a scanned quantity in the snapshot. lokalizacjaId may be null and is passed on
        /// unchanged.
        /// </summary>
        [WebMethod]
        public int ZapiszSkanWMigawce(int artId, int ilosc, int nrMagazynu, int uzytmagId, int? lokalizacjaId)
        {
            var _svRemanentRynek = new SVRemanentRynek();
            return _svRemanentRynek.ZapiszSkanWMigawce(artId, ilosc, nrMagazynu, uzytmagId, lokalizacjaId);
        }

        /// <summary>
        /// Uses the same "MP"/"PBR" prefix handling as ZwrocPrefiksIndeksDlaKodKreskowy, then
        /// returns the article data string for the remaining code.
        /// </summary>
        [WebMethod]
        public string ZwrocDaneArtykuluDlaKodKreskowy(int nrMAgazynu, int lokalizacjaId, string kodKreskowy)
        {
            var _svMagazyn = new SVMagazyn();
            string kodSkan = kodKreskowy;
            string prefiksAmentum = null;
            if (kodKreskowy.StartsWith("MP"))
            {
                prefiksAmentum = "MP";
            }
            else if (kodKreskowy.StartsWith("PBR"))
            {
                prefiksAmentum = "PBR";
            }
            // Without this cut, a prefixed label would be looked up with its prefix still
            // attached.
            if (!string.IsNullOrEmpty(prefiksAmentum))
            {
                kodSkan = kodSkan.Substring(prefiksAmentum.Length);
            }
            return _svMagazyn.ZwrocDaneArtykuluDlaKodKreskowy(nrMAgazynu, lokalizacjaId, kodSkan);
        }

        /// <summary>
        /// Logs an article the terminal flagged as wrong. powodBledu is a number whose meaning is
        /// defined by the service.
        /// </summary>
        [WebMethod]
        public void WstawBlednyArtykul(int artId, string kodkreskowy, int uzytId, int powodBledu, int nrMagazynu)
        {
            var _svRemanent = new SVRemanentRynek();
            _svRemanent.WstawBlednyArtykul(artId, kodkreskowy, uzytId, powodBledu, nrMagazynu);
        }

        /// <summary>
        /// Answers true on every call without querying anything, so terminals always treat the
        /// stocktake as active.
        /// </summary>
        [WebMethod]
        public bool SprawdzCzyRemanentAktywny()
        {
            return true;
        }

        [WebMethod]
        public decimal ZwrocIloscJuzZeskanowanaRemanent(int artId, int nrMagazynu, int uzytId)
        {
            var _svRemanent = new SVRemanentRynek();
            return _svRemanent.ZwrocIloscJuzZeskanowanaRemanent(artId, nrMagazynu, uzytId);
        }

        [WebMethod]
        public bool SprawdzCzyArtykulJuzWMigawce(int artId, int filiaId, int nrMagazynu)
        {
            var _svRemanent = new SVRemanentRynek();
            return _svRemanent.SprawdzCzyArtykulJuzWMigawce(artId, filiaId, nrMagazynu);
        }

        /// <summary>
        /// Adds articles to the reader snapshot for one location and returns the service's integer
        /// result.
        /// </summary>
        [WebMethod]
        public int DodajArtykulyDoMigawkiCzytnik(int filiaId, int nrMagazynu, int uzytId, int lokalizacjaId)
        {
            var _svRemanent = new SVRemanentRynek();
            return _svRemanent.DodajArtykulyDoMigawkiCzytnik(filiaId, nrMagazynu, uzytId, lokalizacjaId);
        }

        /// <summary>
        /// Assigns the article to the location and adds it to the snapshot in one service call.
        /// </summary>
        [WebMethod]
        public int DodajArtDoLokalizacjiIdoMigawkiCzytnik(int artId, int magId, int filiaId, int nrMagazynu, int uzytId, int lokalizacjaId)
        {
            var _svRemanent = new SVRemanentRynek();
            return _svRemanent.DodajArtDoLokalizacjiIdoMigawkiCzytnik(artId, magId, filiaId, nrMagazynu, uzytId, lokalizacjaId);        
        }

        [WebMethod]
        public bool DodajLokalizacjaDoArtykulu(int artId, int lokalizacjaId, int magId, decimal stanLokalizacji, int userId)
        {
            var _svMagazyn = new SVMagazyn();
            return _svMagazyn.DodajLokalizacjaDoArtykulu(artId, lokalizacjaId, magId, stanLokalizacji, userId);
        }

        /// <summary>
        /// The PZD methods below return delivery documents and their lines for unpacking. The
        /// TrybZbiorczy variants are queried per warehouse number instead of per document.
        /// </summary>
        [WebMethod]
        public ClDokumentyPzdNaglowek[] ZwrocDokumentyPzDdoRozlozenia(int filiaId)
        {
            var _svMagazyn = new SVMagazyn();
            return _svMagazyn.ZwrocDokumentyPzDdoRozlozenia(filiaId);
        }

        [WebMethod]
        public ClDokumentPzDPozycja[] ZwrocPozycjePzDdoRozlozenia(int dokspId, int nrMagazynu)
        {
            var _svMagazyn = new SVMagazyn();
            return _svMagazyn.ZwrocPozycjePzDdoRozlozenia(dokspId, nrMagazynu);
        }

        [WebMethod]
        public ClDokumentyPzdNaglowek[] ZwrocDokumentyPzDdoRozlozeniaTrybZbiorczy(int filiaId)
        {
            var _svMagazyn = new SVMagazyn();
            return _svMagazyn.ZwrocDokumentyPzDdoRozlozeniaTrybZbiorczy(filiaId);
        }

        [WebMethod]
        public ClDokumentPzDPozycja[] ZwrocPozycjePzDdoRozlozeniaTrybZbiorczy(int nrMagazynu)
        {
            var _svMagazyn = new SVMagazyn();
            return _svMagazyn.ZwrocPozycjePzDdoRozlozeniaTrybZbiorczy(nrMagazynu);
        }

        [WebMethod]
        public ClDokumentPzDPozycja[] ZwrocPozycjePzDdoRozlozeniaTrybZbiorczySzczegolowo(int nrMagazynu)
        {
            var _svMagazyn = new SVMagazyn();
            return _svMagazyn.ZwrocPozycjePzDdoRozlozeniaTrybZbiorczySzczegolowo(nrMagazynu);
        }

        /// <summary>
        /// Saves the quantity scanned for one delivery line at a location. The bool result is
        /// returned to the terminal unchanged.
        /// </summary>
        [WebMethod]
        public bool ZapiszSkanPozycjiDostawy(int dokspId, int artId, decimal ilosc, int uzytId, int lokalizacjaId, int magId, int nrMagazynu)
        {
            var _svMagazyn = new SVMagazyn();
            return _svMagazyn.ZapiszSkanPozycjiDostawy(dokspId, artId, ilosc, uzytId, lokalizacjaId, magId, nrMagazynu);
        }

        [WebMethod]
        public ClDokumentyPzdNaglowek ZwrocNaglowekPzdDokumentuSprzedazy(string kodKreskowy, int filiaId)
        {
            var _svMagazyn = new SVMagazyn();
            return _svMagazyn.ZwrocNaglowekPzdDokumentuSprzedazy(kodKreskowy, filiaId);
        }

        [WebMethod]
        public ClDokumentyPzdNaglowek ZwrocNaglowekPzdDokumentuSprzedazyPoArtId(int artId, int filiaId)
        {
            var _svMagazyn = new SVMagazyn();
            return _svMagazyn.ZwrocNaglowekPzdDokumentuSprzedazyPoArtId(artId, filiaId);
        }

        /// <summary>
        /// Wraps the assignment in a Result. On success Data holds the quantity the service reports
        /// as assigned; any exception becomes HasError with the exception message, so the SOAP call
        /// itself does not fault.
        /// </summary>
        [WebMethod]
        public Ogolne.Dto.Generics.Result<decimal> AssignArticleLocation(int locationId, int articleDepotId, decimal quantityToAssign, int userId)
        {
            try
            {
                var _svMagazyn = new SVMagazyn();
                var assignedQuantity = _svMagazyn.AssignArticleLocation(locationId, articleDepotId, quantityToAssign, userId);

                return new Ogolne.Dto.Generics.Result<decimal>() { Data = assignedQuantity };
            }
            catch (Exception ex)
            {
                // Every exception type is reduced to its Message, and Data stays at its default of
                // 0.
                return new Ogolne.Dto.Generics.Result<decimal>() { Error = ex.Message, HasError = true };
            }
        }

        [WebMethod]
        public ProfiBiznesRynkowy.Depot.Definitions.Dto.ArticleDepotLocationDto[] QueryArticleDepotLocations(int articleDepotId)
        {
            var _svMagazyn = new SVMagazyn();
            return _svMagazyn.QueryArticleDepotLocations(articleDepotId);
        }

        [WebMethod]
        public ClLokalizacja[] ZwrocLokalizacjeArtykuluTerminal(int magId)
        {
            var _svMagazyn = new SVMagazyn();
            return _svMagazyn.ZwrocLokalizacjeArtykuluTerminal(magId);
        }

        /// <summary>
        /// Works out the target location from the source location object sent by the terminal.
        /// </summary>
        [WebMethod]
        public ClLokalizacja ZwrocLokalizacjeDocelowaArtykuluTerminal(int magId, ClLokalizacja lokalizacjaZrodlowa)
        {
            var _svMagazyn = new SVMagazyn();
            return _svMagazyn.ZwrocLokalizacjeDocelowaArtykuluTerminal(magId, lokalizacjaZrodlowa);
        }

        [WebMethod]
        public int ZwrocLokalizacjaIdNaPodstawieKodu(string kodKreskowyLokalizacji, int nrMagazynu)
        {
            var _svMagazyn = new SVMagazyn();
            return _svMagazyn.ZwrocLokalizacjaIdNaPodstawieKodu(kodKreskowyLokalizacji, nrMagazynu);
        }

        [WebMethod]
        public ClLokalizacja[] ZwrocLokalizacjeBezTegoTowaru(int magId)
        {
            var _svMagazyn = new SVMagazyn();
            return _svMagazyn.ZwrocLokalizacjeBezTegoTowaru(magId);
        }

        /// <summary>    
        /// Założenie znacznika dostawy sprawdzonej    
        /// </summary>    
        [WebMethod]
        public ClDostawaSprawdzona UstawDostawaSprawdzona(int dokspId, int uzytId)
        {
            // The service's checked-marker query returns an array of strings, each read here as
            // text whose part before '|' is a name.
            var _svDostawa = new SVDostawa();
            var listaUzytkownikow = _svDostawa.SprawdzZnacznikSprawdzonejDostawy(dokspId);

            // If someone already set the marker, nothing is written. The caller gets that person's
            // name and false, so it can say who checked the delivery.
            if (listaUzytkownikow.Length > 0)
            {
                // Only the first entry counts, and only the text before the first '|'. Example:
                // "Nowak Jan|12" yields "Nowak Jan"; an entry with no '|' is used whole.
                var nazwiskoImie = listaUzytkownikow[0].Split('|')[0];

                return new ClDostawaSprawdzona
                {
                    NazwiskoImie = nazwiskoImie,
                    UstawionoDostaweSprawdzona = false
                };
            }

            // The two string literals are passed exactly as given and must keep this shape, since
            // the service decides what they mean.
            var ustawZnacznik = _svDostawa.UstawZnacznikSprawdzonejDostawy(dokspId, uzytId, "M", "");
            // Runs whether or not the marker was saved, so receiving is closed even when the
            // result below reports false.
            new SVDostawa().ZakonczPrzyjmowanieWTrakcieDostawy(dokspId);

            // Both outcomes leave NazwiskoImie null. That lets the caller tell a failed write
            // apart from a marker already set by another user.
            if (ustawZnacznik)
            {
                return new ClDostawaSprawdzona
                {
                    NazwiskoImie = null,
                    UstawionoDostaweSprawdzona = true
                };
            }

            return new ClDostawaSprawdzona
            {
                NazwiskoImie = null,
                UstawionoDostaweSprawdzona = false
            };
        }

        /// <summary>
        /// filtr is passed through to the service unchanged; this method adds no filtering of its
        /// own.
        /// </summary>
        [WebMethod]
        public ClDokumentyWzNaglowek[] ZwrocDokumentyWzDoZebrania(int filiaId, int nrMagazynu, int uzytId, int filtr)
        {
            SVMagazyn _svMagazyn = new SVMagazyn();

            return _svMagazyn.ZwrocDokumentyWzDdoZebrania(filiaId, nrMagazynu, uzytId, filtr);
        }

        /// <summary>
        /// A variant taking the komis flag; its name differs from ZwrocPozycjeWzDoZebrania only by
        /// the D.
        /// </summary>
        [WebMethod]
        public ClDokumentWzPozycja[] ZwrocPozycjeWzDDoZebrania(int dokmagId, int lokalizacjaId, bool komis)
        {
            SVMagazyn _svMagazyn = new SVMagazyn();

            return _svMagazyn.ZwrocPozycjeWzDDoZebrania(dokmagId, lokalizacjaId, komis);
        }

        [WebMethod]
        public ClDokumentWzPozycja[] ZwrocPozycjeWzDoZebrania(int dokmagId, int lokalizacjaId)
        {
            var _svMagazyn = new SVMagazyn();
            return _svMagazyn.ZwrocPozycjeWzDoZebrania(dokmagId, lokalizacjaId);
        }

        /// <summary>
        /// Asks the service whether terminal support is on for the given warehouse.
        /// </summary>
        [WebMethod]
        public bool SprawdzCzyPbZTerminalami(int nrMagazynu)
        {
            SVInne _svInne = new SVInne();

            return _svInne.SprawdzObslugeTerminali(nrMagazynu);
        }
        
        /// <summary>
        /// Issues goods for a WZ line through PerformDepotReleaseUsingScanner and returns the
        /// processed quantity as Data. Errors come back inside the Result object rather than as
        /// SOAP faults.
        /// </summary>
        [WebMethod]
        public Ogolne.Dto.Generics.Result<decimal> AktualizujWydanieTowaruWzTerminal(int pozId, int magId, decimal ilosc, int uzytId, int lokalizacjaId)
        {
            try
            {
                var _svMagazyn = new SVMagazyn();
                var wydanieTowarDoRozchodu = _svMagazyn.PerformDepotReleaseUsingScanner(pozId, magId, ilosc, uzytId, lokalizacjaId);

                return new Ogolne.Dto.Generics.Result<decimal>() { Data = wydanieTowarDoRozchodu };

            }
            catch (Ogolne.Exceptions.BusinessLogicException businessLogicException)
            {
                // Business rule violations pass their message through unchanged so the terminal
                // can show it as written.
                return new Ogolne.Dto.Generics.Result<decimal>() { Error = businessLogicException.Message, HasError = true };
            }
            catch (Exception ex)
            {
                // Any other failure gets a fixed Polish prefix asking the user to contact the
                // administrator, followed by the technical message. The more specific catch must
                // stay above this one.
                return new Ogolne.Dto.Generics.Result<decimal>() { Error = "Wystąpił błąd. Skontaktuj się z administratorem! " + ex.Message, HasError = true }; 
            }
        }

        /// <summary>
        /// Returns the text produced when the WZ terminal lock is set.
        /// ZdejmijBlokadaDokumentuWzTerminal removes the same lock.
        /// </summary>
        [WebMethod]
        public string ZalozBlokadaDokumentuWzTerminal(int dokmagId, int uzytId)
        {
            var _svMagazyn = new SVMagazyn();
            return _svMagazyn.ZalozBlokadaDokumentuWzTerminal(dokmagId, uzytId);
        }

        [WebMethod]
        public ClLokalizacja[] ZwrocLokalizacjeWz(int magId)
        {
            var _svMagazyn = new SVMagazyn();
            return _svMagazyn.ZwrocLokalizacjeWz(magId);
        }

        /// <summary>
        /// Calls QueryAvailableDepotLocationsForDocument, so the name of this web method differs
        /// from the service method behind it.
        /// </summary>
        [WebMethod]
        public ClLokalizacjaZagregowanaWz[] ZwrocLokalizacjeZagregowaneWz(int dokmagId)
        {
            var _svMagazyn = new SVMagazyn();
            return _svMagazyn.QueryAvailableDepotLocationsForDocument(dokmagId);
        }

        /// <summary>
        /// Locks a WZ document for editing through the shared lock method with the literal "W".
        /// ZwolnijDokumentWzDoEdycji must use the same literal to release it.
        /// </summary>
        [WebMethod]
        public string ZablokujDokumentWzDoEdycji(int dokmagId, int uzytId)
        {
            var _svMagazyn = new SVMagazyn();
            return _svMagazyn.ZablokujDokumentDoEdycji(dokmagId, "W", uzytId);
        }

        [WebMethod]
        public void ZwolnijDokumentWzDoEdycji(int dok_id, int uzyt_id)
        {
            var _svMagazyn = new SVMagazyn();
            _svMagazyn.ZwolnijDokumentDoEdycji(dok_id, "W", uzyt_id);
        }

        /// <summary>
        /// Shares the locking method with the WZ pair and differs only by the literal "D". Changing
        /// either literal on one side only would leave locks that cannot be released.
        /// </summary>
        [WebMethod]
        public string ZablokujDokumentPzdDoEdycji(int dokmagId, int uzytId)
        {
            var _svMagazyn = new SVMagazyn();
            return _svMagazyn.ZablokujDokumentDoEdycji(dokmagId, "D", uzytId);
        }

        [WebMethod]
        public void ZwolnijDokumentPzdDoEdycji(int dok_id, int uzyt_id)
        {
            var _svMagazyn = new SVMagazyn();
            _svMagazyn.ZwolnijDokumentDoEdycji(dok_id, "D", uzyt_id);
        }

        [WebMethod]
        public void ZdejmijBlokadaDokumentuWzTerminal(int dokmagId)
        {
            var _svMagazyn = new SVMagazyn();
            _svMagazyn.ZdejmijBlokadaDokumentuWzTerminal(dokmagId);
        }

        /// <summary>
        /// Ends WZ scanning and returns the service's outcome as an enum value.
        /// ZakonczSkanowanieWZBezBrakow ends it without a result.
        /// </summary>
        [WebMethod]
        public EWynikKonczeniaWz ZakonczSkanowanieWz(int dokmagId, int uzytId)
        {
            var _svSprzedaz = new SVSprzedaz();
            return _svSprzedaz.ZakonczSkanowanieWZ(dokmagId, uzytId);
        }

        [WebMethod]
        public void ZakonczSkanowanieWZBezBrakow(int dokmagId)
        {
            var _svSprzedaz = new SVSprzedaz();
            _svSprzedaz.ZakonczSkanowanieWZBezBrakow(dokmagId);
        }

        /// <summary>
        /// Follows the same Result pattern as AktualizujWydanieTowaruWzTerminal: business errors
        /// keep their own message, while other errors get the fixed prefix for contacting the
        /// administrator.
        /// </summary>
        [WebMethod]
        public Ogolne.Dto.Generics.Result<decimal> PrzypiszDostaweKomis(int magId, int lokalizacjaId, int pozId, decimal iloscSkan, int uzytId)
        {
            try
            {
                var _svDostawa = new SVDostawa();
                var wydanieTowarDoRozchodu = _svDostawa.PrzypiszDostaweKomis(magId, lokalizacjaId, pozId, iloscSkan, uzytId);
                return new Ogolne.Dto.Generics.Result<decimal>() { Data = wydanieTowarDoRozchodu };
            }
            catch (Ogolne.Exceptions.BusinessLogicException businessLogicException)
            {
                return new Ogolne.Dto.Generics.Result<decimal>() { Error = businessLogicException.Message, HasError = true };
            }
            catch (Exception ex)
            {
                return new Ogolne.Dto.Generics.Result<decimal>() { Error = "Wystąpił błąd. Skontaktuj się z administratorem! " + ex.Message, HasError = true };
            }
        }

        [WebMethod]
        public ClLokalizacja ZwrocDaneLokalizacjiArtykuluTerminal(int magId, int lokalizacjaId)
        {
            var _svMagazyn = new SVMagazyn();
            return _svMagazyn.ZwrocDaneLokalizacjiArtykuluTerminal(magId, lokalizacjaId);
        }

        [WebMethod]
        public ClLokalizacja ZwrocDaneLokalizacjiTerminal(int lokalizacjaId)
        {
            var _svMagazyn = new SVMagazyn();
            return _svMagazyn.ZwrocDaneLokalizacjiTerminal(lokalizacjaId);
        }

        /// <summary>
        /// Moves stock between two locations of one article-in-depot record. The quantity actually
        /// moved is returned in Data, and every exception becomes HasError with its message.
        /// </summary>
        [WebMethod]
        public Ogolne.Dto.Generics.Result<decimal> TransferStockBetweenLocations(int articleDepotId, int sourceLocationId, int destinationLocationId, decimal quantity, int userId)
        {
            try
            {
                var _svMagazyn = new SVMagazyn();
                var transferredQuantity = _svMagazyn.TransferStockBetweenLocations(articleDepotId, sourceLocationId, destinationLocationId, quantity, userId);

                return new Ogolne.Dto.Generics.Result<decimal>() { Data = transferredQuantity };

            }
            catch (Exception ex)
            {
                return new Ogolne.Dto.Generics.Result<decimal>() { Error = ex.Message, HasError = true };
            }
        }

        [WebMethod]
        public int ZwrocDokmagIdWzNaPodstawieKoduKreskowego(string kodKreskowy)
        {
            var _svMagazyn = new SVMagazyn();
            return _svMagazyn.ZwrocDokmagIdWzNaPodstawieKoduKreskowego(kodKreskowy);
        }

        /// <summary>
        /// The service fills blokada, which is returned to the client beside the enum result and
        /// carries lock text when the snapshot could not be taken.
        /// </summary>
        [WebMethod]
        public EWynikTworzeniaMigawkiKomisu ZapiszMigawkeStanuLokalizacjiKomisowej(int lokalizacjaId, int nrMagazynu, int uzytId, out string blokada)
        {
            var _svRemanent = new SVRemanentRynek();
            return _svRemanent.ZapiszMigawkeStanuLokalizacjiKomisowej(lokalizacjaId, nrMagazynu, uzytId, out  blokada);
        }

        /// <summary>
        /// Two values come back through out parameters: iloscPrawidlowa and tekstBlokady. Both
        /// travel in the SOAP response together with the WynikSkanowaniaKomisu result.
        /// </summary>
        [WebMethod]
        public WynikSkanowaniaKomisu ZapiszSkanRemKomisu(int artId, int magId, decimal ilosc, int nrMagazynu, int uzytId, int lokalizacjaId,
            out decimal iloscPrawidlowa, out string tekstBlokady)
        {
            var _svRemanent = new SVRemanentRynek();
            return _svRemanent.ZapiszSkanRemKomisu(artId, magId, ilosc, nrMagazynu, uzytId, lokalizacjaId, out iloscPrawidlowa, out tekstBlokady);
        }

        [WebMethod]
        public bool ZakonczLiczenieLokalizacjiKomisowej(int filiaId, int lokalizcjaId, string uwagi, int uzytId, int nrMagazynu)
        {
            var _svRemanent = new SVRemanentRynek();
            return _svRemanent.ZakonczLiczenieLokalizacjiKomisowej(filiaId, lokalizcjaId, uwagi, uzytId, nrMagazynu);
        }
  
        /// <summary>
        /// Deletes the scans stored for the location. Nothing is asked or checked before the call.
        /// </summary>
        [WebMethod]
        public void UsunSkanLokalizacji(int lokalizacjaId)
        {
            var _svRemanent = new SVRemanentRynek();
            _svRemanent.UsunSkanLokalizacji(lokalizacjaId);
        }

        [WebMethod]
        public bool SprawdzCzyLokalizacjaBylaSkanowana(int lokalizacjaId)
        {
            var _svRemanent = new SVRemanentRynek();
            return _svRemanent.SprawdzCzyLokalizacjaBylaSkanowana(lokalizacjaId);
        }

        [WebMethod]
        public bool SprawdzCzyMagazynKomisowy(int nrMagazynu)
        {
            var _svRemanent = new SVRemanentRynek();
            return _svRemanent.SprawdzCzyMagazynKomisowy(nrMagazynu);
        }

        [WebMethod]
        public decimal ZwrocIloscJuzZeskanowanaRemanentKomis(int lokalizacjaId, int artId)
        {
            var _svRemanent = new SVRemanentRynek();
            return _svRemanent.ZwrocIloscJuzZeskanowanaRemanentKomis(lokalizacjaId, artId);
        }

        /// <summary>
        /// Returns a nullable bool, so the terminal must handle null as well as true and false.
        /// </summary>
        [WebMethod]
        public bool? SprawdzCzyRemanentKomisu(int nrMagazynu)
        {
            var _svRemanent = new SVRemanentRynek();
            return _svRemanent.SprawdzCzyRemanentKomisu(nrMagazynu);
        }

        [WebMethod]
        public bool SprawdzCzyJestOtwartaMigawka(int nrMagazynu)
        {
            var _svRemanent = new SVRemanentRynek();
            return _svRemanent.SprawdzCzyJestOtwartaMigawka(nrMagazynu);
        }

        [WebMethod]
        public bool LiczOdNowaKomisArt(int magId, int nr_magazynu, int uzyt_id, int lokalizacjaId)
        {
            var _svRemanent = new SVRemanentRynek();
            return _svRemanent.LiczOdNowaKomisArt(magId, nr_magazynu, uzyt_id, lokalizacjaId);
        }

        [WebMethod]
        public bool CzyArtykulKomisowy(int artId, int nrMagazynu)
        {
            SVRemanentRynek _svRemanent = new SVRemanentRynek();
            return _svRemanent.SprawdzCzyArtykulKomisowy(artId, nrMagazynu);
        }

        /// <summary>
        /// The three id arrays are passed as they are, with no length check here, and one new total
        /// is applied to all of them. Pairing the elements of the arrays is left to the service.
        /// </summary>
        [WebMethod]
        public void ZmienStanCalkowityArtykuluDlaLokalizacji(int uzytId, int[] lokalizacjeIds, int[] magIds, int[] artIds, int nowyStanCalkowity)
        {
            SVMagazyn _svMagazyn = new SVMagazyn();
            _svMagazyn.ZmienStanCalkowityArtykulowDlaLokalizacji(uzytId, lokalizacjeIds, magIds, artIds, nowyStanCalkowity);
        }

        /// <summary>
        /// The partial inventory methods below each create a new PartialInventoryService and keep
        /// no state between calls. Any progress therefore lives in the service's storage, and the
        /// terminal must call begin, scan and finish in order.
        /// </summary>
        [WebMethod]
        public string CheckIfCanBeStartedPartialInventory(int localisationId, int userId)
        {
            IGenerateInventoryDocuments _partialInventoryService = new PartialInventoryService();
            return _partialInventoryService.CheckIfPartialRemanentCanBeStarted(localisationId, userId);
        }

        /// <summary>
        /// Creates the partial stocktake document and discards the service's return value.
        /// FinishLocalizationPartialInventory keeps it instead.
        /// </summary>
        [WebMethod]
        public void GeneratePartialRemanentDocument(int localization, int userId)
        {
            IGenerateInventoryDocuments _partialInventoryService = new PartialInventoryService();
            _partialInventoryService.GeneratePartialRemanentDocument(localization, userId);
        }

        [WebMethod]
        public void BeginPartialInventory(int userId, int localisationId)
        {
            IGenerateInventoryDocuments _partialInventoryService = new PartialInventoryService();
            _partialInventoryService.BeginTemporaryInventory(userId, localisationId);
        }

        [WebMethod]
        public void ResetScanPartialInventory(int userId, int localisationId)
        {
            IGenerateInventoryDocuments _partialInventoryService = new PartialInventoryService();
            _partialInventoryService.ResetPartialRemanentScan(userId, localisationId);
        }

        /// <summary>
        /// The byte status code from the service is returned unchanged.
        /// </summary>
        [WebMethod]
        public byte ScanArticlePartialInventory(int localisationId, int articleId, decimal qty, int userId)
        {
            IGenerateInventoryDocuments _partialInventoryService = new PartialInventoryService();
            return _partialInventoryService.AddPositionToLocalisationPartialInventory(localisationId, articleId, qty, userId);
        }

        [WebMethod]
        public void RevertPartialInventoryProcess(int localisationId)
        {
            IGenerateInventoryDocuments _partialInventoryService = new PartialInventoryService();
            _partialInventoryService.RevertInventoryProcess(localisationId);
        }

        /// <summary>
        /// Finishing takes two calls in a fixed order: the document is generated first, and its
        /// result is then passed to FinishLocalInventory.
        /// </summary>
        [WebMethod]
        public void FinishLocalizationPartialInventory(int userId, int localizationId)
        {
            IGenerateInventoryDocuments _partialInventoryService = new PartialInventoryService();
            // wynik is passed straight on; its type and meaning come from the service.
            var wynik = _partialInventoryService.GeneratePartialRemanentDocument(localizationId, userId);
            _partialInventoryService.FinishLocalInventory(userId, localizationId, wynik);
        }

        [WebMethod]
        public decimal GetAmountOfArticlePartialInventory(int artId, int localizationId, int userId)
        {
            IGenerateInventoryDocuments _partialInventoryService = new PartialInventoryService();
            // The arguments are passed by ref, but only this method's own copies can change, so
            // the caller never sees any changed values.
            return _partialInventoryService.GetAmountOfArticles(ref artId, ref localizationId, ref userId);
        }

        [WebMethod]
        public int AddNewArticleToLocalisationPartialInventory(int artId, int localisationId, int warehouseId, int userId)
        {
            IGenerateInventoryDocuments _partialInventoryService = new PartialInventoryService();
            return _partialInventoryService.AddNewArticleToLocalisationPartialInventory(artId, localisationId, warehouseId, userId);
        }

        /// <summary>
        /// Uses the concrete class because IsDuringPartialInventory is called on it directly,
        /// unlike the interface-typed calls above.
        /// </summary>
        [WebMethod]
        public bool IsDuringPartialInventory()
        {
            PartialInventoryService _partialInventoryService = new PartialInventoryService();
            return _partialInventoryService.IsDuringPartialInventory();
        }

        /// <summary>
        /// Returns the barcode check result as text exactly as the service builds it.
        /// </summary>
        [WebMethod]
        public string IsExistingBarCode(string barCode)
        {
            AdditionalFunctioncsService _additionalFunctioncsService = new AdditionalFunctioncsService();
            return _additionalFunctioncsService.IsExistBarCode(barCode);
        }

        [WebMethod]
        public string GetArticleNameByPrefixIndex(string prefixIndex)
        {
            AdditionalFunctioncsService _additionalFunctioncsService = new AdditionalFunctioncsService();
            return _additionalFunctioncsService.GetArticleNameByPrefixIndex(prefixIndex);
        }

        /// <summary>
        /// Links a barcode to the article identified by prefixIndex. Nothing is returned, so
        /// failures show up only as exceptions.
        /// </summary>
        [WebMethod]
        public void AssaignBarcodeToArticle(string prefixIndex, string barcode)
        {
            AdditionalFunctioncsService _additionalFunctioncsService = new AdditionalFunctioncsService();
            _additionalFunctioncsService.AssaignBarcodeToArticle(prefixIndex, barcode);
        }

        /// <summary>
        /// Stores a label print request for later printing and reports which articles had no
        /// barcode. Any exception during this becomes an Error status instead of a SOAP fault.
        /// </summary>
        [WebMethod(Description = "Zapis barcode do wydruku")]       
        public ExternalPrintingResponse ExternalPrint(PrintLabel pCode)
        {
            ExternalPrintingResponse result = null;
            try
            {
                PrinterHandlerSource source = new PrinterHandlerSource();

                // Fetches barcode records for every requested ArticleId at once. A null Articles
                // list throws here and ends in the Error status.
                var raw = source.GetBarcodesFromDB(pCode.Articles.Select(s => s.ArticleId).ToArray());
          
                // An article counts as not printed only if it has no barcode record and a positive
                // ArticleId. Example: ids 5, 7 and 0, with a barcode found for 5 only, give [7].
                var nieWydrukowane = pCode.Articles.Where(w => !raw.Any(a => a.ArticleId == w.ArticleId)).Where(w => w.ArticleId > 0).ToList();

                // Reduces the not-printed articles to their ids, or gives an empty list when every
                // article has a barcode.
                List<int> notPrinted = nieWydrukowane.Any() ? nieWydrukowane.Select(s => s.ArticleId).ToList() : new List<int>(0);

                // Saves every requested article except the not-printed ones, so an article with id
                // 0 and no barcode is still saved. With ids 5, 7 and 0 and a barcode only for 5,
                // the articles 5 and 0 are saved.
                source.SaveLabelForFuturePrint(new PrintLabel()
                {
                    Userid = pCode.Userid,
                    Articles = pCode.Articles.Where(w => !notPrinted.Any(a => a == w.ArticleId)).ToList()
                });

                if (notPrinted.Count > 0)
                {
                    // The status is NotPrintedAny only when every requested article is in the
                    // not-printed list; if some were saved, it is PartlyPrinted. Example: ids 5, 7
                    // and 9 with no barcode for 7 give PartlyPrinted and [7].
                    if (notPrinted.Count == pCode.Articles.Count)
                    {
                        result = new ExternalPrintingResponse()
                        {
                            ResponseStatus = PrintingResponse.NotPrintedAny,
                            NotPrintedArticles = notPrinted
                        };
                    }
                    else
                    {
                        result = new ExternalPrintingResponse()
                        {
                            ResponseStatus = PrintingResponse.PartlyPrinted,
                            NotPrintedArticles = notPrinted
                        };
                    }
                }
                else
                {
                    // NotPrintedArticles is not set here, so callers should read it only for the
                    // two other statuses.
                    result = new ExternalPrintingResponse()
                    {
                        ResponseStatus = PrintingResponse.PrintedAll
                    };
                }
            }
            catch (Exception)
            {
                // An exception after SaveLabelForFuturePrint also ends here, so an Error status
                // does not prove nothing was saved.
                result = new ExternalPrintingResponse() { ResponseStatus = PrintingResponse.Error };
            }


            // result is never null at this point, because every path through the try and catch
            // assigns it.
            return result;
        }
    }
}

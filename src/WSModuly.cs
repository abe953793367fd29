/*
 * Serves module and component metadata and raw files from the web application's physical folder.
 * The three list methods each load an XML file from that folder into a DataSet and turn every row
 * of its first table into one pipe-separated string. They return null when SprawdzAutoryzacje
 * fails. PobierzPlik returns the bytes of a file resolved under the same folder, or null on any
 * failure.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Net.Sockets;
using System.Web.Services;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

using SelroTro.MotoDB;



namespace SelroTro.ProfiBiznesWS
{
    [WebService(Namespace = "http://pbws.example/")]
    public class WSModuly : WSBazowy
    {

        [WebMethod]
        public List<string> PobierzListeModulow()
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }

            string sciezka = Context.Request.PhysicalApplicationPath;
            List<string> listaModulow = new List<string>();
            DataSet zrodlo = new DataSet();
            // ReadXml infers the schema from the file. A row missing one of the six columns read
            // below makes the indexer throw, and nothing here catches it.
            zrodlo.ReadXml(sciezka + "\\ListaModulow.XML");
            foreach (DataRow dw in zrodlo.Tables[0].Rows)
            {
                // Fields are joined with '|' in a fixed order, so a client splits each entry into
                // six parts. For example, a row of ModA, Opis, 1.2, a.dll, 1, T gives
                // "ModA|Opis|1.2|a.dll|1|T". A '|' inside a value would shift every later field.
                listaModulow.Add(dw["NazwaModulu"].ToString() + "|" +
                                 dw["Opis"].ToString() + "|" +
                                 dw["wersja"].ToString() + "|" +
                                 dw["plik"].ToString()+"|" +
                                 dw["typModulu"].ToString()+ "|" +
                                 dw["instalacja"].ToString());
            }
            return listaModulow;
        }

        [WebMethod]
        public List<string> PobierzListeRaportow()
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }

            string sciezka = Context.Request.PhysicalApplicationPath;
            List<string> listaModulow = new List<string>();
            DataSet zrodlo = new DataSet();
            // This reads the same file and builds the same six-field strings as
            // PobierzListeModulow.
            zrodlo.ReadXml(sciezka + "\\ListaModulow.XML");
            foreach (DataRow dw in zrodlo.Tables[0].Rows)
            {
                listaModulow.Add(dw["NazwaModulu"].ToString() + "|" +
                                 dw["Opis"].ToString() + "|" +
                                 dw["wersja"].ToString() + "|" +
                                 dw["plik"].ToString() + "|" +
                                 dw["typModulu"].ToString() + "|" +
                                 dw["instalacja"].ToString());
            }
            return listaModulow;
        }

        [WebMethod]
        public byte[] PobierzPlik(string NazwaPliku) {
            byte[] daneBinarne = null;
            string sciezka = Context.Request.PhysicalApplicationPath;
            try {

                
                             
                // The base folder gets a trailing separator. Without it, the prefix test would
                // also accept a sibling folder such as C:\app2 against C:\app.
                string katalogBazowy = Path.GetFullPath(sciezka);
                if (!katalogBazowy.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    katalogBazowy += Path.DirectorySeparatorChar;
                }
                // GetFullPath resolves '..' segments, so the prefix test sees the real target
                // rather than the text that was passed in.
                string pelnaSciezka = Path.GetFullPath(sciezka + "\\" + NazwaPliku);
                // A path that resolves outside the application folder returns null. Case is
                // ignored because Windows file names are case-insensitive.
                if (!pelnaSciezka.StartsWith(katalogBazowy, StringComparison.OrdinalIgnoreCase))
                {
                    return null;
                }
                // A missing or locked file throws here, and the catch below turns that into null.
                FileStream fileStream = new FileStream(pelnaSciezka, FileMode.Open, FileAccess.Read);
                BinaryReader binaryReader = new BinaryReader(fileStream);

                long liczbaBajtow = fileStream.Length;
                daneBinarne = new byte[liczbaBajtow];
                // The array is sized from the stream length and filled one byte at a time.
                for (long i = 0; i < liczbaBajtow; i++)
                {
                    daneBinarne[i] = binaryReader.ReadByte();
                }
                // Closing the BinaryReader also closes the FileStream beneath it.
                binaryReader.Close();





            } catch (Exception) {
                // Every failure, from path resolution to reading, yields the same null.
                daneBinarne = null;
            }
            
            return daneBinarne;
        }


        [WebMethod]
        public List<string> PobierzListeSkaldnikowSys()
        {
            if (!SprawdzAutoryzacje())
            {
                return null;
            }

            string sciezka = Context.Request.PhysicalApplicationPath;
            List<string> listaModulow = new List<string>();
            DataSet zrodlo = new DataSet();
            // Rows are expected to carry NazwaPliku and Wersja. Each row becomes "name|version",
            // for example "a.dll|1.0".
            zrodlo.ReadXml(sciezka + "\\ListaSkladnikowSys.XML");
            foreach (DataRow dw in zrodlo.Tables[0].Rows)
            {
                listaModulow.Add(dw["NazwaPliku"].ToString() + "|" +
                                 dw["Wersja"].ToString());
            }
            return listaModulow;
        }

        /// <summary>
        /// Records the failing function, a description and the exception through a fresh SVLog.
        /// </summary>
        protected void ZapiszWLoguBlad(string funkcja, string opis, Exception ex)
        {
            SVLog logowanie = new SVLog();
            logowanie.ZapiszBlad(funkcja, opis, ex);
        }
    }
}

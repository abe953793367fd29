/*
 * Base class for the ASMX services. Its constructor sets the file paths, the thread's date and
 * number formats, and the logger. Derived services call its protected helpers. The authorization
 * helper decrypts the "auth" cookie through DajNazwe, Decrypting and GetLegalKey, then compares
 * the time in it with server time. Other helpers load a contractor row, cache files, join strings
 * with "|" and keep one setting in application state.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Web.SessionState;
using System.Web.UI;
using System.Data;
using System.Configuration;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Linq.Expressions;
using SelroTro.ProfiBiznesWS.Infrastructure;
using SelroTro.MotoDB;
using SelroTro.MotoDB.Online;
namespace SelroTro.ProfiBiznesWS
{
    /// <summary>
    /// Opis podsumowujący dla WSBazowy
    /// </summary>
    [WebService(Namespace = "http://uslugi.example/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class WSBazowy : System.Web.Services.WebService
    {

        public WSBazowy()
        {

            // Field initializers have already set pathOfertaPH to its default; a non-empty
            // OfertaPH setting replaces it, while a missing or empty one keeps the default.
            string x = ConfigurationManager.AppSettings.Get("OfertaPH");
            if (x != null && x!="")
            {
                this.pathOfertaPH = x;
            }

            //zmiana formatu daty na krótki
            UstawFormatDaty();

            this.WebServiceLogger = new WebServiceLogger(new IPv4Provider());
            AutoMapperRun.Start();
        }

        /// <summary>
        /// Logowanie metod webserwisu
        /// </summary>
        public IWebServiceLogger WebServiceLogger { get; }
        /// <summary>
        /// Static fields are initialized before instance field initializers, so each instance path
        /// below starts with this folder.
        /// </summary>
        internal static string pathMotoBiznesWS = "c:\\MotoBiznesWS\\";

        internal string pathOfertaMP = pathMotoBiznesWS + "OfertaMP\\";

        internal string pathOfertaPH = pathMotoBiznesWS + "OfertaPH\\";

        internal string pathOfertaGP = pathMotoBiznesWS + "OfertaGP\\";

        /// <summary>
        /// One DES provider per service instance; Decrypting overwrites its Key and IV on every
        /// call.
        /// </summary>
        private SymmetricAlgorithm mobjCryptoService = new DESCryptoServiceProvider();


        /// <summary>
        /// zmiana formatu daty na krótki
        /// </summary>
        private static void UstawFormatDaty()
        {
            // The thread's culture may be read-only, so a writable clone is changed and assigned
            // back; only the current thread's formatting is affected.
            System.Globalization.CultureInfo Polska = (System.Globalization.CultureInfo)System.Threading.Thread.CurrentThread.CurrentCulture.Clone();
            Polska.DateTimeFormat.ShortDatePattern = "yyyy-MM-dd";
            Polska.DateTimeFormat.DateSeparator = "-";
            Polska.NumberFormat.NumberDecimalSeparator = ",";

            System.Threading.Thread.CurrentThread.CurrentCulture = Polska;
       }

        [WebMethod]
        public string TestPathOferta()
        {
            return pathOfertaPH;
        }

        /// <summary>
        /// Returns true at once when the FormStorage7 setting equals the fixed value. Otherwise the
        /// decrypted cookie must read hour, "Ax#N", minute, "C#yO", second. A missing cookie, bad
        /// Base64, non-numeric parts or an invalid time all end in the catch and give false.
        /// </summary>
        protected bool SprawdzAutoryzacje()
        {
            try
            {
                if (ConfigurationManager.AppSettings.Get("FormStorage7") == "2453")
                    return true;
                HttpCookie ciasteczko = System.Web.HttpContext.Current.Request.Cookies["auth"];
                String[] przekazywaneDane = DajNazwe(ciasteczko.Value,"SECRET00").Split(new string[] { "Ax#N" }, StringSplitOptions.None);
                int godzina = Convert.ToInt32(przekazywaneDane[0]);
                String[] dane2 = przekazywaneDane[1].Split(new string[] { "C#yO" }, StringSplitOptions.None);
                int minuta = Convert.ToInt32(dane2[0]);
                int sekunda = Convert.ToInt32(dane2[1]);
                DateTime czasSerwera = DateTime.Now;
                // The cookie time is placed on today's server date, so the difference stays under
                // one day.
                DateTime czasUzytkownika = new DateTime(DateTime.Now.Year, DateTime.Now.Month,DateTime.Now.Day, godzina, minuta, sekunda);
                TimeSpan roznica = czasSerwera - czasUzytkownika;
                // Hours is the whole-hour part, truncated toward zero. Server 14:30:00 against
                // cookie 13:00:00 gives 1:30, which is accepted; against 12:00:00 it gives 2:30,
                // which is rejected. Abs also accepts cookie times ahead of the server.
                if (Math.Abs(roznica.Hours) < 2)
                    return true;
                else
                    return false;
            }
            catch
            {
                return false;
            }
        }

        protected DataRow ZaladujKontrahenta(string fiks, string nr)
        {
            if (fiks == null || nr == null)
                return null;
            if (fiks == "" || nr == "")
                return null;
            SVKontrahent lobjKontr = new SVKontrahent();
            return lobjKontr.ZwrocKontrahenta(fiks, nr);
        }

        /// <summary>
        /// p is both the cache key and the watched file, so changing or deleting the file evicts
        /// the entry. skad is "cache" on a hit and "dysk" otherwise, including when an exception
        /// makes the method return null.
        /// </summary>
        protected CLCachePlik PobierzPlikZCache(string p, out string skad,bool tekst)
        {
            skad = "dysk";
            try
            {
                CLCachePlik lCachePlik = (CLCachePlik)System.Web.HttpContext.Current.Cache[p];
                if (lCachePlik == null)
                {
                    lCachePlik = new CLCachePlik(p,tekst);
                    System.Web.Caching.CacheDependency lCacheDep = new System.Web.Caching.CacheDependency(p);
                    System.Web.HttpContext.Current.Cache.Insert(p, lCachePlik, lCacheDep);
                    skad = "dysk";
                }
                else
                    skad = "cache";
                return lCachePlik;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Example: {"a","b"} builds "a|b|" and the trailing separator is cut, giving "a|b"; an
        /// empty array returns "".
        /// </summary>
        protected string ZbudujStringDoListy(string[] wartosci)
        {
            String strDoLi = "";
            foreach (string sVal in wartosci)
                strDoLi += sVal + "|";
            if (strDoLi != "")
                strDoLi = strDoLi.Substring(0, strDoLi.Length - 1);
            return strDoLi;
        }

        protected string ZwrocArtykulFR()
        {
            string artykul_fr = "";
            // The lock covers both the check and the store, so concurrent first requests read the
            // setting from the database only once.
            Application.Lock();
            if (Application["ArtykulFR"] == null)
            {
                SVInne ins = new SVInne();
                artykul_fr = ins.OdczytajWartoscUstawienia("artykul_fr");
                Application["ArtykulFR"] = artykul_fr;
            }
            else
                artykul_fr = Application["ArtykulFR"].ToString();
            Application.UnLock();
            return artykul_fr;
        }

        /// <summary>
        /// Grows the key size from the smallest legal size until it holds the key's bits, then pads
        /// with spaces. DES allows only 64 bits, so a 5-character key pads to 8 characters, giving
        /// 8 ASCII bytes.
        /// </summary>
        private byte[] GetLegalKey(string Key)
        {
            string sTemp;
            if (mobjCryptoService.LegalKeySizes.Length > 0)
            {
                int moreSize = mobjCryptoService.LegalKeySizes[0].MinSize;
                while (Key.Length * 8 > moreSize)
                {
                    moreSize += mobjCryptoService.LegalKeySizes[0].SkipSize;
                }
                sTemp = Key.PadRight(moreSize / 8, ' ');
            }
            else
                sTemp = Key;

            return ASCIIEncoding.ASCII.GetBytes(sTemp);
        }

        private string DajNazwe(string typ_danych, string nazwa)
        {
                return Decrypting(typ_danych, nazwa);
            
        }

        private string Decrypting(string Source, string naz)
        {
            string klucz_rozny_PHG = "KEY1";
            string wyraz_PHG = "KEY2";


            byte[] bytIn = Convert.FromBase64String(Source);
            MemoryStream ms = new MemoryStream(bytIn, 0, bytIn.Length);
            byte[] bytKey = GetLegalKey(klucz_rozny_PHG + wyraz_PHG);
            mobjCryptoService.Key = bytKey;
            // The same derived bytes serve as both key and IV; the result is read as text with
            // StreamReader's default UTF-8 decoding.
            mobjCryptoService.IV = bytKey;
            ICryptoTransform encrypto = mobjCryptoService.CreateDecryptor();
            CryptoStream cs = new CryptoStream(ms, encrypto, CryptoStreamMode.Read);
            StreamReader sr = new StreamReader(cs);
            return sr.ReadToEnd();
        }
    }
}

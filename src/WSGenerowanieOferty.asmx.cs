/*
 * Serves offer data (prices, stock, substitutes, discount groups and rate data) through web
 * methods. Each method first calls SprawdzAutoryzacje and returns null if it fails, then passes
 * its arguments to a new SVGenerowanieOferty. Price and rate methods also pass the export rates,
 * retail rates and converters of a CLCacheSlowniki. That object is shared through the ASP.NET
 * cache, and the constructor fetches or creates it. The article, discount-group and branch-stock
 * methods use the parameterless constructor and do not touch it.
 */
using SelroTro.MotoDB;
using SelroTro.Ogolne;
using System;
using System.Web;
using System.Web.Services;

namespace SelroTro.ProfiBiznesWS
{
    [WebService(Namespace = "http://selrotro.pl/")]
    public class WSGenerowanieOferty : WSBazowy
    {
        /// <summary>
        /// The reference is taken once per instance and stays usable for this request even if the
        /// cache entry expires meanwhile.
        /// </summary>
        private CLCacheSlowniki cacheSlowniki;

        public WSGenerowanieOferty()
        {
            // A new instance is made per request, so this runs on every call. Holding the
            // application lock makes the lookup and insert one step, so concurrent constructors
            // cannot each build and insert their own object.
            HttpContext.Current.Application.Lock();
            cacheSlowniki = (CLCacheSlowniki)HttpContext.Current.Cache["slowniki"];
            if (cacheSlowniki == null)
            {
                cacheSlowniki = new CLCacheSlowniki();
                // Sets an absolute expiry one minute ahead, and TimeSpan.Zero means no sliding
                // expiry. After that minute the next request builds a fresh CLCacheSlowniki,
                // however often the entry was read in between.
                HttpContext.Current.Cache.Insert("slowniki", cacheSlowniki, null, DateTime.Now.AddMinutes(1), TimeSpan.Zero);
            }
            HttpContext.Current.Application.UnLock();
        }

        #region Oferta

        [WebMethod()]
        public string[] DajOfertaCenyStanyPH(int waluta, string[] prefiks, int filia_id, bool tylkoOferowane, bool oferowaneArtykul)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return new SVGenerowanieOferty(cacheSlowniki.KursyExportowe, cacheSlowniki.KursyDetaliczne, cacheSlowniki.Przeliczniki).DajOferteCenyStanPH(waluta, prefiks, filia_id, tylkoOferowane, oferowaneArtykul);
        }

        /// <summary>
        /// Takes the currency as a string and ends in the same DajOferteCenyStan call as
        /// DajOfertaCenyStanyStr, so both return the same data for the same arguments.
        /// </summary>
        [WebMethod()]
        public string[] DajOfertaCenyStanyPHStr(string waluta, string[] prefiks, int filia_id, bool tylkoOferowane, bool oferowaneArtykul)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return new SVGenerowanieOferty(cacheSlowniki.KursyExportowe, cacheSlowniki.KursyDetaliczne, cacheSlowniki.Przeliczniki).DajOferteCenyStan(waluta, prefiks, filia_id, tylkoOferowane, oferowaneArtykul);
        }
        [WebMethod()]
        public string[] DajOferteArtykuly(string[] prefiks, bool tylkoOferowane, bool oferowaneArtykul, out string[] zamienniki_numery)
        {
            // An out parameter must be assigned before the early return, so callers see null when
            // authorisation fails. Otherwise the service may fill it through ref.
            zamienniki_numery = null;

            if (!SprawdzAutoryzacje())
                return null;

            return new SVGenerowanieOferty().DajOferteArtykuly(prefiks, tylkoOferowane, oferowaneArtykul, ref zamienniki_numery);
        }

        [WebMethod()]
        public string[] DajOferteGrupyRabatowe()
        {
            if (!SprawdzAutoryzacje())
                return null;

            return new SVGenerowanieOferty().DajOferteGrupyRabatowe();
        }

        [WebMethod()]
        public string[] DajOfertaCenyStanyStr(string waluta, string[] prefiks, int filia_id, bool tylkoOferowane, bool oferowaneArtykul)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return new SVGenerowanieOferty(cacheSlowniki.KursyExportowe, cacheSlowniki.KursyDetaliczne, cacheSlowniki.Przeliczniki).DajOferteCenyStan(waluta, prefiks, filia_id, tylkoOferowane, oferowaneArtykul);
        }

        [WebMethod()]
        public string[] DajOfertaZamienniki(string[] prefiksy)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return new SVGenerowanieOferty(cacheSlowniki.KursyExportowe, cacheSlowniki.KursyDetaliczne, cacheSlowniki.Przeliczniki).DajOferteZamienniki(prefiksy);
        }

        [WebMethod()]
        public string DajDaneKursoweCenyDetalicznej(string numerWaluty)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return new SVGenerowanieOferty(cacheSlowniki.KursyExportowe, cacheSlowniki.KursyDetaliczne, cacheSlowniki.Przeliczniki).DajDaneKursoweCenyDetalicznej(numerWaluty);
        }

        [WebMethod()]
        public string[] DajOferteCenyExportSkr(int idKontrahenta, string waluta, string[] prefiksy, bool tylkoOferowane, int nr_magazynu, bool czyStanMp, bool niezerowe)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return new SVGenerowanieOferty(cacheSlowniki.KursyExportowe, cacheSlowniki.KursyDetaliczne, cacheSlowniki.Przeliczniki).DajOferteCenyExpSkr(idKontrahenta, waluta, prefiksy, tylkoOferowane, nr_magazynu, czyStanMp, niezerowe);
        }


        /// <summary>
        /// Unlike DajOferteCenyExportSkr, this takes no warehouse number.
        /// </summary>
        [WebMethod()]
        public string[] DajOferteCenySpecjalneExportSkr(int idKontrahenta, string waluta, string[] prefiksy, bool tylkoOferowane, bool czyStanMp, bool niezerowe)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return new SVGenerowanieOferty(cacheSlowniki.KursyExportowe, cacheSlowniki.KursyDetaliczne, cacheSlowniki.Przeliczniki).DajOferteCenySpecjalneExpSkr(idKontrahenta, waluta, prefiksy, tylkoOferowane, czyStanMp, niezerowe);
        }

        [WebMethod()]
        public string[] ZwrocStanyNaFiliach(string[] prefiksy, bool tylkoOferowane, bool oferowanyArtykul)
        {
            if (!SprawdzAutoryzacje())
                return null;

            return new SVGenerowanieOferty().ZwrocStanyNaFiliach(prefiksy, tylkoOferowane, oferowanyArtykul);
        }
        #endregion
        /// <summary>
        /// Builds a new SVLog on each call and passes the function name, description and exception
        /// to its ZapiszBlad.
        /// </summary>
        protected void ZapiszWLoguBlad(string funkcja, string opis, Exception ex)
        {
            SVLog log = new SVLog();
            log.ZapiszBlad(funkcja, opis, ex);
        }
    }
}

/*
 * Holds one line of a client stock-and-price query, with the request line, the answer line and a
 * log id. The static formatters turn a list into pipe-separated answer lines and also write each
 * line back into WierszOdpowiedz. The branch variant appends StanyFilii, and the API variant
 * returns typed items instead of lines.
 */
using System.Collections.Generic;
using System.Linq;
using SelroTro.MotoDB.API.Response;

namespace SelroTro.MotoDB.Cls
{
    /// <summary>
    /// Pozycja zamówienia / zapytania klienta: wiersz pytania, wiersz odpowiedzi i wpis w ws_log.
    /// </summary>
    public class CLZamowienie
    {
        public string WierszPytanie { get; set; }

        /// <summary>
        /// Set by the ZwrocListe* formatters, so the last one called decides its content.
        /// </summary>
        public string WierszOdpowiedz { get; set; }

        public int LogId { get; set; }

        #region WSMotoKlient: stany i ceny
        public string NrMotonet { get; set; }
        public string Blokada { get; set; }
        public int Lp { get; set; }
        public int ArtId { get; set; }
        public int DostawcaId { get; set; }
        public string Prefiks { get; set; }
        public string Indeks { get; set; }
        public string Nazwa { get; set; }
        public string Vat { get; set; }
        public string Cena { get; set; }
        public string CenaDetal { get; set; }
        /// <summary>Wolny stan w filii kontrahenta; -1: nieznany numer Motonet.</summary>
        public decimal StanLokalnyPH { get; set; }
        public decimal StanCentralnyPH { get; set; }
        /// <summary>Stany filii "skrot:stan;…".</summary>
        public string StanyFilii { get; set; }
        public string NrMotonetZastepnika { get; set; }
        public string PrefiksZast { get; set; }
        public string IndeksZast { get; set; }
        public string NazwaZast { get; set; }
        public decimal Ilosc { get; set; }
        public decimal Potwierdzono { get; set; }
        public decimal ZNadrzednej { get; set; }

        /// <summary>Liczba do wierszy odpowiedzi ("1.5", bez zbędnych zer).</summary>
        public static string L(decimal x) => x.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>Wiersze "nr_motonet|prefiks|indeks|nazwa|cena|cena_detal|vat|stan|stan_centralny|nr_motonet_zast|prefiks_zast|indeks_zast|nazwa_zast|blokada".</summary>
        public static List<string> ZwrocListeStanCenyPH(List<CLZamowienie> l)
        {
            // The lambda both assigns and returns the line, so ToList builds the result and
            // overwrites WierszOdpowiedz at the same time. string.Join writes null fields as empty
            // text.
            return l.Select(z => z.WierszOdpowiedz = string.Join("|", z.NrMotonet, z.Prefiks, z.Indeks, z.Nazwa, z.Cena, z.CenaDetal, z.Vat, L(z.StanLokalnyPH), L(z.StanCentralnyPH),
                z.NrMotonetZastepnika, z.PrefiksZast, z.IndeksZast, z.NazwaZast, z.Blokada)).ToList();
        }

        /// <summary>Jak ZwrocListeStanCenyPH (stan z magazynem partnera).</summary>
        public static List<string> ZwrocListeStanCenyMP(List<CLZamowienie> l) => ZwrocListeStanCenyPH(l);

        /// <summary>Wiersze PH z dopisanymi stanami filii "skrot:stan;…".</summary>
        public static List<string> ZwrocListeStanCenyFiliePH(List<CLZamowienie> l)
        {
            // Index i pairs each line with its source item, which relies on the PH formatter
            // keeping list order. The assignment replaces the stored PH line with the extended
            // one.
            return ZwrocListeStanCenyPH(l).Select((w, i) => l[i].WierszOdpowiedz = w + "|" + l[i].StanyFilii).ToList();
        }

        public static List<PriceAndQuantityItem> ZwrocListeStanCenyAPI(List<CLZamowienie> l)
        {
            // Called only for its side effect on WierszOdpowiedz; the lines it returns are
            // discarded.
            ZwrocListeStanCenyPH(l);
            // Quantity carries the local stock, so -1 passes through as it is. The central stock
            // and the replacement fields are not mapped.
            return l.Select(z => new PriceAndQuantityItem { MotonetNumber = z.NrMotonet, Prefix = z.Prefiks, Index = z.Indeks, Name = z.Nazwa, Price = z.Cena,
                RetailPrice = z.CenaDetal, Vat = z.Vat, Quantity = z.StanLokalnyPH }).ToList();
        }
        #endregion
    }
}

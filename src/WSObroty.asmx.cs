/*
 * Exposes turnover and warehouse-value reports, plus a few write operations, as web methods. Every
 * method first calls SprawdzAutoryzacje from WSBazowy. On refusal it returns null, false or
 * DateTime.MinValue according to its return type; only ZapiszObrotyRegeneracjeUslugi throws
 * instead. When authorised, each call creates a fresh SVObroty and passes its arguments through in
 * the same order, so no state is shared between requests and all filtering and computing happens
 * in SVObroty. Only ZwrocObroty_new reshapes the result before returning it.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.Script.Serialization;
using System.Security;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Security.Authentication;
using SelroTro.MotoDB;
using AutoMapper;
using System.Data;

namespace SelroTro.ProfiBiznesWS
{
    /// <summary>
    /// Inherits the authorization check from WSBazowy and holds no fields, so every web method is
    /// independent of earlier calls.
    /// </summary>
    [WebService(Namespace = "http://selrotro.pl/")]
    public class WSObroty : WSBazowy
    {
        #region obroty dla kontrahentów

        /// <summary>
        /// Funkcja zwraca listę wszystkich istniejących kontrahentów i wygenerowane dla nich obroty
        /// </summary>
        /// <param name="grupowanie"></param>
        /// <param name="opiekun_id"></param>
        /// <param name="rodzaj_kontr"></param>
        /// <returns></returns>
        [WebMethod]
        public string[] ZwrocKontrahentowObroty(string grupowanie, int? opiekun_id, char rodzaj_kontr)
        {
            // A refused check returns null, which the caller cannot tell apart from a null result
            // produced by SVObroty.
            if (!this.SprawdzAutoryzacje())
                return null;
            SVObroty svo = new SVObroty();
            // grupowanie, the nullable opiekun_id and rodzaj_kontr go through unchanged, so a null
            // opiekun_id reaches SVObroty as null.
            return svo.ZwrocKontrahentowObroty(grupowanie, opiekun_id, rodzaj_kontr);
        }

        /// <summary>
        /// Funkcja zwracająca obroty wszystkich kontrahentów pogrupowanych na podstawie tablicy numerów kontrahentów oraz tablicy prefiksów
        /// </summary>
        /// <param name="kontrahent">tablica wszystkich kontrahentów którzy mają by ujęci</param>
        /// <param name="prefiks">tablica prefiksów której mają dotyczyć obroty</param>
        /// <param name="dataPocz">data początkowa</param>
        /// <param name="dataKonc">data końcowa</param>
        /// <returns></returns>
        [WebMethod]
        public string[] ZwrocObrotyKontrPref(int[] kontrahent, string[] prefiks,
           DateTime dataPocz, DateTime dataKonc, int filia_id, int nr_magazynu, int manager_id, char rodzaj_obr)
        {
            // The check and the early return share one line here; they behave as in the other
            // methods.
            if (!this.SprawdzAutoryzacje()) return null;
            SVObroty svo = new SVObroty();
            // The int[] and string[] arguments select this overload of SVObroty.ZwrocObroty. The
            // single-contractor and date-only calls below reach other overloads of the same name,
            // chosen at compile time by argument types.
            return svo.ZwrocObroty(kontrahent, prefiks, dataPocz, dataKonc, filia_id, nr_magazynu, manager_id, rodzaj_obr);
        }

        /// <summary>
        /// Funkcja zwraca listę wszystkich istniejących kontrahentów i wygenerowane dla nich obroty
        /// </summary>
        /// <param name="kontr"></param>
        /// <param name="prefiks"></param>
        /// <param name="WybranaDataPocz"></param>
        /// <param name="WybranaDataKon"></param>
        /// <param name="poziom"></param>
        /// <returns></returns>
        [WebMethod]
        public string[] ZwrocObroty(int kontr, string prefiks, DateTime WybranaDataPocz,
            DateTime WybranaDataKon, int poziom, int filia_id, int nr_magazynu, char rodzaj_obr)
        {
            if (!this.SprawdzAutoryzacje())
                return null;
            SVObroty svo = new SVObroty();
            // Single-contractor, single-prefix overload; poziom is passed as is, and no range is
            // checked here.
            return svo.ZwrocObroty(kontr, prefiks, WybranaDataPocz, WybranaDataKon, poziom, filia_id, nr_magazynu, rodzaj_obr);
        }

        /// <summary>
        /// Funkcja zwraca wszystkie obroty kontrahenta skumulowane i podzielone na grupy oraz obroty wszystkich kontrachentów
        /// </summary>
        /// <param name="dataPocz"></param>
        /// <param name="dataKonc"></param>
        /// <returns></returns>
        [WebMethod]
        public decimal[] ZwrocObrotyData(DateTime dataPocz, DateTime dataKonc, int filia_id, int nr_magazynu, int manager_id, int? opiekun_id, char rodzaj_obrotow, char rodzaj_kontr)
        {
            if (!this.SprawdzAutoryzacje())
                return null;
            SVObroty svo = new SVObroty();
            // Returns decimals rather than strings; the date-first parameter list picks this
            // ZwrocObroty overload.
            return svo.ZwrocObroty(dataPocz, dataKonc, filia_id, nr_magazynu, manager_id, opiekun_id, rodzaj_obrotow, rodzaj_kontr);
        }

        /// <summary>
        /// obsluga_id is nullable and forwarded unchanged together with the margin flag; the
        /// contractor array is not checked for null or emptiness here.
        /// </summary>
        [WebMethod]
        public string[] ZwrocObrotySumaKontrahent(int[] kontrahent, int? obsluga_id, DateTime dataPocz, DateTime dataKonc, int filia_id, int nr_magazynu, char rodzaj_obr, bool uwzglednijMarzeZaUslugi)
        {
            if (!this.SprawdzAutoryzacje())
                return null;
            SVObroty svo = new SVObroty();
            return svo.ZwrocObrotySumaKontrahent(kontrahent, obsluga_id, dataPocz, dataKonc, filia_id, nr_magazynu, rodzaj_obr, uwzglednijMarzeZaUslugi);
        }

        /// <summary>
        /// Sums by a prefix array using the same branch and warehouse filters as the contractor
        /// totals, plus opiekun_id and rodzaj_kontr.
        /// </summary>
        [WebMethod]
        public string[] ZwrocObrotySumaPrefiksy(string[] prefiks, DateTime dataPocz, DateTime dataKon, int filia_id, int nr_magazynu, int? opiekun_id, char rodzaj_obr, char rodzaj_kontr)
        {
            if (!this.SprawdzAutoryzacje())
                return null;
            SVObroty svo = new SVObroty();
            return svo.ZwrocObrotySumaPrefiksy(prefiks, dataPocz, dataKon, filia_id, nr_magazynu, opiekun_id, rodzaj_obr, rodzaj_kontr);
        }

        /// <summary>
        /// Takes manager_id but no opiekun_id, unlike the export methods below.
        /// </summary>
        [WebMethod]
        public string[] ZwrocObrotySumaKontrahentPrefiks(int[] kontrahent, DateTime dataPocz, DateTime dataKon, int filia_id, int nr_magazynu, int manager_id, char rodzaj_obr)
        {
            if (!this.SprawdzAutoryzacje())
                return null;
            SVObroty svo = new SVObroty();
            return svo.ZwrocObrotySumaKontrahentPrefiks(kontrahent, dataPocz, dataKon, filia_id, nr_magazynu, manager_id, rodzaj_obr);
        }

        /// <summary>
        /// Per-contractor export; the per-prefix export below takes an identical argument list.
        /// </summary>
        [WebMethod]
        public string[] ZwrocObrotyKontrahentowEksport(DateTime dataPocz, DateTime dataKon, int filia_id, int nr_magazynu, int manager_id, int? opiekun_id, char rodzaj_obr, char rodzaj_kontr)
        {
            if (!this.SprawdzAutoryzacje())
                return null;
            SVObroty svo = new SVObroty();
            return svo.ZwrocObrotyKontrahentowEksport(dataPocz, dataKon, filia_id, nr_magazynu, manager_id, opiekun_id, rodzaj_obr, rodzaj_kontr);
        }

        [WebMethod]
        public string[] ZwrocObrotyPrefiksowEksport(DateTime dataPocz, DateTime dataKon, int filia_id, int nr_magazynu, int manager_id, int? opiekun_id, char rodzaj_obr, char rodzaj_kontr)
        {
            if (!this.SprawdzAutoryzacje())
                return null;
            SVObroty svo = new SVObroty();
            return svo.ZwrocObrotyPrefiksowEksport(dataPocz, dataKon, filia_id, nr_magazynu, manager_id, opiekun_id, rodzaj_obr, rodzaj_kontr);
        }

        /// <summary>
        /// Funkcja zwraca sumę obrotów poszczególnych typów obrotów dla wszystkich kontrahentów
        /// </summary>
        /// <param name="WybranaDataPocz"></param>
        /// <param name="WybranaDataKon"></param>
        /// <returns></returns>
        [WebMethod]
        public string[] ZwrocObrotySumaTypData(DateTime WybranaDataPocz, DateTime WybranaDataKon, int filia_id, int nr_magazynu)
        {
            // Calls SVObroty.ZwrocObrotySumaTyp, the overload without typ and poziom, under a
            // different web method name.
            if (!this.SprawdzAutoryzacje())
                return null;
            SVObroty svo = new SVObroty();
            return svo.ZwrocObrotySumaTyp(WybranaDataPocz, WybranaDataKon, filia_id, nr_magazynu);
        }

        [WebMethod]
        public string[] ZwrocObrotySumaTypPrefiks(string[] prefiks, DateTime WybranaDataPocz, DateTime WybranaDataKon, int filia_id, int nr_magazynu)
        {
            if (!this.SprawdzAutoryzacje())
                return null;
            SVObroty svo = new SVObroty();
            // Same totals as ZwrocObrotySumaTypData, narrowed by the prefix array.
            return svo.ZwrocObrotySumaTypPrefiks(prefiks, WybranaDataPocz, WybranaDataKon, filia_id, nr_magazynu);
        }

        /// <summary>
        /// Funkcja zwraca sumę obrotów poszczególnych typów obrotów dla wszystkich kontrahentów
        /// </summary>
        /// <param name="typ"></param>
        /// <param name="WybranaDataPocz"></param>
        /// <param name="WybranaDataKon"></param>
        /// <param name="poziom"></param>
        /// <returns></returns>
        [WebMethod]
        public string[] ZwrocObrotySumaTyp(string typ, DateTime WybranaDataPocz, DateTime WybranaDataKon, int poziom, int filia_id, int nr_magazynu)
        {
            // The typ and poziom variant of the SVObroty method that ZwrocObrotySumaTypData calls.
            if (!this.SprawdzAutoryzacje())
                return null;
            SVObroty svo = new SVObroty();
            return svo.ZwrocObrotySumaTyp(typ, WybranaDataPocz, WybranaDataKon, poziom, filia_id, nr_magazynu);
        }

        [WebMethod]
        public string[] ZwrocObrotySumaOpiekun(DateTime dataPocz, DateTime dataKonc)
        {
            // Only the two dates are passed; this sum has no filia_id or nr_magazynu filter.
            if (!this.SprawdzAutoryzacje())
                return null;
            SVObroty svo = new SVObroty();
            return svo.ZwrocObrotySumaOpiekun(dataPocz, dataKonc);
        }

        /// <summary>
        /// Funkcja zwraca obroty kontrahenta pogrupowane na podstawie wybranego prefiksu
        /// </summary>
        /// <param name="dataPocz"></param>
        /// <param name="dataKon"></param>
        /// <param name="kontr"></param>
        /// <param name="poziom"></param>
        /// <param name="rodzaj"></param>
        /// <returns></returns>
        [WebMethod]
        public string[] ZwrocObrotyKontrahentaPrefiks(DateTime dataPocz, DateTime dataKon, int[] kontr, int poziom, char rodzaj, bool uwzglednijMarzeZaUslugi)
        {
            // kontr is an array; poziom, rodzaj and the margin flag go through unchanged.
            if (!this.SprawdzAutoryzacje())
                return null;
            SVObroty svo = new SVObroty();
            return svo.ZwrocObrotyKontrahentaPrefiks(dataPocz, dataKon, kontr, poziom, rodzaj, uwzglednijMarzeZaUslugi);
        }

        /// <summary>
        /// Funkcja zwraca obroty kontrahenta pogrupowane na podstawie wybranego prefiksu
        /// </summary>
        /// <param name="dataPocz"></param>
        /// <param name="dataKon"></param>
        /// <param name="kontr"></param>
        /// <param name="typ"></param>
        /// <returns></returns>
        [WebMethod]
        public string[] ZwrocObrotyKontrahentaPrefiksOkres(DateTime dataPocz, DateTime dataKon, int[] kontr, char typ, bool uwzglednijMarzeZaUslugi)
        {
            // Same data source as ZwrocObrotyKontrahentaPrefiks, with typ in place of poziom and
            // rodzaj.
            if (!this.SprawdzAutoryzacje())
                return null;
            SVObroty svo = new SVObroty();
            return svo.ZwrocObrotyKontrahentaPrefiksOkres(dataPocz, dataKon, kontr, typ, uwzglednijMarzeZaUslugi);
        }

        /// <summary>
        /// Funkcja zwraca obroty z wybranego artykułu dla wybranego kontrahenta
        /// </summary>
        /// <param name="dataPocz"></param>
        /// <param name="art_Id"></param>
        /// <param name="kontr_id"></param>
        /// <returns></returns>
        [WebMethod]
        public string[] ZwrocObrotyArtykulu(DateTime dataPocz, int art_Id, int kontr_id, int filia_id = 0, int nr_magazynu = 0)
        {
            // filia_id and nr_magazynu default to 0 for C# callers, and 0 is passed on to SVObroty
            // like any other value.
            if (!this.SprawdzAutoryzacje())
                return null;
            SVObroty svo = new SVObroty();
            return svo.ZwrocObrotyArtykulu(dataPocz, art_Id, kontr_id, filia_id, nr_magazynu);
        }

        [WebMethod]
        public decimal[] ZwrocMagazynNetto(DateTime data, int filia_id, int nr_magazynu)
        {
            // Returns a decimal array for one date, branch and warehouse, or null on refusal.
            if (!this.SprawdzAutoryzacje())
                return null;
            SVObroty svo = new SVObroty();
            return svo.ZwrocMagazynNetto(data, filia_id, nr_magazynu);
        }

        /// <summary>
        /// Funkcja zwraca obroty z wybranego artykułu dla wybranego kontrahenta
        /// </summary>
        /// <param name="dataOd"></param>
        /// <param name="dataDo"></param>
        /// <param name="prefiks"></param>
        /// <param name="kontrahent"></param>
        /// <returns></returns>
        [WebMethod]
        public string[] ZwrocObrotyArtykulPrefiks(DateTime dataOd, DateTime dataDo, string[] prefiks, int[] kontrahent)
        {
            // Only dates, prefixes and contractors are passed; no branch, warehouse or manager
            // filter applies.
            if (!this.SprawdzAutoryzacje())
                return null;
            SVObroty svo = new SVObroty();
            return svo.ZwrocObrotyArtykulPrefiks(dataOd, dataDo, prefiks, kontrahent);
        }

        /// <summary>
        /// Funkcja zwraca najstarszą datę dokumentu sprzedaży
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public DateTime ZwrocMinDateDokumentow()
        {
            // DateTime cannot be null, so DateTime.MinValue marks a refused call; a caller should
            // treat it as no answer rather than as a real date.
            if (!this.SprawdzAutoryzacje())
                return DateTime.MinValue;
            SVObroty svo = new SVObroty();
            return svo.ZwrocMinDateDokumentow();
        }

        /// <summary>
        /// Funkcja w luźnych tabelach generuje obroty generowane z głównego okna Sprzedaż (zrzut z wcześniejszej wersji systemu)
        /// </summary>
        /// <param name="date"></param>
        /// <param name="userId"></param>
        /// <param name="branchId"></param>
        /// <param name="depotId"></param>
        [WebMethod]
        public string[] GenerateTurnoversForDate(DateTime date, int userId, int branchId, int depotId)
        {
            // One of the write paths: the whole generation runs inside SVObroty, and its string
            // array is returned unchanged.
            if (!this.SprawdzAutoryzacje())
                return null;
            SVObroty svo = new SVObroty();
            return svo.GenerateTurnoversForDate(date, userId, branchId, depotId);
        }

        [WebMethod]
        public decimal[] ZwrocPrzyrostWartosciMagazynu(DateTime data, int nrFili, int nr_magazynu)
        {
            // nrFili goes in the second position, where other methods pass filia_id.
            if (!this.SprawdzAutoryzacje())
                return null;
            SVObroty svo = new SVObroty();
            return svo.ZwrocPrzyrostWartosciMagazynu(data, nrFili, nr_magazynu);
        }

        /// <summary>
        /// Funkcja zapisuje w tabliczce FKN_TabObrotow poprzednią wartość obrotu
        /// </summary>
        /// <param name="kontr_id"></param>
        /// <param name="data"></param>
        /// <param name="wart_dzien"></param>
        /// <returns></returns>
        [WebMethod]
        public bool ZapiszWartoscTabObrotow(int kontr_id, int filia_id, int nr_magazynu, DateTime data, string[] wart_dzien)
        {
            // false covers both a refused check and a failed write reported by SVObroty.
            // wart_dzien is forwarded without checks.
            if (!this.SprawdzAutoryzacje())
                return false;
            SVObroty svo = new SVObroty();
            return svo.ZapiszWartoscTabObrotow(kontr_id, filia_id, nr_magazynu, data, wart_dzien);
        }

        /// <summary>
        /// Funkcja zapisuje przyrost wartości magazynu
        /// </summary>
        /// <param name="filia_id"></param>
        /// <param name="nr_magazynu"></param>
        /// <param name="netto"></param>
        /// <param name="ilosc"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        [WebMethod]
        public bool ZapiszPrzyrostWartosciMagazynu(int filia_id, int nr_magazynu, decimal netto, decimal ilosc, DateTime data)
        {
            if (!this.SprawdzAutoryzacje())
                return false;
            SVObroty svo = new SVObroty();
            // netto and ilosc are forwarded as given; no sign or range check happens here.
            return svo.ZapiszPrzyrostWartosciMagazynu(filia_id, nr_magazynu, netto, ilosc, data);
        }

        [WebMethod]
        public bool ZapiszWartoscMagazynuZDok(DateTime data, int nrFilii, int nr_magazynu)
        {
            if (!this.SprawdzAutoryzacje())
                return false;

            SVObroty svo = new SVObroty();
            // nrFilii takes the branch position, as nrFili does in ZwrocPrzyrostWartosciMagazynu.
            return svo.ZapiszWartoscMagazynuZDok(data, nrFilii, nr_magazynu);
        }

        [WebMethod]
        public bool PodsumujWartoscObotow(DateTime dataOd, DateTime dataDo)
        {
            // A refused check returns false before SVObroty is created. The date range is not
            // checked here, so the case where dataOd is later than dataDo is left to SVObroty.
            if (!this.SprawdzAutoryzacje())
                return false;

            SVObroty svo = new SVObroty();
            return svo.PodsumujWartoscObotow(dataOd, dataDo);
        }

        [WebMethod]
        public string[] ZwrocWartoscPoczatkowaMagazynu(int nr_magazynu)
        {
            if (!this.SprawdzAutoryzacje())
                return null;
            SVObroty svo = new SVObroty();
            // Only the warehouse number is given, with no date or branch.
            return svo.ZwrocWartoscPoczatkowaMagazynu(nr_magazynu);
        }

        [WebMethod]
        public string[] ZwrocKontrahentowObrotyNO(string grupowanie, DateTime dataPocz, DateTime dataKon, int? opiekun_id, char rodzaj_obr, char rodzaj_kontr)
        {
            if (!this.SprawdzAutoryzacje())
                return null;
            // Creates SVObroty inline rather than through a local variable, with the same effect.
            return new SVObroty().ZwrocKontrahentowObrotyNO(grupowanie, dataPocz, dataKon, opiekun_id, rodzaj_obr, rodzaj_kontr);
        }

        [WebMethod]
        public decimal[] ZwrocObrotyRegeneracjeSuma(DateTime dataPocz, DateTime dataKon, int filia_id, int nr_magazynu, int manager_id, int? opiekun_id)
        {
            if (!this.SprawdzAutoryzacje())
                return null;
            SVObroty svo = new SVObroty();
            // The regeneration sum and the services sum take one shared parameter list; the detail
            // methods below add kontr_id and prefiks.
            return svo.ZwrocObrotyRegeneracjeSuma(dataPocz, dataKon, filia_id, nr_magazynu, manager_id, opiekun_id);
        }

        [WebMethod]
        public decimal[] ZwrocObrotyUslugiSuma(DateTime dataPocz, DateTime dataKon, int filia_id, int nr_magazynu, int manager_id, int? opiekun_id)
        {
            if (!this.SprawdzAutoryzacje())
                return null;
            SVObroty svo = new SVObroty();
            return svo.ZwrocObrotyUslugiSuma(dataPocz, dataKon, filia_id, nr_magazynu, manager_id, opiekun_id);
        }

        [WebMethod]
        public decimal[] ZwrocObrotyRegeneracjeSzczegoly(DateTime dataPocz, DateTime dataKon, int kontr_id, string prefiks, int filia_id, int nr_magazynu, int manager_id, int? opiekun_id)
        {
            if (!this.SprawdzAutoryzacje())
                return null;
            SVObroty svo = new SVObroty();
            // Regeneration details for one contractor and prefix, with the same branch, warehouse,
            // manager and opiekun_id filters.
            return svo.ZwrocObrotyRegeneracjeSzczegoly(dataPocz, dataKon, kontr_id, prefiks, filia_id, nr_magazynu, manager_id, opiekun_id);
        }

        [WebMethod]
        public decimal[] ZwrocObrotyUslugiSzczegoly(DateTime dataPocz, DateTime dataKon, int kontr_id, string prefiks, int filia_id, int nr_magazynu, int manager_id, int? opiekun_id)
        {
            if (!this.SprawdzAutoryzacje())
                return null;
            SVObroty svo = new SVObroty();
            return svo.ZwrocObrotyUslugiSzczegoly(dataPocz, dataKon, kontr_id, prefiks, filia_id, nr_magazynu, manager_id, opiekun_id);
        }

        [WebMethod]
        public string[] ZwrocObroty_new(DateTime dataPocz, DateTime dataKon, int filia_id, int nr_magazynu, int manager_id, int? opiekun_id, string poziom, char rodzaj_obrotow, char rodzaj_kontr)
        {
            if (!this.SprawdzAutoryzacje())
                return null;
            SVObroty svo = new SVObroty();
            // SVObroty returns key/value pairs, and each pair becomes one string of the key
            // followed by its values, all joined with '|'. For example key K7 with values 10 and
            // 20 becomes "K7|10|20", and an empty value list gives "K7|". ToArray keeps the order
            // in which SVObroty enumerates the pairs.
            return svo.ZwrocObroty_new(dataPocz, dataKon, filia_id, nr_magazynu, manager_id, opiekun_id, poziom, rodzaj_obrotow, rodzaj_kontr).Select(para => String.Format("{0}|{1}", para.Key, String.Join("|", para.Value))).ToArray();
        }

        #endregion obroty dla głównego raportu

        /// <summary>
        /// Funkcja zwraca dostępne lata w przeszłości
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public string[] ZwrocObrotyArchiwalne_Rok()
        {
            if (!this.SprawdzAutoryzacje())
                return null;
            SVObroty svo = new SVObroty();
            // Years for the archive views; null on refusal.
            return svo.ZwrocObrotyArchiwalne_Rok();
        }

        [WebMethod]
        public string ZwrocObrotyArchiwalne_OgolnaSuma()
        {
            if (!this.SprawdzAutoryzacje())
                return null;
            SVObroty svo = new SVObroty();
            // Returns a single string rather than an array; null on refusal.
            return svo.ZwrocObrotyArchiwalne_OgolnaSuma();
        }

        /// <summary>
        /// Funkcja zwraca dostępne miesiące w przeszłości
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public string[] ZwrocObrotyArchiwalne_Miesiac()
        {
            if (!this.SprawdzAutoryzacje())
                return null;
            SVObroty svo = new SVObroty();
            return svo.ZwrocObrotyArchiwalne_Miesiac();
        }

        [WebMethod]
        public bool ZapiszObrotyRegeneracjeUslugi(DateTime data)
        {
            // The only method that throws on a refused check instead of returning a value, so the
            // caller receives a SOAP fault rather than false.
            if (!this.SprawdzAutoryzacje())
            {
                throw new AuthenticationException();
            }
            SVObroty svo = new SVObroty();
            // Writes regeneration and service turnovers for one date and returns the result of
            // SVObroty as it is.
            return svo.ZapiszObrotyRegeneracjeUslugi(data);
        }

    }
}

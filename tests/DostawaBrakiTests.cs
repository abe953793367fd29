/*
 * Tests the WSDostawa service where stock goes back to a supplier. The cases cover shortages found
 * in a delivery, returns of PZ goods onto a WZD, and a goods exchange that sends one article back
 * and receives another on a ZT. Dostawca gives each test its own contractor and warehouse with 5
 * units of every listed article, so Stany can read absolute stock levels. The calls go through R
 * and V, and the tests assert on returned values and on stock sums.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class DostawaBrakiTests
{
    const string Service = "WSDostawa", Ns = "http://service.example/";

    /// <summary>
    /// R posts the method through Soap.Respond, and V takes the text of the first child of that
    /// response.
    /// </summary>
    static XElement R(string method, params object[] p) => Soap.Respond(Service, Ns, method, X(p));
    static string V(string method, params object[] p) => R(method, p).Elements().First().Value;
    /// <summary>
    /// Appends a returning clause, so the new key comes back, with dokmag_id as the default key.
    /// </summary>
    static string Id(string sql, string id = "dokmag_id") => Soap.Sql(sql + " returning " + id);
    static string Art() => Id($"insert into artykul (prefiks, indeks) values ('DB', '{Soap.Unique("I")}')", "art_id");
    static string Dok(string rodzaj, object k, object m) => Id($"insert into dokument_magazynowy (rodzaj, kontr_id, filia_id, nr_mag) values ('{rodzaj}', {k}, 1, {m})");
    static string Poz(object d, object a, object ilosc) => Id($"insert into dokmag_pozycja (dokmag_id, art_id, ilosc, cena) values ({d}, {a}, {ilosc}, 5)", "pozmag_id");
    /// <summary>
    /// Reads the stock of each article in warehouse m, coalesced to 0 when no row exists, and joins
    /// the values with spaces in argument order.
    /// </summary>
    static string Stany(object m, params object[] a) => string.Join(" ", a.Select(x => Soap.Sql($"select coalesce(sum(stan), 0)::int from stan_magazynowy where art_id = {x} and nr_mag = {m}")));
    /// <summary>
    /// Creates a fresh contractor and warehouse, adds a location named ZWROTY flagged zwroty T, and
    /// puts 5 units of each given article on stock through unnest.
    /// </summary>
    static (string k, string m) Dostawca(params object[] a)
    {
        string k = Id($"insert into kontrahent (skrot) values ('{Soap.Unique("DB")}')", "kontr_id"), m = Id("insert into magazyn (filia_id, nazwa) values (1, 'DB')", "nr_mag");
        Soap.Sql($"insert into lokalizacja (nr_mag, nazwa, zwroty) values ({m}, 'ZWROTY', 'T'); insert into stan_magazynowy (art_id, nr_mag, stan) select unnest(array[{string.Join(",", a)}]), {m}, 5");
        return (k, m);
    }

    [Fact]
    public void ShortagesOfADeliveryTakeStockOff()
    {
        string a = Art(), b = Art();
        var (k, m) = Dostawca(a, b);
        string pzd = Dok("PZD", k, m), pa = Poz(pzd, a, 5), pb = Poz(pzd, b, 5);
        // dokmag_id 0 means no WZD exists yet for the delivery, and braki true reports the
        // quantity as a shortage.
        string Braki(object wzd, object poz, object ilosc) => V("AktualizujPozycjeBraki_WZD", "dokmag_id", wzd, "doksp_id", pzd, "poz_id", poz, "ilosc", ilosc, "uzyt_id", 7, "braki", "true");
        Assert.Equal("true", Braki(0, pa, 3));
        // The first shortage created exactly one WZD, which is loaded here so later calls can
        // reuse it.
        var wzd = Soap.Rows(Soap.Call(Service, Ns, "ZaladujBrakiWDostwaie", X("dok_id", pzd))).Single()["dokmag_id"];
        // A shortage of 6 on a line of 5 is refused (false), a shortage of 2 is accepted, and
        // stock ends at a 5 - 3 = 2 and b 5 - 2 = 3.
        Assert.Equal("false true 2 3", $"{Braki(wzd, pb, 6)} {Braki(wzd, pb, 2)} {Stany(m, a, b)}");
    }

    [Fact]
    public void ReturnToSupplierTakesPzGoodsOffStockUpToWhatIsLeft()
    {
        string a = Art(), b = Art();
        var (k, m) = Dostawca(a, b);
        // Creates an empty return WZD, whose id is the last element of the response.
        string pz = Dok("PZ", k, m), wzd = R("ZapiszNoweWzDZwrot", "kontr_id", k, "drukowanie_uwag", 78, "kurs", 1, "nr_waluty", 1, "uzyt_id", 7, "filia_id", 1, "nr_magazynu", m, "autoWzd", "false").Elements().Last().Value;
        string pa = Poz(pz, a, 5);
        string Zwrot(object art, object poz, object ilosc) => V("UtworzPozycjeZwrotu", "art_id", art, "pozzr_id", poz, "dataPz", "2024-01-01", "ilosc", ilosc, "cena", 7, "nr_stawki_vat", 1, "uzyt_id", 7, "nr_mag", m, "dokWZD_id", wzd);
        // Returns 3 of a from pa and 1 of b from a new PZ line of 5.
        Zwrot(a, pa, 3); Zwrot(b, Poz(pz, b, 5), 1);
        // Only 5 - 3 = 2 of pa are left, so a second return of 3 gives -1, and stock reads a 2 and
        // b 4.
        Assert.Equal("-1 2 4", Zwrot(a, pa, 3) + " " + Stany(m, a, b));
        // A CTE inserts a document in preparation with one line (quantity 1, price 10) and yields
        // its dok_id.
        string fa = Id($"with d as (insert into dokument (kontr_id, filia_id, w_przygotowaniu) values ({k}, 1, 'T') returning dok_id) insert into dokument_pozycja (dok_id, art_id, ilosc, cena) select dok_id, {a}, 1, 10 from d", "dok_id");
        // The where clause compares the id returned by ZapiszDokumentZwrotu with fa, so the row is
        // found only when they match, and a claim whose number starts with F must exist for 12.30.
        Assert.Equal("F 12.30", Soap.Sql($"select left(nr_dokumentu, 1) || ' ' || kwota from wierzytelnosc where kontr_id = {k} and {V("ZapiszDokumentZwrotu", "doksp_id_przyg", fa, "stacja", "S", "wydruk_fiz", "true")} = {fa}"));
    }

    [Fact]
    public void GoodsExchangeSendsOneArticleBackAndReceivesAnotherOnAPz()
    {
        string a = Art(), b = Art();
        // Only article a is stocked, with 5 units.
        var (k, m) = Dostawca(a);
        // The ZT receives 2 of b in exchange.
        string pp = Poz(Dok("PZ", k, m), a, 5), wzd = Dok("WZD", k, m), zt = Dok("ZT", k, m);
        Poz(zt, b, 2);
        // Sends all 5 of a onto the WZD and ties the WZD to the ZT through dokZt_id.
        V("UtworzPozycjeZwrotu", "art_id", a, "pozzr_id", pp, "dataPz", "2024-01-01", "ilosc", 5, "cena", 5, "nr_stawki_vat", 1, "uzyt_id", 7, "nr_mag", m, "dokWZD_id", wzd, "dokZt_id", zt);
        Assert.Equal("true", V("ZapiszDokumentZamianyTowarowej", "dokwzd_id", wzd, "dokzt_id", zt, "uzyt_id", 7, "stacja", "S1", "filia_id", 1, "kontrZr_id", k, "kontrDoc_id", k, "nr_magazynu", m,
            "nr_waluty", 1, "aktualizacja_stanow", "true", "aktualizacja_cenZak", "true", "aktualizacja_zamowien", 78, "w_przygotowaniu", "false"));
        string Usun() => V("UsunDokumentZT", "dokZT_id", zt, "dokWzD_id", wzd);
        // The interpolation runs left to right: after the exchange stock reads a 5 and b 2, the
        // first delete returns true and takes b to 0 while a stays 5, and a second delete returns
        // false.
        Assert.Equal("5 2 true 5 0 false", $"{Stany(m, a, b)} {Usun()} {Stany(m, a, b)} {Usun()}");
    }
}

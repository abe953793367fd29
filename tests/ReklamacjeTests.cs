/*
 * Tests the complaint service WSReklamacje: registering, editing, status changes, deleting,
 * per-user edit locks and the print queue. It also covers the replacement WZD copy, the
 * returnable-article search of WSEZwroty and the JSON endpoints of WSEnova. Calls pass alternating
 * element names and values. Ins inserts a row and returns the id column picked from the table
 * name, which Kontr and Art use to build fixtures. Outcomes are checked both through service
 * results and by reading the tables directly with SQL.
 */
using System.Linq;
using System.Net.Http;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class ReklamacjeTests
{
    const string Service = "WSReklamacje", Ns = "http://parts-service.example/";

    static XElement Call(string m, params object[] p) => Soap.Call(Service, Ns, m, X(p));
    /// <summary>
    /// The id column is chosen by the table name up to its first underscore. Any table not listed,
    /// such as dokument_magazynowy, falls back to dokmag_id.
    /// </summary>
    static string Ins(string t, string c, string v) => Sql($"insert into {t} ({c}) values ({v}) returning 1 * {t.Split('_')[0] switch { "kontrahent" => "kontr_id", "artykul" => "art_id", "uzytkownik" => "uzyt_id", _ => "dokmag_id" }}");
    /// <summary>
    /// With no fiks, the null interpolates as an empty string, so the column gets ''.
    /// </summary>
    static string Kontr(string fiks = null) => Ins("kontrahent", "skrot, fiks", $"'{Soap.Unique("RK")}', '{fiks}'");
    static string Art() => Ins("artykul", "prefiks, indeks, nazwa", $"'{Soap.Unique("R")}', 'X', 'Tarcza'");
    static string Rekl(string k, string marka) => Call("UtworzReklamacjeRynek", "marka", marka, "kontr_id", k, "filia_id", 1, "uzyt_id", 1).Value;

    [Fact]
    public void ComplaintsAreRegisteredEditedAndDeleted()
    {
        string k = Kontr(), r1 = Rekl(k, "VW"), r2 = Rekl(k, "Opel"), u = Ins("uzytkownik", "login", $"'{Soap.Unique("u")}'");
        // An empty status lists both complaints of the contractor.
        Assert.Equal(2, Soap.Rows(Call("ZaladujReklamacjeRynek", "rekl_id", 0, "kontr_id", k, "status", "")).Length);
        Call("ZablokujReklamacjeRynkDoEdycji", "rekl_id", r1, "uzyt_id", u);
        Assert.Equal("true", Call("EdytujReklamacjeRynek", "rekl_id", r1, "marka", "Audi", "opis_wady", "stuk", "ilosc", 3).Value);
        Assert.Equal("true", Call("ZmienStatusReklamacjiRynek", "rekl_id", r2, "status", "Z").Value);
        Assert.Equal("Opel", Soap.Rows(Call("ZaladujReklamacjeRynek", "rekl_id", 0, "kontr_id", k, "status", "Z")).Single()["marka"]);
        Assert.Equal("T|Audi|3.000", Sql($"select concat_ws('|', status, marka, ilosc) from reklamacja where rekl_id = {r1}"));
        // The first delete of r2 returns true. The repeated delete of the same id returns false.
        Assert.Equal("true false", $"{Call("UsunReklamacjeRynek", "rekl_id", r2, "uzyt_id", u).Value} {Call("UsunReklamacjeRynek", "rekl_id", r2, "uzyt_id", u).Value}");
        string d = Ins("dokument_magazynowy", "rodzaj, kontr_id", $"'PZ', {k}"), p = Sql($"insert into dokmag_pozycja (dokmag_id, art_id, ilosc) values ({d}, {Art()}, 1) returning pozmag_id");
        // Builds a sale position whose pozmag_id_dost points at the PZ position, attached to the
        // lowest existing dok_id. The supplier lookup below resolves back to contractor k as
        // id|skrot.
        string s = Sql($"insert into dokument_pozycja (dok_id, art_id, ilosc, pozmag_id_dost) select (select min(dok_id) from dokument), art_id, 1, pozmag_id from dokmag_pozycja where pozmag_id = {p} returning poz_id");
        Assert.Equal(k + "|" + Sql($"select skrot from kontrahent where kontr_id = {k}"), Call("ZwrocDostawceReklRyn", "poz_id", s).Value);
    }

    [Fact]
    public void ComplaintIsLockedByOneUser()
    {
        string k = Kontr(), r = Rekl(k, "A"), l = Soap.Unique("u"), u1 = Ins("uzytkownik", "login", $"'{l}'"), u2 = Ins("uzytkownik", "login", $"'{Soap.Unique("u")}'");
        string Lock(string u) => Call("ZablokujReklamacjeRynkDoEdycji", "rekl_id", r, "uzyt_id", u).Value;
        // The first lock returns an empty string. A second user is refused with the login of the
        // user holding the lock.
        Assert.Equal(("", l), (Lock(u1), Lock(u2)));
        Call("ZwolnijReklamacjeRynkDoEdycji", "rekl_id", r);
        // After the release u2 can lock, and the lock row of kind REK now holds u2.
        Assert.Equal(("", u2), (Lock(u2), Sql($"select uzyt_id from blokada_dokumentu where rodzaj = 'REK' and dok_id = {r}")));
    }

    [Fact]
    public void ComplaintPrintGoesToTheQueue()
    {
        string k = Kontr(), r1 = Rekl(k, "A"), r2 = Rekl(k, "B");
        // Existing complaints are queued and return true; id 0 returns false.
        foreach (var r in new[] { r1, r2, "0" })
            Assert.Equal((r != "0").ToString().ToLower(), Call("DrukujReklamacjeRynek", "rekl_id", r, "stacja", "PC1", "uzyt_id", 5, "filia_id", 2).Value);
        Assert.Equal($"{r1}|PC1|2|5|N,{r2}|PC1|2|5|N", Sql($"select string_agg(concat_ws('|', dok_id, stacja, filia_id, uzyt_id, status), ',' order by dok_id) from kolejka_wydruku where rodzaj = 'REK' and dok_id in ({r1}, {r2})"));
    }

    [Fact]
    public void ReplacementWzdCopiesTheDocumentAndLinksTheComplaint()
    {
        string k = Kontr(), a = Art(), b = Art(), w = Ins("dokument_magazynowy", "rodzaj, kontr_id, nr_mag, numer", $"'WZD', {k}, 1, 'W1'");
        Sql($"insert into dokmag_pozycja (dokmag_id, art_id, ilosc, cena) values ({w}, {a}, 2, 10), ({w}, {b}, 1, 5)");
        // The copy marks article b's position with positionReg 44. A null response gives null
        // through ?.Value.
        string Wzd(object src, string druk) => Call("UtworzNowyDokWzDTylkoDlaReg", "originalWzD", src, "positionReg", 44, "positionArt", b, "userId", 3, "stacja", "PC", "wydrukFizyczny", druk, "filiaId", 1)?.Value;
        string n = Wzd(w, "T");
        Assert.StartsWith("WZD ", n);
        Assert.Null(Wzd(-1, "T"));
        string id = Sql($"select dokmag_id from dokument_magazynowy where rodzaj || ' ' || numer = '{n}'");
        // The copy has status Z, keeps contractor k and both quantities. Only b's position carries
        // the link value 44.
        Assert.Equal($"Z|{k}|{a}:2.000:,{b}:1.000:44", Sql($"select status || '|' || kontr_id || '|' || (select string_agg(concat_ws(':', art_id, ilosc, coalesce(powiazania, '')), ',' order by art_id) from dokmag_pozycja where dokmag_id = {id}) from dokument_magazynowy where dokmag_id = {id}"));
    }

    [Fact]
    public void ReturnableArticlesAreFoundInIssuedSales()
    {
        string a = Art(), pref = Sql($"select prefiks from artykul where art_id = {a}"), b = Ins("artykul", "prefiks, indeks", $"'{pref}', 'X2'"), d = Sql($"insert into dokument (typ, nr_dokumentu) values ('FA', '{Soap.Unique("FA")}') returning dok_id");
        // Sells 3 of a and 1 of b. The FK correction is the newest document, found by max(dok_id),
        // and takes back 1 of a.
        Sql($"insert into dokument_pozycja (dok_id, art_id, ilosc, cena) values ({d}, {a}, 3, 9.5), ({d}, {b}, 1, 2); insert into dokument (typ, dok_id_korygowany) values ('FK', {d}); " +
            $"insert into dokument_pozycja (dok_id, art_id, ilosc) select max(dok_id), {a}, -1 from dokument");
        var rows = Soap.Rows(Soap.Call("WSEZwroty", "http://selrotro.pl/", "WyszukajArtykul", $"<prefix>{pref}</prefix><index>x</index><nazwa></nazwa>"));
        // Index x matches both X and X2. a is returnable as 3 - 1 = 2 and b as 1, compared in
        // descending order.
        Assert.Equal(new[] { "2", "1" }, rows.Select(r => r["Ilosc"]).OrderDescending());
        Assert.Empty(Soap.Rows(Soap.Call("WSEZwroty", "http://selrotro.pl/", "WyszukajArtykul", "<prefix></prefix>")));
    }

    [Fact]
    public void EnovaPullsContractorsAndDocumentsAsJson()
    {
        string f = Soap.Unique("F"), k = Kontr(f), d = Ins("dokument_magazynowy", "rodzaj, kontr_id, numer", $"'-R', {k}, '{Soap.Unique("-R/")}'");
        Sql($"insert into dokmag_pozycja (dokmag_id, art_id, ilosc, cena) values ({d}, {Art()}, 2, 4), ({d}, {Art()}, 1, 3)");
        using var http = new HttpClient();
        // Returns the response body on success and otherwise the numeric status code as text, so a
        // 404 can be asserted directly.
        string Get(string m, string q) => http.GetAsync($"{Soap.Url}/WSEnova.asmx/{m}?{q}").Result is var r && r.IsSuccessStatusCode ? r.Content.ReadAsStringAsync().Result : ((int)r.StatusCode).ToString();
        Assert.Contains($"\"Id\" : {k}", Get("ReturnContractor", "fiks=" + f));
        Assert.Equal("404", Get("ReturnContractor", "fiks=brak" + f));
        // The number is escaped because it contains a slash.
        string n = Sql($"select numer from dokument_magazynowy where dokmag_id = {d}"), j = Get("ReturnMinR", "docNumber=" + System.Uri.EscapeDataString(n));
        Assert.Contains($"\"Contractor\" : \"{f}\"", j);
        // Counting the splits gives the occurrences of a negative Quantity, one per position.
        Assert.Equal(2, j.Split("\"Quantity\" : -").Length - 1);
    }
}

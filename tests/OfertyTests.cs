/*
 * Runs the offer web services end to end. Each test seeds rows with SQL strings, sometimes writes
 * files into the service's working folder, sends one SOAP method with a hand-built XML body, and
 * compares the pipe-separated rows or single values in the reply. Oferta and Klient create a fresh
 * prefix, branch, warehouse, articles and customer under a unique name, so tests can share one
 * database and pick out only their own rows. Log reads back the ws_log rows written for one
 * customer, so a test can check which calls were recorded and in what order.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class OfertyTests
{
    const string Ns = "http://selrotro.pl/";
    /// <summary>
    /// G and M differ only in the service name. Both pass the method name and the raw body XML to
    /// Soap.Respond with the same namespace.
    /// </summary>
    static XElement G(string m, string b = "") => Soap.Respond("WSGenerowanieOferty", Ns, m, b);
    static XElement M(string m, string b = "") => Soap.Respond("WSMotoOferta", Ns, m, b);
    /// <summary>
    /// S reads the i-th child of a reply as a string array. With i = 1 it picks a second result
    /// list, such as the substitutes returned next to the catalogue.
    /// </summary>
    static string[] S(XElement r, int i = 0) => Soap.Strings(r.Elements().ElementAt(i));
    /// <summary>
    /// V returns null when the reply has fewer than i + 1 children. ChunkedOfferDownload relies on
    /// this to detect a chunk past the end of the file.
    /// </summary>
    static string V(XElement r, int i = 0) => r.Elements().ElementAtOrDefault(i)?.Value;
    /// <summary>
    /// The name is N followed by the index, so expected rows can be written in advance: index 1
    /// with price 10 appears as N1 and 10.00.
    /// </summary>
    static int Art(string p, int i, int c, string o) => Id($"insert into artykul (prefiks, indeks, nazwa, cena_zbytu, oferowany) values ('{p}', '{i}', 'N{i}', {c}, '{o}') returning art_id");
    /// <summary>
    /// The folder is keyed by the port of Soap.Url, so each service instance has its own working
    /// folder under /tmp.
    /// </summary>
    static readonly string Dir = $"/tmp/pbws-{new Uri(Soap.Url).Port}/praca/c:/MotoBiznesWS/";

    /// <summary>
    /// Seeds article a1 (price 10, offered, stock 5 in the main warehouse, 3 in stan_mp) and
    /// article a2 (price 20, not offered, no stock), and records a2 as a substitute of a1 with
    /// factor 1. The argument sets the prefix's oferowany flag.
    /// </summary>
    static (string p, int f, int mag, int a1, int a2) Oferta(string oferowany = "T")
    {
        string p = Soap.Unique("P");
        int f = Id($"insert into prefiks (prefiks, oferowany) values ('{p}', '{oferowany}'); insert into filia (skrot) values ('{p}') returning filia_id");
        int mag = Id($"insert into magazyn (filia_id, glowny) values ({f}, 'T') returning nr_mag"), a1 = Art(p, 1, 10, "T"), a2 = Art(p, 2, 20, "N");
        Soap.Sql($"insert into stan_magazynowy values ({a1}, {mag}, 5); insert into stan_mp values ({a1}, 3); insert into zamiennik values ({a1}, {a2}, 1)");
        return (p, f, mag, a1, a2);
    }

    [Fact]
    public void PriceAndStockOffer()
    {
        var (p, f, _, a1, a2) = Oferta();
        // b stops right after the opening oferowaneArtykul tag, so each call closes it with its
        // own true or false.
        string b = Soap.Array("prefiks", p) + $"<filia_id>{f}</filia_id><tylkoOferowane>true</tylkoOferowane><oferowaneArtykul>";
        // With oferowaneArtykul false both articles come back. a2 shows stock 0 and an empty
        // stan_mp field because it has no stock rows.
        Assert.Equal(new[] { $"{a1}|{p}|1|N1||23|10.00|5.000|3|T", $"{a2}|{p}|2|N2||23|20.00|0||T" },
            S(G("DajOfertaCenyStanyPH", "<waluta>1</waluta>" + b + "false</oferowaneArtykul>")));
        // With oferowaneArtykul true only a1, the offered article, is listed. The currency is sent
        // as a code here rather than a number.
        Assert.Equal(new[] { $"{a1}|{p}|1|N1||23|10.00|5.000|3|T" }, S(G("DajOfertaCenyStanyStr", "<waluta>PLN</waluta>" + b + "true</oferowaneArtykul>")));
        // Only a1 has a stock row, so only a1 appears, reported for branch f with 5.000.
        Assert.Equal(new[] { $"{a1}|{p}|1|{f}|5.000" }, S(G("ZwrocStanyNaFiliach", Soap.Array("prefiksy", p) + "<tylkoOferowane>true</tylkoOferowane><oferowanyArtykul>false</oferowanyArtykul>")));
    }

    [Fact]
    public void CustomerExportOffer()
    {
        var (p, _, mag, _, a2) = Oferta();
        int k = Id($"insert into kontrahent (skrot) values ('{p}') returning kontr_id");
        // The special price is valid from yesterday to tomorrow, so it applies today whatever day
        // the test runs.
        Soap.Sql($"insert into cena_specjalna values ({a2}, {k}, 7.5, current_date - 1, current_date + 1)");
        string b = $"<idKontrahenta>{k}</idKontrahenta><waluta>PLN</waluta>" + Soap.Array("prefiksy", p) + "<tylkoOferowane>false</tylkoOferowane>";
        // The row for a1 carries warehouse stock 5.000 and stan_mp 3 because czyStanMp is true.
        // a2, which has no stock, is not listed.
        Assert.Equal(new[] { $"{p}|1|10.00|5.000|3" }, S(G("DajOferteCenyExportSkr", b + $"<nr_magazynu>{mag}</nr_magazynu><czyStanMp>true</czyStanMp><niezerowe>true</niezerowe>")));
        // Only a2, the article with a cena_specjalna row, is listed, at 7.50. Its last field is
        // empty because czyStanMp is false.
        Assert.Equal(new[] { $"{p}|2|7.50|0|" }, S(G("DajOferteCenySpecjalneExportSkr", b + "<czyStanMp>false</czyStanMp><niezerowe>false</niezerowe>")));
    }

    [Fact]
    public void CatalogueAndSubstitutes()
    {
        var (p, _, _, a1, a2) = Oferta("N");
        // The {0} placeholder is filled by string.Format with the tylkoOferowane value.
        string b = Soap.Array("prefiks", p) + "<tylkoOferowane>{0}</tylkoOferowane><oferowaneArtykul>false</oferowaneArtykul>";
        var r = G("DajOferteArtykuly", string.Format(b, "false"));
        // Catalogue rows leave both price fields empty. Stock is 5.000 for a1 and 0 for a2.
        Assert.Equal(new[] { $"{a1}|{p}|1|N1||23||5.000||T", $"{a2}|{p}|2|N2||23||0||T" }, S(r));
        // The second list holds the substitute link as prefix.index pairs followed by factor 1.
        Assert.Equal(new[] { $"{p}.1|{p}.2|1" }, S(r, 1));
        // Nothing comes back with tylkoOferowane true, because this prefix was created with
        // oferowany N.
        Assert.Empty(S(G("DajOferteArtykuly", string.Format(b, "true"))));
        Assert.Equal(S(r, 1), S(G("DajOfertaZamienniki", Soap.Array("prefiksy", p))));
    }

    [Fact]
    public void OfferReferenceData()
    {
        string n = Soap.Unique("G");
        // The insert supplies its own key: one more than the current maximum, or 1 when the table
        // is empty.
        int g = Id($"insert into baza_rabatowa (baza, nazwa) select coalesce(max(baza), 0) + 1, '{n}' from baza_rabatowa returning baza");
        Assert.Contains($"{g}|{n}", S(G("DajOferteGrupyRabatowe")));
        // Currency number 2 has to exist as EUR in the database; this test does not seed it.
        Assert.StartsWith("2|EUR|", V(G("DajDaneKursoweCenyDetalicznej", "<numerWaluty>2</numerWaluty>")));
    }

    static (string f, string m, int k) Klient()
    {
        string f = Soap.Unique("F");
        // fiks equals the unique short name and nr_motonet is always 123456. Tests authenticate
        // with this pair.
        return (f, "123456", Id($"insert into kontrahent (skrot, fiks, nr_motonet) values ('{f}', '{f}', '123456') returning kontr_id"));
    }

    /// <summary>
    /// Joins method, request and response of each ws_log row for the customer in log_id order,
    /// separated by ';'. The result is null when there are no rows.
    /// </summary>
    static string Log(int k) => Soap.Sql($"select string_agg(metoda || ':' || pytanie || odpowiedz, ';' order by log_id) from ws_log where kontr_id = {k}");

    [Fact]
    public void ChunkedOfferDownload()
    {
        var (f, m, k) = Klient();
        string w = Soap.Unique("W");
        // The file name is bazah002 plus the unique tag. The request number 7|w points at this
        // 4-byte file.
        File.WriteAllBytes(Dir + $"OfertaPH/bazah002{w}.exe", new byte[] { 1, 2, 3, 4 });
        var r = M("ZwrocRozmiarOferty", $"<numer>7|{w}</numer>");
        // Size 4 and a single chunk.
        Assert.Equal(("4", "1"), (V(r), V(r, 1)));
        string b = $"<fiks>{f}</fiks><motonet>{m}</motonet><numer>7|{w}</numer><numer_paczki>";
        Assert.Equal("AQIDBA==", V(M("ZwrocPaczkeOferty", b + "0</numer_paczki>")));
        // Chunk index 1 lies past the end of a one-chunk file, so the reply has no value.
        Assert.Null(V(M("ZwrocPaczkeOferty", b + "1</numer_paczki>")));
        Assert.Equal($"ZalogujPobranieOferty:WS 7 {w} cache", Log(k));
    }

    [Fact]
    public void PriceListDownloads()
    {
        var (f, m, k) = Klient();
        string w = Soap.Unique("W"), b = $"<fiks>{f}</fiks><motonet>{m}</motonet><wersja>";
        // The OfertaPH and OfertaMP files share a name but differ in content. The expected reply
        // below matches the 2-byte PH file.
        File.WriteAllBytes(Dir + $"OfertaPH/bazah004{w}.exe", new byte[] { 5, 6 });
        File.WriteAllBytes(Dir + $"OfertaMP/bazah004{w}.exe", new byte[] { 7, 8, 9 });
        File.WriteAllText(Dir + "OfertaGP/cennikGP.zip", "GP");
        Assert.Equal("BQY=", V(M("ZwrocCennik", b + $"3|{w}</wersja>")));
        // The version tag aaa does not appear in the GP file name; the contents of cennikGP.zip
        // come back regardless.
        Assert.Equal("R1A=", V(M("zwrocCennikGP", b + "3|aaa</wersja>")));
        var r = M("ZwrocRozmiarCennikaGP", "<numer>3|aaa</numer>");
        Assert.Equal(("2", "1"), (V(r), V(r, 1)));
        // StartsWith is used because the GP log entry goes on with text the test does not fix.
        Assert.StartsWith($"ZalogujPobranieCennika:WS 3 {w} dysk;ZwrocCennikGP:WS 3 PLN ", Log(k));
    }

    [Fact]
    public void VersionCheckAndTest()
    {
        // fiks 1 and motonet 2 belong to no seeded customer.
        string b = "<fiks>1</fiks><motonet>2</motonet><plik>x</plik><wersja>";
        // Only the middle version number changes between these two calls: 7294 gives an empty
        // reply and 7295 gives aaa.
        Assert.Equal("", V(M("ZalogujPobranieOferty", b + "5|7294|1</wersja>")));
        Assert.Equal("aaa", V(M("ZalogujPobranieOferty", b + "5|7295|1</wersja>")));
        Assert.Equal("abc", V(M("Test", "<numer>abc</numer>")));
    }

    [Fact]
    public void DiscountGrids()
    {
        var (f1, m, k1) = Klient();
        var (f2, _, k2) = Klient();
        // Key 9901 is fixed and reused on every run, hence on conflict do nothing. Both customers
        // get a 5.5 discount.
        Soap.Sql($"insert into baza_rabatowa values (9901, 'Oferty') on conflict do nothing; insert into kontrahent_rabat (kontr_id, baza, rabat) values ({k1}, 9901, 5.5), ({k2}, 9901, 5.5)");
        // f2 is listed in KlientCenyDetal.txt with its motonet number, and its grid below shows 0
        // instead of 5,50.
        File.WriteAllText(Dir + "KlientCenyDetal.txt", $"x|1\n{f2}|{m}\n");
        string Siatka(string f) => S(M("PobierzSiatkeRabatow", $"<fiks>{f}</fiks><nr_kontrahenta_motonet>{m}</nr_kontrahenta_motonet>"))[0];
        // The discount is formatted with a comma as the decimal separator.
        Assert.StartsWith("9901|5,50|Oferty|", Siatka(f1));
        Assert.StartsWith("9901|0|Oferty|", Siatka(f2));
        Assert.StartsWith("Błąd autoryzacji", Siatka("nieznany"));
        Assert.Contains("9901|Oferty", S(M("ZwrocGrupyRabatowe", $"<fiks>{f1}</fiks><nr_kontrahenta_motonet>{m}</nr_kontrahenta_motonet>")));
        // Only the two grid calls for k1 are logged, with empty request and response columns.
        Assert.Equal("PobierzSiatkeRabatow:;ZwrocGrupyRabatowe:", Log(k1));
    }
}

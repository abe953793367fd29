/*
 * Drives the terminal service's warehouse calls. Dane builds a warehouse in branch 1 with location
 * L, two articles, a document of the chosen kind whose positions hold 2 and 3 of them, and one
 * stock row per article. The tests then put stock away, move it or pick it, and check both the
 * replies and artykul_lokalizacja.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class TerminalMagazynTests
{
    const string Ns = "http://terminal-service.example/";

    static XElement C(string m, params object[] p) => Soap.Call("WSTerminal", Ns, m, X(p));
    /// <summary>
    /// Collects the values of every descendant with local name p in the service namespace, in
    /// document order. No match gives an empty array.
    /// </summary>
    static string[] P(XElement x, string p) => x.Descendants(XName.Get(p, Ns)).Select(e => e.Value).ToArray();

    static (string mag, string lok, string dok, string[] art, string[] magId) Dane(string rodzaj)
    {
        string mag = Sql("insert into magazyn (filia_id) values (1) returning nr_mag"), lok = Sql($"insert into lokalizacja (nr_mag, nazwa) values ({mag}, 'L') returning lok_id");
        var art = new[] { 1, 2 }.Select(_ => Sql($"insert into artykul (prefiks, indeks) values ('{Soap.Unique("T")}', 'X') returning art_id")).ToArray();
        // The two unnest calls pair element by element, so art[0] gets quantity 2 and art[1]
        // quantity 3 on the document.
        return (mag, lok, Sql($"with d as (insert into dokument_magazynowy (rodzaj, numer, filia_id, nr_mag) values ('{rodzaj}', '{Soap.Unique("N")}', 1, {mag}) returning dokmag_id), " +
            $"p as (insert into dokmag_pozycja (dokmag_id, art_id, ilosc) select dokmag_id, unnest(array[{art[0]}, {art[1]}]), unnest(array[2, 3]) from d) select dokmag_id from d"),
            art, art.Select(a => Sql($"insert into stan_magazynowy (art_id, nr_mag) values ({a}, {mag}) returning mag_id")).ToArray());
    }

    [Fact]
    public void DeliveryIsPutAwayOntoALocation()
    {
        var (mag, lok, d, art, _) = Dane("PZD");
        foreach (var a in art)
            Assert.Equal("true", C("ZapiszSkanPozycjiDostawy", "dokspId", d, "artId", a, "ilosc", 2, "uzytId", 7, "lokalizacjaId", lok, "magId", 0, "nrMagazynu", mag).Value);
        // SelectMany calls the listing once per field name, so both scanned quantities come first
        // and then both location names.
        Assert.Equal(new[] { "2.000", "2.000", "L", "L" }, new[] { "IloscZeskanowana", "Lokalizacja" }.SelectMany(p => P(C("ZwrocPozycjePzDdoRozlozenia", "dokspId", d, "nrMagazynu", mag), p)));
        // Two scans of 2 leave 4.000 on the location.
        Assert.Equal("4.000", Sql($"select sum(stan) from artykul_lokalizacja where lok_id = {lok}"));
        // User 7, who made the scans, gets an empty reply and so true. User 8 gets a non-empty
        // reply.
        Assert.Equal(new[] { true, false }, new[] { 7, 8 }.Select(u => C("ZablokujDokumentPzdDoEdycji", "dokmagId", d, "uzytId", u).Value == ""));
    }

    [Fact]
    public void StockIsAssignedAndMovedBetweenLocations()
    {
        var (mag, lok, _, art, m) = Dane("WZ");
        string b = Sql($"insert into lokalizacja (nr_mag, nazwa) values ({mag}, 'B') returning lok_id");
        Assert.Equal("5", P(C("AssignArticleLocation", "locationId", lok, "articleDepotId", m[0], "quantityToAssign", 5, "userId", 7), "Data")[0]);
        C("TransferStockBetweenLocations", "articleDepotId", m[0], "sourceLocationId", lok, "destinationLocationId", b, "quantity", 2, "userId", 7);
        // After 5 are assigned to L and 2 are moved to B, the article's locations hold 2.000 and
        // 3.000.
        Assert.Equal(new[] { "2.000", "3.000" }, P(C("ZwrocLokalizacjeArtykuluTerminal", "magId", m[0]), "Stan"));
        // The history must hold rows whose operacja codes, sorted and joined, read DDS.
        Assert.Equal("DDS", Sql($"select string_agg(operacja, '' order by operacja) from lokalizacja_hist where art_id = {art[0]}"));
    }

    [Fact]
    public void WzIsPickedFromALocationAndFinished()
    {
        var (mag, lok, d, art, _) = Dane("WZ");
        Sql($"insert into artykul_lokalizacja (art_id, lok_id, stan) select unnest(array[{art[0]}, {art[1]}]), {lok}, 5; insert into wydanie (dokmag_id) values ({d})");
        var poz = C("ZwrocPozycjeWzDoZebrania", "dokmagId", d, "lokalizacjaId", lok);
        // Zip pairs each position id with its quantity. Picking the full quantity must leave 0.000
        // in Data for both positions.
        Assert.Equal(new[] { "0.000", "0.000" }, P(poz, "PozId").Zip(P(poz, "Ilosc"), (p, q) => P(C("AktualizujWydanieTowaruWzTerminal", "pozId", p, "magId", 0, "ilosc", q, "uzytId", 7, "lokalizacjaId", lok), "Data")[0]));
        Assert.Equal("Zakonczono", C("ZakonczSkanowanieWz", "dokmagId", d, "uzytId", 7).Value);
        // Expects status 2 and 5.000 left on the location: the 10 placed there minus the 2 and 3
        // picked.
        Assert.Equal("2|5.000", Sql($"select status || '|' || (select sum(stan) from artykul_lokalizacja where lok_id = {lok}) from wydanie where dokmag_id = {d}"));
    }
}

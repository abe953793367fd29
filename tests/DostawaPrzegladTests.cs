/*
 * Tests the lookup and history calls of WSDostawa. These cover mapping supplier symbols to
 * articles, listing online suppliers per branch, received quantities on PZD lines, and saving,
 * confirming and reloading inbound history. Rows are seeded through Sql with unique names and
 * numbers, and responses are read either directly or through Pole.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class DostawaPrzegladTests
{
    const string Service = "WSDostawa", Ns = "http://service.example/";

    static XElement Call(string method, string body) => Soap.Call(Service, Ns, method, body);
    /// <summary>
    /// Collects every descendant with the given local name at any depth, ignoring the namespace.
    /// </summary>
    static string[] Pole(XElement wynik, string pole) => wynik.Descendants().Where(e => e.Name.LocalName == pole).Select(e => e.Value).ToArray();
    static string Art() => Sql($"insert into artykul (prefiks, indeks) values ('{Soap.Unique("DP")}', 'X') returning art_id");
    static string Kontr() => Sql($"insert into kontrahent (skrot) values ('{Soap.Unique("DP")}') returning kontr_id");
    /// <summary>
    /// Every document gets a unique numer and sits in branch 1 and warehouse 1.
    /// </summary>
    static string Dok(string rodzaj, object k) => Sql($"insert into dokument_magazynowy (rodzaj, kontr_id, filia_id, nr_mag, numer) values ('{rodzaj}', {k}, 1, 1, '{Soap.Unique(rodzaj)}') returning dokmag_id");
    static string Poz(object dok, object art, object ilosc, object zrodlo = null) => Sql("insert into dokmag_pozycja (dokmag_id, art_id, ilosc, " +
        $"cena, pozmag_id_zrodlo) values ({dok}, {art}, {ilosc}, 10, {zrodlo ?? "null"}) returning pozmag_id");

    [Fact]
    public void SupplierSymbolsMapToArticles()
    {
        string k = Kontr(), a = Art(), b = Art(), s = Soap.Unique("S");
        // Builds one DostawcaArtMapDto element pairing an article with a supplier symbol.
        string Map(object art, string sym) => $"<DostawcaArtMapDto><ArtId>{art}</ArtId><Symbol>{sym}</Symbol></DostawcaArtMapDto>";
        Call("ZapiszMapowania", X("kontrId", k, "mapowanie", Map(a, s + "A") + Map(b, s + "B")));
        // The ?. yields null when the response has no element.
        string Szukaj(string sym) => Call("ZwrocArtykulNaPodstawieSymbolu", X("kontrId", k, "symbol", sym))?.Value;
        // The lower-cased symbol still finds a, so matching ignores case, and an unmapped symbol
        // gives null.
        Assert.Equal((a, b, null), (Szukaj(s.ToLower() + "a"), Szukaj(s + "B"), Szukaj(s + "X")));
    }

    [Fact]
    public void OnlineSuppliersAreListedPerBranch()
    {
        string f = Sql($"insert into filia (skrot) values ('{Soap.Unique("F")}') returning filia_id"), k = Kontr();
        Soap.Sql($"insert into dostawca_online (kontr_id, filia_id, rodzaj, adres_ws1, fiks) values ({k}, {f}, 'I', 'http://127.0.0.1/a', 'F1'), ({Kontr()}, {f}, 'I', 'http://127.0.0.1/b', 'F2'), ({k}, {f}, 'S', null, 'F3')");
        string[] Lista(object filia) => Soap.Rows(Call("PobierzDostawcowInternetowych", X("filia_id", filia))).Select(r => r["fiks"]).ToArray();
        Assert.Equal(new[] { "F1", "F2" }, Lista(f).Order());
    }

    [Fact]
    public void DeliveryPositionsShowWhatWasReceived()
    {
        string k = Kontr(), a = Art(), pzd = Dok("PZD", k);
        // The inner Poz runs first and creates the PZD line of 8, then a PZ line of 3 cites it as
        // its source, while the second PZD line has no receipt.
        Poz(Dok("PZ", k), a, 3, Poz(pzd, a, 8)); Poz(pzd, Art(), 2);
        string[] Przyjete(object mag) => Pole(Call("GetAllPositionsOfPzDDocuments", X("documentId", pzd, "nrMagazynu", mag)), "IloscPrzyjeta");
        // In warehouse 1 the lines show 3.000 received and 0, and warehouse 0 returns no
        // positions.
        Assert.Equal(new[] { "3.000", "0" }, Przyjete(1));
        Assert.Empty(Przyjete(0));
    }

    [Fact]
    public void InboundHistoryIsSavedConfirmedAndRead()
    {
        string k = Kontr(), a = Art(), b = Art(), pzd = Dok("PZD", k), d1 = Poz(pzd, a, 8), d2 = Poz(pzd, b, 2), nr = Soap.Unique("IN");
        // An Id of 0 saves a new entry, and every entry carries the shared document number nr.
        string Wpis(object id, object poz, object art, bool potw) => X("Id", id, "DocumentNumber", nr, "PositionId", poz, "ArticleId", art, "Quantity", 2, "Confirmed", potw.ToString().ToLower(), "UserId", 5);
        // Each save returns the id of the new history entry.
        string i1 = Call("SaveInboundHistory", X("positions", Wpis(0, d1, a, true))).Value, i2 = Call("SaveInboundHistory", X("positions", Wpis(0, d2, b, false))).Value;
        bool Potwierdzony() => Call("IsDocumentConfirmed", X("documentNumber", nr)).Value == "true";
        // One unconfirmed entry keeps the whole document unconfirmed.
        Assert.False(Potwierdzony());
        Call("UpdateInboundHistory", X("document", Wpis(i2, d2, b, true)));
        Assert.True(Potwierdzony());
        // Loading by position ids returns both entries in position order.
        Assert.Equal(new[] { i1, i2 }, Pole(Call("LoadInboundSupplies", X("positions", $"<InboundSupply>{X("PositionId", d1)}</InboundSupply><InboundSupply>{X("PositionId", d2)}</InboundSupply>")), "Id"));
    }
}

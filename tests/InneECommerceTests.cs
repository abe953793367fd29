using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class InneECommerceTests
{
    const string Ns = "http://erp-vendor.example/";
    static XElement C(string m, string b = "") => Soap.Call("WSInne", Ns, m, b);
    static string V(XElement e, string n) => e.Element(XName.Get(n, Ns))?.Value;
    static string[] L(XElement e, string n) => e.Elements().Select(x => V(x, n) ?? x.Value).ToArray();
    static string S(string q) => Soap.Sql(q);
    static string Art(string p, string i) => S($"insert into prefiks values ('{p}', 2) on conflict do nothing; insert into artykul (prefiks, indeks, cena_zbytu) values ('{p}', '{i}', 6.5) returning art_id");

    [Fact]
    public void Catalogue()
    {
        var p = Soap.Unique("B"); int r = new System.Random().Next(9, 2000000000); string a = Art(p, "1"), b = Art(p, "2");
        string Link(string id, int pid, int par, string up = "true") => C("InsertOrUpdateArticle_BaseLinkerCommand", $"<param><ArticleId>{id}</ArticleId><ProductId>{pid}</ProductId><ParentId>{par}</ParentId><Sku>{p}{pid}</Sku></param><update>{up}</update>").Value;
        Assert.Equal("110", Link(a, r, 0) + Link(b, 1, r) + Link(a, 5, 0, "false"));
        Assert.Equal(new[] { a, b }, L(C("GetBaseLinkerArticlesForGivenProducts", $"<productsIds><int>{r}</int></productsIds>"), "ArticleId").OrderBy(x => x));
        Assert.Equal(new[] { a, b }, L(C("GetProductsFromDBWithSKU", Soap.Array("skus", $"{p}{r}", $"{p}1")), "Id"));
        C("ClearArticle_BaseLinkerCommand", $"<param><ArticleId>{a}</ArticleId></param>");
        Assert.Equal("0", V(C("GetSingleArticleBySKU_BaseLinkerCommand", $"<sku>{p}{r}</sku>"), "ProductId"));
    }

    [Fact]
    public void PricesAndStock()
    {
        var p = Soap.Unique("C"); string a = Art(p, "1"), m = S($"insert into magazyn (filia_id) values (1) returning nr_mag");
        Assert.Equal("13.00", V(C("GetPriceDetails", $"<prefiksIndeks>{p}.1</prefiksIndeks>"), "Price"));
        Assert.Null(C("GetPriceDetails", $"<prefiksIndeks>{p}.2</prefiksIndeks>"));
        S($"insert into stan_magazynowy (art_id, nr_mag, stan, stan_rezerwacji) values ({a}, {m}, 5, 2)");
        Assert.Equal($"{{ \"{m}\" : 3.000 }}", C("GetStocks", $"<warehouses><Warehouse><Id>{m}</Id></Warehouse></warehouses><article_id>{a}</article_id><storeType>Local</storeType>").Value);
    }

    [Fact]
    public void Contractors()
    {
        var k = Soap.Unique("K"); string ad = "<Street>Polna</Street><CountryCode>POL</CountryCode>";
        Assert.StartsWith("Brak", C("ValidateForCreate", "<contractor/>").Value);
        C("CreateNewContractorExtended", $"<contractor><ShortName>{k}</ShortName><CommonAddress>{ad}</CommonAddress></contractor>");
        var id = L(C("GetContractorIdsByShortName", $"<shortName>{k.ToUpper()}</shortName>"), "x")[0];
        string Adr(string m, string t) => C(m, $"<address>{ad}</address><kontr_id>{id}</kontr_id><addressType>{t}</addressType>").Value;
        Assert.NotEqual("-1", Adr("UpdateContractorAddress", "Invoice") + Adr("CreateNewAddress", "Common"));
        Assert.Equal("Polna", S($"select fakt_ulica from kontrahent where kontr_id = {id}"));
        S($"update kontrahent set blokada = 'T' where kontr_id = {id}");
        Assert.Equal("true", V(C("GetContractorLockInfo", $"<kontr_id>{id}</kontr_id>"), "Locked"));
    }

    [Fact]
    public void Reservations()
    {
        var p = Soap.Unique("R"); string a = Art(p, "1"), b = Art(p, "2"), f = S($"insert into filia (skrot) values ('{p}') returning filia_id");
        string m = S($"insert into magazyn (filia_id, glowny) values ({f}, 'T') returning nr_mag"), k = S($"insert into kontrahent (skrot, filia_id) values ('{p}', {f}) returning kontr_id");
        S($"insert into stan_magazynowy values ({a}, {m}, 5)");
        string Pos(int i) => $"<OrderProduct><Sku>{p}.{i}</Sku><Quantity>{3 - i}</Quantity><Price>9.5</Price></OrderProduct>";
        XElement Order(string lk) => C("CreateNewReservationFromBaselinkerOrder", $"<contractorInfo><Contractor><Id>{k}</Id></Contractor><BranchId>{f}</BranchId><CurrencyId>1</CurrencyId></contractorInfo>" +
            $"<orderBaseLinker><OrderId>{p}</OrderId><Products>{Pos(1)}{Pos(2)}</Products></orderBaseLinker><contractorLockInfo><Locked>{lk}</Locked><Message>L</Message></contractorLockInfo>");
        Assert.Equal("L", V(Order("true"), "Error"));
        var rz = V(Order("false"), "DocumentNumber");
        Assert.Equal("2.000|9.50|2.000", S($"select ilosc || '|' || cena || '|' || stan_rezerwacji from dokmag_pozycja join stan_magazynowy using (art_id) where nr_mag = {m}"));
        C("UpdateDocumentXExternalReservation", $"<processingNumbers><ExternalId>{p}x</ExternalId><ReservationNumber>{rz}</ReservationNumber></processingNumbers>");
        Assert.Equal(new[] { rz }, L(C("GetDocumentNumbersWithExternalId", Soap.Array("externalIds", p + "x")), "ReservationNumber"));
    }
}

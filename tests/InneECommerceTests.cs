/*
 * Tests the WSInne e-commerce methods for catalogue links, prices and stock, contractors and
 * reservations created from an external order. C returns the raw response element. V and L read
 * named child values in the service namespace from the response or from each of its items. Art
 * seeds articles priced 6.5.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class InneECommerceTests
{
    const string Ns = "http://erp-vendor.example/";
    static XElement C(string m, string b = "") => Soap.Call("WSInne", Ns, m, b);
    static string V(XElement e, string n) => e.Element(XName.Get(n, Ns))?.Value;
    static string[] L(XElement e, string n) => e.Elements().Select(x => V(x, n)).ToArray();
    static string Art(string p, string i) => Sql($"insert into artykul (prefiks, indeks, cena_zbytu) values ('{p}', '{i}', 6.5) returning art_id");

    [Fact]
    public void Catalogue()
    {
        // r is a product id derived from the unique prefix. Shifting it right by 4 keeps it
        // non-negative.
        var p = Soap.Unique("B"); int r = p.GetHashCode() >>> 4; string a = Art(p, "1"), b = Art(p, "2");
        string Link(string id, int pid, int par, int up = 1) => C("InsertOrUpdateArticle_BaseLinkerCommand", $"<param><ArticleId>{id}</ArticleId><ProductId>{pid}</ProductId><ParentId>{par}</ParentId><Sku>{p}{pid}</Sku></param><update>{up}</update>").Value;
        // Linking a to product r and linking b as a child of r each return 1. Relinking a with
        // update 0 returns 0, and the next assertion still finds a under r.
        Assert.Equal("110", Link(a, r, 0) + Link(b, 1, r) + Link(a, 5, 0, 0));
        Assert.Equal(new[] { a, b }, L(C("GetBaseLinkerArticlesForGivenProducts", $"<productsIds><int>{r}</int></productsIds>"), "ArticleId").OrderBy(x => x));
        // The SKUs are the prefix plus the product id, as set in Link.
        Assert.Equal(new[] { a, b }, L(C("GetProductsFromDBWithSKU", Soap.Array("skus", $"{p}{r}", $"{p}1")), "Id"));
    }

    [Fact]
    public void PricesAndStock()
    {
        var p = Soap.Unique("C"); string a = Art(p, "1"), m = Sql("insert into magazyn (filia_id) values (1) returning nr_mag");
        Assert.Equal("6.50", V(C("GetPriceDetails", $"<prefiksIndeks>{p}.1</prefiksIndeks>"), "Price"));
        Sql($"insert into stan_magazynowy values ({a}, {m}, 3)");
        // The empty Warehouse element shows up as depot "0" with stock 0, next to the real depot's
        // 3.000.
        Assert.Equal($"{{ \"{m}\" : 3.000, \"0\" : 0 }}", C("GetStocks", $"<warehouses><Warehouse><Id>{m}</Id></Warehouse><Warehouse/></warehouses><article_id>{a}</article_id><storeType>Local</storeType>").Value);
    }

    [Fact]
    public void Contractors()
    {
        var k = Soap.Unique("K"); var ad = "<Street>Polna</Street><CountryCode>POL</CountryCode>";
        // A contractor with no data fails validation with a message starting "Brak".
        Assert.StartsWith("Brak", C("ValidateForCreate", "<contractor/>").Value);
        C("CreateNewContractorExtended", $"<contractor><ShortName>{k}</ShortName><CommonAddress>{ad}</CommonAddress></contractor>");
        // The lookup uses the upper-cased short name and still finds the contractor.
        var id = C("GetContractorIdsByShortName", $"<shortName>{k.ToUpper()}</shortName>").Value;
        // Address type Invoice writes the street into fakt_ulica.
        Assert.Equal("1", C("UpdateContractorAddress", $"<address>{ad}</address><kontr_id>{id}</kontr_id><addressType>Invoice</addressType>").Value);
        Assert.Equal("Polna", Sql($"select fakt_ulica from kontrahent where kontr_id = {id}"));
    }

    [Fact]
    public void Reservations()
    {
        var p = Soap.Unique("R"); string a = Art(p, "1"), f = Sql($"insert into filia (skrot) values ('{p}') returning filia_id");
        // The branch has one main depot, which is where the seeded stock of 5 is kept.
        string m = Sql($"insert into magazyn (filia_id, glowny) values ({f}, 'T') returning nr_mag"), k = Sql($"insert into kontrahent (skrot, filia_id) values ('{p}', {f}) returning kontr_id");
        Sql($"insert into stan_magazynowy values ({a}, {m}, 5)");
        // Line i orders SKU p.i with quantity 3 − i. So p.1 (quantity 2) exists, while p.2
        // (quantity 1) matches no article.
        string Pos(int i) => $"<OrderProduct><Sku>{p}.{i}</Sku><Quantity>{3 - i}</Quantity><Price>9.5</Price></OrderProduct>";
        XElement Order(string lk) => C("CreateNewReservationFromBaselinkerOrder", $"<contractorInfo><Contractor><Id>{k}</Id></Contractor><BranchId>{f}</BranchId><CurrencyId>1</CurrencyId></contractorInfo>" +
            $"<orderBaseLinker><OrderId>{p}</OrderId><Products>{Pos(1)}{Pos(2)}</Products></orderBaseLinker><contractorLockInfo><Locked>{lk}</Locked><Message>L</Message></contractorLockInfo>");
        // A locked contractor gets the lock message back as Error and no reservation.
        Assert.Equal("L", V(Order("true"), "Error"));
        var rz = V(Order("false"), "DocumentNumber");
        // Only the existing article is reserved: quantity 2 at 9.50, with the depot's reserved
        // stock raised to 2.
        Assert.Equal("2.000|9.50|2.000", Sql($"select concat_ws('|', ilosc, cena, stan_rezerwacji) from dokmag_pozycja join stan_magazynowy using (art_id) where nr_mag = {m}"));
        // The order id p, sent as the external id, leads back to the reservation number.
        Assert.Equal(new[] { rz }, L(C("GetDocumentNumbersWithExternalId", Soap.Array("externalIds", p)), "ReservationNumber"));
    }
}

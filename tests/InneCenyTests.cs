/*
 * Exercises the WSInne pricing tree, discount ranges, quotation groups and price-history methods.
 * It uses small helpers that build XML parameters and pick values out of the response. Several
 * methods are named with spaces and typos, and they are called exactly as the service exposes
 * them. Tests chain ids: each create is followed by a lookup that yields the id used in the next
 * call.
 */
using System.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class InneCenyTests
{
    const string Ns = "http://erp-vendor.example/";
    /// <summary>
    /// Collects the text of every element with the given local name in the service namespace. A
    /// null response gives an empty array, so the Assert.Empty checks work.
    /// </summary>
    static string[] V(string m, string b, string n = "ID") => Soap.Call("WSInne", Ns, m, b)?.Descendants(System.Xml.Linq.XName.Get(n, Ns)).Select(x => x.Value).ToArray() ?? [];
    static string E(string n, params object[] v) => $"<{n}>{string.Concat(v)}</{n}>";
    /// <summary>
    /// Wraps each value in a t element, then all of them in an n element, which gives the array
    /// form of a parameter.
    /// </summary>
    static string P(string n, string t, params object[] v) => E(n, v.Select(i => E(t, i)).ToArray());
    /// <summary>
    /// Creates articles with index 10 and 20, each with its own rotation and a price equal to its
    /// index.
    /// </summary>
    static string[] Arts(string p) => new[] { 10, 20 }.Select(c => Soap.Sql($"with r as (insert into rotacja (nazwa) values ('R') returning rot_id) insert into artykul (prefiks, indeks, cena_zbytu, rot_id) select '{p}', '{c}', {c}, rot_id from r returning art_id")).ToArray();
    static string X(string p, string x = "") => E("position", E("Name", "N"), x, E("ParentID", p));
    /// <summary>
    /// Joins the prefix's prices in index order, for example "10.00 20.00".
    /// </summary>
    static string C(string p) => Soap.Sql($"select string_agg(cena_zbytu::text, ' ' order by indeks) from artykul where prefiks = '{p}'");

    [Fact]
    public void PricingTree()
    {
        var n = Soap.Unique("G");
        V("Create new discout group", E("position", E("Name", n)));
        var g = V("Get discout group by group name", E("groupName", n))[0];
        // Two subgroups are created so that s[1] is the second one. The rotation is then built
        // under s[1].
        V("Create new subgroup", X(g)); V("Create new subgroup", X(g));
        var s = V("Get all positions based on parentId", E("idOfParent", g));
        V("Create new rotation", X(s[1]));
        var r = V("Get all rotations based on id", E("idOfSubGroup", s[1]))[0];
        V("Create new price interval", X(r, E("PriceTo", 9)));
        // The price interval three levels down is still found through its discount group.
        Assert.Equal(new[] { "9.00" }, V("Get positions by discount group", E("discountGroup", g), "PriceTo"));
        V("RemoveDiscountGroupPositions", P("id", "int", g));
        Assert.Empty(V("Get discout group by group name", E("groupName", n)));
    }

    [Fact]
    public void DiscountRanges()
    {
        // Masking the tick count to 20 bits gives a group number between 0 and 1048575.
        var g = System.Environment.TickCount & 0xfffff;
        string Poz(int s, int m = 0, string id = "0") => E("position", E("ID", id), E("DiscoutGroup", g), E("SubGroup", s), E("MinDiscount", m));
        // The MinDiscount values 2, 3 and 9 go to subgroups 0, 1 and 1 (m % 2).
        foreach (var m in new[] { 2, 3, 9 }) V("CreateNewDiscountRange", Poz(m % 2, m));
        var id = V("GetPositionDiscountRange", Poz(1))[0];
        // Of the three ranges created, the test expects only two to be listed for group g.
        Assert.Equal(2, V("GetAllPositionsDiscountRange", "", "DiscoutGroup").Count(x => x == $"{g}"));
        V("EditPositionDiscountRange", Poz(1, 5, id));
        Assert.Equal("5.00", V("GetPositionDiscountRange", Poz(1), "MinDiscount")[0]);
        V("RemovePositionDiscountRange", E("id", id));
        Assert.Empty(V("GetPositionDiscountRange", Poz(1)));
    }

    [Fact]
    public void ArticlesAndQuotationGroups()
    {
        // f filters by this test's prefix, so only the two new articles are seen.
        var p = Soap.Unique("Q"); var a = Arts(p); var f = E("filters", E("Prefix", p));
        // Depot -77 belongs to no real depot, and its stock of 4 is read back later through
        // GetArticleByID.
        Soap.Sql($"insert into stan_magazynowy (art_id, nr_mag, stan) values ({a[0]}, -77, 4)");
        Assert.Equal(a, V("AllPositionsArticle", f, "ArticleID"));
        V("CreateNewArticleGroup", P("position", "ArticleGroup", a.Select(x => E("ArticleID", x) + E("Name", p) + E("ParentID", 1)).ToArray()));
        Assert.Equal(a, V("GetAssignedArticles", E("position", p), "ArticleID"));
        // Removing a[1] from group p leaves it among the unassigned articles.
        V("RemovePositions", P("ids", "int", a[1]) + E("name", p));
        Assert.Equal(new[] { a[1] }, V("GetNotAssignedArticles", f, "ArticleID"));
        Assert.Contains(p, V("Get all articles group based on id", E("idOfParent", 1), "Name"));
        Assert.Equal(new[] { "4.000" }, V("GetArticleByID", P("articleId", "int", a) + E("warehouseID", -77) + E("position", p), "Stock"));
        Assert.Contains(V("ListOfArticlesRotations", "", "string"), x => x.StartsWith(a[0] + "|"));
    }

    [Fact]
    public void PriceHistoryChangeAndRevert()
    {
        var p = Soap.Unique("H"); var i = p.GetHashCode() & 0xfffff; var u = E("userID", i); var a = Arts(p);
        var f = E("filter", E("Prefix", p), E("PriceModifier", 10)) + u;
        // The current prices are stored in history before the 10% modifier is applied. The user id
        // ties the single change to this test.
        V("Saves Privces to history", f);
        V("SaveNewPrices", f);
        var z = V("GetAllPositionsSimpleView", E("filter", E("UserID", i)), "ChangeID").Single();
        // Raising 10 and 20 by 10% gives 11.00 and 22.00.
        Assert.Equal(new[] { "11.00", "22.00" }, V("Get all history base positions based on single change id", E("change", z), "NewPrice").Order());
        // Reverting only a[0] gives "10.00 22.00". Reverting the whole change then restores both
        // prices.
        V("Revert changes based on article array, userId and change id", P("articles", "int", a[0]) + u + E("changeID", z));
        Assert.Equal("10.00 22.00", C(p));
        V("Revert changes based on userId and change id", P("changeID", "string", z) + u);
        Assert.Equal("10.00 20.00", C(p));
        // Both prices are set to 5 under change id p, which the reverts below refer to.
        V("ChangePrice", P("priceList", "PriceGeneratorDictionary", a.Select(x => E("ArticleID", x) + E("NewPrice", 5) + E("ChangeID", p)).ToArray()));
        Assert.Equal("5.00 5.00", C(p));
        // The dictionary maps change id p to a[0] as JSON, so only that article returns to 10. The
        // doubled braces produce the literal braces.
        V("Revert price changes based on dictionary", E("dictionaryChanges", $"{{\"{p}\":[{a[0]}]}}"));
        Assert.Equal("10.00 5.00", C(p));
        // Reverting p and z together undoes both changes and restores the seeded prices.
        V("Revert price changes based on change ids", P("changesIDs", "string", p, z));
        Assert.Equal("10.00 20.00", C(p));
    }
}

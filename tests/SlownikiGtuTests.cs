/*
 * Exercises the dictionary service's attribute, GTU, VAT-procedure and colour-marker methods end
 * to end. Each test writes through one service method, then checks the result through another
 * method or a direct Soap.Sql query. Responses become plain dictionaries keyed by child element
 * local name, so assertions read fields such as Kod or Name as text. Contractors are inserted
 * straight into the database and article and document ids are drawn at random, so each test works
 * on rows it made itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class SlownikiGtuTests
{
    const string Ns = "http://dictionaries.example/";

    static XElement Call(string method, string body = "") => Soap.Call("WSSlowniki", Ns, method, body);
    static string Value(string method, string body = "") => Call(method, body).Value;

    /// <summary>
    /// Objects yields one dictionary per child of the result element. Object maps each grandchild's
    /// local name to its text, so a field missing from the XML is also missing from the dictionary,
    /// and ToDictionary throws if a name repeats.
    /// </summary>
    static Dictionary<string, string>[] Objects(XElement result) => result.Elements().Select(Object).ToArray();
    static Dictionary<string, string> Object(XElement e) => e.Elements().ToDictionary(c => c.Name.LocalName, c => c.Value);
    /// <summary>
    /// For example, Lista("gtuList", ("G1", "A")) gives
    /// &lt;gtuList&gt;&lt;GTUKod&gt;&lt;Kod&gt;G1&lt;/Kod&gt;&lt;Opis&gt;A&lt;/Opis&gt;&lt;/GTUKod&gt;&lt;/gtuList&gt;.
    /// </summary>
    static string Lista(string tag, params (string kod, string opis)[] kody) =>
        $"<{tag}>{string.Concat(kody.Select(k => $"<GTUKod><Kod>{k.kod}</Kod><Opis>{k.opis}</Opis></GTUKod>"))}</{tag}>";
    /// <summary>
    /// Codes are joined with commas in the order returned, and tests check membership with string
    /// Contains on that text.
    /// </summary>
    static string Kody(string method, string body = "") => string.Join(",", Objects(Call(method, body)).Select(k => k["Kod"]));
    static string Ints(params int[] ids) => $"<artId>{string.Concat(ids.Select(i => $"<int>{i}</int>"))}</artId>";
    static int NowyKontrahent() => int.Parse(Soap.Sql($"insert into kontrahent (skrot) values ('{Soap.Unique("GTU")}') returning kontr_id"));
    /// <summary>
    /// Next excludes its upper bound, so ids fall between 1_000_000_000 and int.MaxValue − 1.
    /// </summary>
    static int NoweId() => Random.Shared.Next(1_000_000_000, int.MaxValue);

    [Fact]
    public void ContractorAttributesAreSavedEditedAssignedAndDeleted()
    {
        string a = Soap.Unique("Atr"), b = Soap.Unique("Atr");
        // a is saved twice but found only once in the list, so a repeated name does not add a
        // second attribute.
        foreach (var nazwa in new[] { a, a, b })
            Call("SaveAttribute", $"<attributeName>{nazwa}</attributeName>");
        var wszystkie = Objects(Call("GetAllAttributes"));
        Assert.Single(wszystkie, x => x["Name"] == a);
        string idA = wszystkie.Single(x => x["Name"] == a)["Id"], idB = wszystkie.Single(x => x["Name"] == b)["Id"];
        Call("EditAttribute", $"<attribute><Id>{idB}</Id><Name>{b}X</Name></attribute>");

        var kontr = NowyKontrahent();
        // idA is assigned twice, yet the expected list holds each name once. Both sides are
        // sorted, so the service's order does not matter.
        foreach (var id in new[] { idA, idB, idA })
            Call("SaveAttributeForContractor", $"<attributeId>{id}</attributeId><contractorId>{kontr}</contractorId>");
        string Przypisane() => string.Join(",", Objects(Call("QueryAttributesForContractor", $"<contractorId>{kontr}</contractorId>")).Select(x => x["Name"]).Order());
        Assert.Equal(string.Join(",", new[] { a, b + "X" }.Order()), Przypisane());

        Call("DeleteAttributeFromContractor", $"<attributeId>{idA}</attributeId><contractorId>{kontr}</contractorId>");
        Assert.Equal(b + "X", Przypisane());
    }

    [Fact]
    public void GtuDefinitionsAreKeptPerKindAndRemovalRecordsTheUser()
    {
        string k1 = Soap.Unique("G"), k2 = Soap.Unique("G");
        Call("AddArticleGTU", Lista("gtuList", (k1, "Artykuł 1"), (k2, "Artykuł 2")) + "<userId>7</userId>");
        // The same code k1 is also defined for sales documents, so the later delete on the article
        // kind can be seen to leave other kinds alone.
        Call("AddSalesDocumentGTU", Lista("gtuList", (k1, "Sprzedaż")) + "<userId>7</userId>");
        Call("DelArticleGTU", $"<kod><Kod>{k1}</Kod></kod><userId>8</userId>");
        Assert.Equal((false, true, true, false), (Kody("GetArticleGTU").Contains(k1), Kody("GetArticleGTU").Contains(k2), Kody("GetSalesDocumentGTU").Contains(k1), Kody("GetPurchaseDocumentGTU").Contains(k1)));
        // The definition row stays in the table after DelArticleGTU and records user 8, who
        // deleted it, not user 7, who added it.
        Assert.Equal("8", Soap.Sql($"select uzyt_id_usunal from gtu_definicja where rodzaj = 'A' and kod = '{k1}'"));
    }

    [Fact]
    public void GtuValuesAreKeptPerDocumentAndTypeAndReplacedBySet()
    {
        int dok = NoweId(), nowy = NoweId();
        var k = Soap.Unique("G");
        Call("AddPurchaseDocumentGTU", Lista("gtuList", (k, "Opis " + k)) + "<userId>3</userId>");
        string Dok(int id, string typ) => $"<dokId>{id}</dokId><docType>{typ}</docType>";
        // The second set call for type FV replaces the first, so GTU_07 is gone and only GTU_02
        // and k remain.
        foreach (var kody in new[] { Lista("gtuCodes", ("GTU_07", "")), Lista("gtuCodes", ("GTU_02", ""), (k, "")) })
            Call("SetDocumentGTUValues", kody + Dok(dok, "FV"));
        Call("SetDocumentGTUValue", "<gtuCode>GTU_12</gtuCode>" + Dok(dok, "FZ"));
        Call("UpdateGTUDokId", $"<oldDokId>{dok}</oldDokId><newDokId>{nowy}</newDokId>");
        // GetValueOrDefault is needed because a value without an Opis element has no such entry in
        // its dictionary.
        var fv = Objects(Call("GetDocumentGTUValues", Dok(nowy, "FV"))).ToDictionary(x => x["Kod"], x => x.GetValueOrDefault("Opis"));
        Assert.Equal(new[] { "GTU_02", k }.Order(), fv.Keys.Order());
        // The description for k comes from its definition, not from the empty one sent with the
        // set call. The FZ value moved with the document, so the new id returns GTU_12 and the old
        // id returns empty text.
        Assert.Equal(("Opis " + k, "GTU_12", ""), (fv[k], Value("GetDocumentGTUValue", Dok(nowy, "FZ")), Value("GetDocumentGTUValue", Dok(dok, "FZ"))));
    }

    [Fact]
    public void VatProceduresAreSavedAndArticlesCheckedForEE()
    {
        var kontr = NowyKontrahent();
        Call("ZapiszDodatkoweProceduryKontrahenta", $"<kontrId>{kontr}</kontrId><proceduryVATKontrahent><TP>true</TP><SW>false</SW><EE>true</EE><MPP>false</MPP></proceduryVATKontrahent>");
        var k = Object(Call("PobierzDodatkoweProceduryKontrahenta", $"<kontrId>{kontr}</kontrId>"));
        Assert.Equal(("true", "false", "true", "false"), (k["TP"], k["SW"], k["EE"], k["MPP"]));

        int a1 = NoweId(), a2 = NoweId();
        Call("ZapiszDodatkoweProceduryArtykul", $"<artId>{a1}</artId><proceduryVATArtykul><EE>true</EE></proceduryVATArtykul>");
        Call("ZapiszDodatkoweProceduryArtykul", $"<artId>{a2}</artId><proceduryVATArtykul><EE>false</EE><MR_UZ>true</MR_UZ></proceduryVATArtykul>");
        Assert.Equal("true", Object(Call("PobierzDodatkoweProceduryArtykul", $"<artId>{a2}</artId>"))["MR_UZ"]);
        // The check is true only when every listed article is EE: a1 alone gives true, while
        // adding a2, saved with EE false, gives false.
        Assert.Equal(("true", "false"), (Value("CheckAtriclesAreEE", Ints(a1)), Value("CheckAtriclesAreEE", Ints(a1, a2))));
        Assert.Equal(new[] { a1.ToString() }, Soap.Strings(Call("GetArticlesIdWithEE", Ints(a1, a2))));
    }

    [Fact]
    public void ColourMarkerDescriptionsAreEditedPerKind()
    {
        // Contractor markers are captured first so the end of the test can show that article edits
        // leave them unchanged.
        var kontrahenta = Objects(Call("GetContractorColorMarker"));
        var ile = Objects(Call("GetArticleColorMarker")).Length;
        var opis = Soap.Unique("Opis");
        // An update for id 999 is also sent; the marker count staying the same afterwards shows
        // that it adds no marker.
        foreach (var id in new[] { 2, 999 })
            Call("UpdateArticleColorDescription", $"<id_color>{id}</id_color><description>{opis}</description>");
        var po = Objects(Call("GetArticleColorMarker"));
        Assert.Equal((ile, opis), (po.Length, po.Single(c => c["IdColor"] == "2")["Description"]));
        Assert.Equal(kontrahenta.Select(c => c["Description"]), Objects(Call("GetContractorColorMarker")).Select(c => c["Description"]));
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

/// <summary>WSSlowniki: contractor attributes, GTU codes, extra VAT procedures and colour markers.</summary>
public class SlownikiGtuTests
{
    const string Service = "WSSlowniki";
    const string Ns = "http://dictionaries.example/";

    static XElement Call(string method, string body = "") => Soap.Call(Service, Ns, method, body);
    static string Value(string method, string body = "") => Call(method, body).Value;

    /// <summary>The objects of an array result, each as property name to value.</summary>
    static Dictionary<string, string>[] Objects(XElement result) => result.Elements().Select(Object).ToArray();
    static Dictionary<string, string> Object(XElement e) => e.Elements().ToDictionary(c => c.Name.LocalName, c => c.Value);

    static string Lista(string tag, params (string kod, string opis)[] kody) =>
        $"<{tag}>{string.Concat(kody.Select(k => $"<GTUKod><Kod>{k.kod}</Kod><Opis>{k.opis}</Opis></GTUKod>"))}</{tag}>";

    static string Kody(string method, string body = "") => string.Join(",", Objects(Call(method, body)).Select(k => k["Kod"]));

    static string Ints(string tag, params int[] ids) => $"<{tag}>{string.Concat(ids.Select(i => $"<int>{i}</int>"))}</{tag}>";

    static int NowyKontrahent() => int.Parse(Soap.Sql($"insert into kontrahent (skrot) values ('{Soap.Unique("GTU")}') returning kontr_id"));

    static int NoweId() => Random.Shared.Next(1_000_000_000, int.MaxValue);

    [Fact]
    public void ContractorAttributesAreSavedEditedAssignedAndDeleted()
    {
        string a = Soap.Unique("Atr"), b = Soap.Unique("Atr");
        foreach (var nazwa in new[] { a, a, b })
            Call("SaveAttribute", $"<attributeName>{nazwa}</attributeName>");
        var wszystkie = Objects(Call("GetAllAttributes"));
        Assert.Single(wszystkie, x => x["Name"] == a);
        string idA = wszystkie.Single(x => x["Name"] == a)["Id"], idB = wszystkie.Single(x => x["Name"] == b)["Id"];
        Call("EditAttribute", $"<attribute><Id>{idB}</Id><Name>{b}X</Name></attribute>");

        var kontr = NowyKontrahent();
        foreach (var id in new[] { idA, idB, idA })
            Call("SaveAttributeForContractor", $"<attributeId>{id}</attributeId><contractorId>{kontr}</contractorId>");
        string Przypisane() => string.Join(",", Objects(Call("QueryAttributesForContractor", $"<contractorId>{kontr}</contractorId>")).Select(x => x["Name"]).Order());
        Assert.Equal(string.Join(",", new[] { a, b + "X" }.Order()), Przypisane());

        Call("DeleteAttributeFromContractor", $"<attributeId>{idA}</attributeId><contractorId>{kontr}</contractorId>");
        Assert.Equal(b + "X", Przypisane());
        Call("DeleteAttribute", $"<attributeId>{idB}</attributeId>");
        Assert.Equal("", Przypisane());
        Assert.DoesNotContain(Objects(Call("GetAllAttributes")), x => x["Id"] == idB);
    }

    [Fact]
    public void GtuDefinitionsAreKeptPerKindAndRemovalRecordsTheUser()
    {
        string k1 = Soap.Unique("G"), k2 = Soap.Unique("G");
        Call("AddArticleGTU", Lista("gtuList", (k1, "Artykuł 1"), (k2, "Artykuł 2")) + "<userId>7</userId>");
        Call("AddSalesDocumentGTU", Lista("gtuList", (k1, "Sprzedaż")) + "<userId>7</userId>");
        Assert.Contains(k1, Kody("GetArticleGTU"));
        Assert.Contains(k2, Kody("GetArticleGTU"));
        Assert.Contains(k1, Kody("GetSalesDocumentGTU"));
        Assert.DoesNotContain(k1, Kody("GetPurchaseDocumentGTU"));

        Call("DelArticleGTU", $"<kod><Kod>{k1}</Kod></kod><userId>8</userId>");
        Assert.DoesNotContain(k1, Kody("GetArticleGTU"));
        Assert.Contains(k1, Kody("GetSalesDocumentGTU"));
        Assert.Equal("8", Soap.Sql($"select uzyt_id_usunal from gtu_definicja where rodzaj = 'A' and kod = '{k1}'"));

        Assert.Equal("Sprzedaż", Object(Call("GetDocumentGtuByCode", $"<code>{k1}</code>"))["Opis"]);
        var brak = Call("GetDocumentGtuByCode", $"<code>{k2}</code>");
        Assert.True(brak == null || !brak.HasElements);
    }

    [Fact]
    public void GtuValuesAreKeptPerDocumentAndTypeAndReplacedBySet()
    {
        int dok = NoweId(), nowy = NoweId();
        var k = Soap.Unique("G");
        Call("AddPurchaseDocumentGTU", Lista("gtuList", (k, "Opis " + k)) + "<userId>3</userId>");
        string Jeden(int id, string typ) => Value("GetDocumentGTUValue", $"<dokId>{id}</dokId><docType>{typ}</docType>");
        Assert.Equal("", Jeden(dok, "FV"));

        Call("SetDocumentGTUValues", Lista("gtuCodes", ("GTU_07", ""), (k, "")) + $"<dokId>{dok}</dokId><docType>FV</docType><userId>3</userId>");
        Call("SetDocumentGTUValue", $"<gtuCode>GTU_12</gtuCode><dokId>{dok}</dokId><docType>FZ</docType><userId>3</userId>");
        var fv = Objects(Call("GetDocumentGTUValues", $"<dokId>{dok}</dokId><docType>FV</docType>"));
        Assert.Equal(new[] { "GTU_07", k }.Order(), fv.Select(x => x["Kod"]).Order());
        Assert.Equal("Opis " + k, fv.Single(x => x["Kod"] == k)["Opis"]);
        Assert.Contains(Jeden(dok, "FV"), new[] { "GTU_07", k });
        Assert.Equal("GTU_12", Jeden(dok, "FZ"));

        Call("SetDocumentGTUValues", Lista("gtuCodes", ("GTU_02", "")) + $"<dokId>{dok}</dokId><docType>FV</docType><userId>3</userId>");
        Assert.Equal("GTU_02", Kody("GetDocumentGTUValues", $"<dokId>{dok}</dokId><docType>FV</docType>"));

        Call("UpdateGTUDokId", $"<oldDokId>{dok}</oldDokId><newDokId>{nowy}</newDokId>");
        Assert.Equal("", Jeden(dok, "FZ"));
        Assert.Equal("GTU_12", Jeden(nowy, "FZ"));
        Assert.Equal("GTU_02", Jeden(nowy, "FV"));
    }

    [Fact]
    public void VatProceduresAreSavedAndArticlesCheckedForEE()
    {
        var kontr = NowyKontrahent();
        Call("ZapiszDodatkoweProceduryKontrahenta", $"<kontrId>{kontr}</kontrId><proceduryVATKontrahent><TP>true</TP><SW>false</SW><EE>true</EE><MPP>false</MPP></proceduryVATKontrahent>");
        var k = Object(Call("PobierzDodatkoweProceduryKontrahenta", $"<kontrId>{kontr}</kontrId>"));
        Assert.Equal(("true", "false", "true", "false"), (k["TP"], k["SW"], k["EE"], k["MPP"]));

        int a1 = NoweId(), a2 = NoweId(), a3 = NoweId();
        Call("ZapiszDodatkoweProceduryArtykul", $"<artId>{a1}</artId><proceduryVATArtykul><EE>true</EE></proceduryVATArtykul>");
        Call("ZapiszDodatkoweProceduryArtykul", $"<artId>{a2}</artId><proceduryVATArtykul><EE>false</EE><MR_UZ>true</MR_UZ></proceduryVATArtykul>");
        Assert.Equal("true", Object(Call("PobierzDodatkoweProceduryArtykul", $"<artId>{a2}</artId>"))["MR_UZ"]);
        Assert.All(Object(Call("PobierzDodatkoweProceduryArtykul", $"<artId>{a3}</artId>")).Values, v => Assert.Equal("false", v));
        Assert.Equal("true", Value("CheckAtriclesAreEE", Ints("artId", a1)));
        Assert.Equal("false", Value("CheckAtriclesAreEE", Ints("artId", a1, a2)));
        Assert.Equal("false", Value("CheckAtriclesAreEE", Ints("artId", a1, a3)));
        Assert.Equal(new[] { a1.ToString() }, Soap.Strings(Call("GetArticlesIdWithEE", Ints("artId", a1, a2, a3))));

        var dok = NoweId();
        foreach (var mpp in new[] { "true", "false" })
            Call("ZapiszDodatkoweProceduryDokumentZakupu", $"<dokmagId>{dok}</dokmagId><proceduryVATdokument><IMP>true</IMP><MPP>{mpp}</MPP></proceduryVATdokument><userId>5</userId>");
        var d = Object(Call("PobierzDodatkoweProceduryDokumentZak", $"<dokmagId>{dok}</dokmagId>"));
        Assert.Equal(("true", "false"), (d["IMP"], d["MPP"]));
        Assert.Equal("5", Soap.Sql($"select uzyt_id from procedury_vat_dokument_zak where dokmag_id = {dok}"));
    }

    [Fact]
    public void ColourMarkerDescriptionsAreEditedPerKind()
    {
        var kontrahenta = Objects(Call("GetContractorColorMarker"));
        var artykulu = Objects(Call("GetArticleColorMarker"));
        Assert.True(artykulu.Length >= 5);
        Assert.Contains(artykulu, c => c["IdColor"] == "2" && c["Color"] == "#00B050");

        var opis = Soap.Unique("Opis");
        Call("UpdateArticleColorDescription", $"<id_color>2</id_color><description>{opis}</description>");
        Call("UpdateArticleColorDescription", $"<id_color>999</id_color><description>{opis}</description>");
        var po = Objects(Call("GetArticleColorMarker"));
        Assert.Equal(opis, po.Single(c => c["IdColor"] == "2")["Description"]);
        Assert.Equal(artykulu.Length, po.Length);
        Assert.Equal(kontrahenta.Select(c => c["Description"]), Objects(Call("GetContractorColorMarker")).Select(c => c["Description"]));

        Call("UpdateContractorColorDescription", $"<id_color>3</id_color><description>{opis}</description>");
        Assert.Equal(opis, Objects(Call("GetContractorColorMarker")).Single(c => c["IdColor"] == "3")["Description"]);
        Call("UpdateArticleColorDescription", $"<id_color>2</id_color><description>{artykulu.Single(c => c["IdColor"] == "2")["Description"]}</description>");
        Call("UpdateContractorColorDescription", $"<id_color>3</id_color><description>{kontrahenta.Single(c => c["IdColor"] == "3")["Description"]}</description>");
    }
}

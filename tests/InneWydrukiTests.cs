/*
 * Drives the WSInne label queue, advance payment, numbering, print template, HTML document and
 * e-commerce setting methods. Each test builds its data through SQL or service calls, using random
 * seven-digit numbers as keys. It then reads the data back through other methods of the same
 * service. V collects values by local element name, so assertions do not depend on namespaces or
 * nesting depth.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class InneWydrukiTests
{
    const string Service = "WSInne", N = "http://erp-vendor.example/", E = "nameOfEcommerceSettingsPublicProperty";
    static XElement C(string method, params object[] p) => Soap.Call(Service, N, method, X(p));
    /// <summary>
    /// Joins the values of all descendants whose local name is n with "|", in document order. It
    /// gives an empty string when there are none.
    /// </summary>
    static string V(XElement e, string n) => string.Join("|", e.Descendants().Where(d => d.Name.LocalName == n).Select(d => d.Value));
    static string R() => Random.Shared.Next(1000000, 9999999) + "";
    static string Art() => Soap.Sql($"insert into artykul (prefiks, indeks, nazwa) values ('IW', '{R()}', 'A&B') returning art_id");

    [Fact]
    public void LabelQueue()
    {
        string a = Art(), b = Art(), u = R();
        Soap.Sql($"insert into kod_kreskowy values ('{a}x', {a}), ('{b}x', {b})");
        var pl = X("Userid", u, "Articles", X("PrintLabelArticle", X("ArticleId", a), "PrintLabelArticle", X("ArticleId", b)));
        C("SaveLabelForFuturePrint", "pl", pl);
        // Wraps this user's labels in a new element so that V can search them all. Labels queued
        // by other users are left out by comparing UserId.
        Assert.Equal($"{a}|{b}", V(new XElement("r", C("GetAllLabelsForPrint").Elements().Where(l => V(l, "UserId") == u)), "ArticleId"));
        Assert.Equal($"{a}|{b}", V(C("GetBarcodesFromDB", "artIds", $"<int>{a}</int><int>{b}</int>"), "ArticleId"));
        Assert.Equal("A&B", V(C("GetArticleDetails", "articleId", b), "Name"));
        // An unknown article id yields no element at all.
        Assert.Null(C("GetArticleDetails", "articleId", -1));
        C("RemovePrintedLabels", "pl", pl);
        // Removing the same payload that was queued must leave no etykieta_wydruk rows for the
        // user.
        Assert.Equal("0", Soap.Sql("select count(*) from etykieta_wydruk where uzyt_id = " + u));
    }

    [Fact]
    public void Advances()
    {
        string d = Soap.Sql("insert into dokument default values returning dok_id"), p = R();
        // Records one advance of 100.5 for the whole document (PozId 0) and one of 20 for line p.
        foreach (var (q, k) in new[] { ("0", "100.5"), (p, "20") })
            C("DodajZaliczke", "wplaconaZaliczka", X("DokId", d, "RodzajDok", "RZ", "PozId", q, "Kwota", k));
        Assert.Equal("20.00", V(C("ZwrocZaliczkeDlaPozycji", "pozId", p), "Kwota"));
        C("RozliczZaliczke", "dokId", d);
        var z = C("ZwrocZaliczkeDlaDokumentu", "dokId", d, "rodzajDok", "RZ");
        // After settling, both advances come back formatted to two decimals and both are marked
        // settled.
        Assert.Equal("100.50|20.00 true|true", V(z, "Kwota") + " " + V(z, "Rozliczona"));
        Assert.Empty(C("ZwrocZaliczkeDlaDokumentu", "dokId", d, "rodzajDok", "FA").Elements());
    }

    [Fact]
    public void Numbering()
    {
        // A fresh document type makes GetNextNumberForCreatingDocument count from 1, so two calls
        // join to "12".
        string t = "Q" + R()[..4];
        Assert.Equal("12", C("GetNextNumberForCreatingDocument", "docType", t).Value + C("GetNextNumberForCreatingDocument", "docType", t).Value);
    }

    [Fact]
    public void PrintTemplates()
    {
        string s = R(), f = R();
        C("UpdateInvoicePrintTemplate", "printDTO", X("Type", "F", "Name", "Faktura", "Template", s));
        // A known type "P" is stored and returns true. The unknown type "?" is refused with false.
        Assert.Equal("truefalse", C("UpdateDocumentPrintTemplate", "template", X("Type", "P", "Name", "Paragon", "Template", f)).Value +
            C("UpdateDocumentPrintTemplate", "template", X("Type", "?", "Name", "x")).Value);
        Assert.Equal(s, V(C("GetInvoicePrintTemplate"), "Template"));
        // The invoice template must be followed directly by the receipt template in the joined
        // list.
        Assert.Contains(s + "|" + f, V(C("GetPrintDocumentTemplates"), "Template"));
        Assert.Equal("1", V(C("GetPrintSettings"), "Copies"));
    }

    [Fact]
    public void HtmlDocuments()
    {
        string a = Art(), n = R();
        // Creates a document of the given type numbered n, with one line of article a at quantity
        // 2 and price 5, and returns its dok_id.
        string Dok(string typ) => Soap.Sql($"with d as (insert into dokument (nr_dokumentu, typ) values ('{n}', '{typ}') returning dok_id) " +
            $"insert into dokument_pozycja (dok_id, art_id, ilosc, cena) select dok_id, {a}, 2, 5 from d returning dok_id");
        string d1 = Dok("FA"), d2 = Dok("PG");
        object[] p = { "docId", d1, "type", "FA", "showInRealTime", "true" };
        Soap.Call(Service, N, "CreateHTMLDocumentAndSaveToDB", X("docId", d1, "type", "FA"), null);
        // The test expects the html column to stay empty after the call above.
        Assert.Equal("", Soap.Sql($"select html from dokument where dok_id = {d1}"));
        // Rendering the FA document in real time must produce a heading that ends with its type
        // and number.
        Assert.Contains($"FA {n}</h1>", C("CreateDocumentHtml", p).Value);
        C("CreateHTMLDocumentAndSaveToDB", "docId", d2, "type", "PG");
        Assert.Contains("<td>A&amp;B</td>", C("GetHtml", "documentId", d2).Value);
        Assert.Equal(n, C("GetDocumentNumber", "documentId", d1).Value);
        // Index 3 holds the value of "type". Asking for PG HTML of the FA document must throw.
        p[3] = "PG";
        Assert.Throws<Exception>(() => C("CreateDocumentHtml", p));
    }

    [Fact]
    public void ECommerceSettings()
    {
        // An xsi-typed integer value, appended after the name element, because SetSetting needs a
        // typed value rather than plain text.
        string p = R(), v = "<value xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\" i:type=\"q:int\" xmlns:q=\"http://www.w3.org/2001/XMLSchema\">1</value>";
        Soap.Sql($"insert into profil_rabatowy (nazwa) values ('{p}')");
        Assert.Contains(p, C("GetDiscountProfileNames").Value);
        C("SaveSettings", "newSettingsJson", "{\"BaseLinkerToken\": \"t\", \"AutomaticOrdering\": true}");
        Soap.Call(Service, N, "SetSetting", X(E, "BaseLinkerRunning") + v);
        // Expects automatic ordering on, BaseLinker in the external services config, and token "t"
        // read back by property name.
        Assert.Equal("trueBaseLinkert", C("SprawdzAutomatyczneZamawianieBL").Value + C("ReturnEksternalServicesConfig").Value + C("GetSetting", E, "BaseLinkerToken").Value);
        // A plain text value for the setting is rejected with an exception.
        Assert.Throws<Exception>(() => C("SetSetting", E, "Nie"));
        // Clears the token and running flag so later runs start from an empty BaseLinker setup.
        C("SaveSettings", "newSettingsJson", "{\"BaseLinkerToken\": \"\", \"BaseLinkerRunning\": false}");
    }
}

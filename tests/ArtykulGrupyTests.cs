/*
 * Drives the WSArtykul discount-group operations end to end. Raw SQL seeds a group, subgroup,
 * price interval, article, profile and contractor; SOAP calls then change and read them, and
 * assertions check the XML or JSON replies. Unique names and a random price stop the checks from
 * matching rows left by other runs.
 */
using System.Linq;
using System.Text.Json;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class ArtykulGrupyTests
{
    const string Ns = "http://services.example/";

    static XElement Call(string method, string body = "") => Soap.Call("WSArtykul", Ns, method, body);
    static string Value(string method, string body = "") => Call(method, body).Value;

    [Fact]
    public void ArticleDiscountGroupAndTreePositionPriceTheContractor()
    {
        // The new group number is one above the current maximum and is read back through
        // returning.
        var g = Soap.Sql($"insert into baza_rabatowa (baza, nazwa) select max(baza) + 1, '{Soap.Unique("G")}' from baza_rabatowa returning baza");
        var sg = Soap.Sql($"insert into podgrupa_rabatowa (nazwa) values ('{Soap.Unique("S")}') returning id");
        var cena = System.Random.Shared.Next(1_000_000, 9_000_000);
        // The interval spans cena to cena + 1, so the article's own price falls inside it.
        var pi = Soap.Sql($"insert into przedzial_cenowy (nazwa, cena_od, cena_do) values ('P', {cena}, {cena + 1}) returning id");
        var art = Soap.Sql($"insert into artykul (prefiks, indeks, cena_zbytu) values ('GR', '{Soap.Unique("")}', {cena}) returning art_id");
        var p = Soap.Sql($"insert into profil_rabatowy (nazwa) values ('{Soap.Unique("P")}') returning nr_prof");
        var c = Soap.Sql($"insert into kontrahent (skrot, nr_profilu) values ('{Soap.Unique("K")}', {p}) returning kontr_id");
        Soap.Sql($"insert into slowniki_grupy_rabatowe (nr_grupy, id_podgrupy, nr_profilu, wartosc, min_marza) values ({g}, {sg}, {p}, 12, 3)");

        Assert.Equal("true", Value("ChangeArticleDiscoutGroup", $"<newDiscoutGroup>{g}</newDiscoutGroup><art_id>{art}</art_id>"));
        // Article id 0 is expected to be refused with "false".
        Assert.Equal("false", Value("ChangeArticleDiscoutGroup", $"<newDiscoutGroup>{g}</newDiscoutGroup><art_id>0</art_id>"));
        Assert.Equal(g, Value("GetStandardPositionForArticleById", $"<articleId>{art}</articleId>"));
        Assert.Contains(JsonDocument.Parse(Value("GetStandardArticleGroups")).RootElement.EnumerateArray(), u => u.GetProperty("Position").GetProperty("DiscoutGroup").ToString() == g);
        Assert.Contains(Call("GetArticleGroups").Elements(), u => u.Descendants().Any(e => e.Name.LocalName == "SubGroup" && e.Value == sg));

        Assert.Equal("true", Value("Change tree schema discout group for article", $"<dg>{g}</dg><sg>{sg}</sg><rot>0</rot><pi>0</pi><artId>{art}</artId>"));
        // The test expects basePrice -1 to resolve to the seeded interval, because the stored
        // price lies inside it, and expects 10,000,000, which is above every seeded bound, to give
        // "0".
        string Przedzial(int cena) => Call("GetPositionForArticleBiId", $"<articleId>{art}</articleId><basePrice>{cena}</basePrice>").Element(XName.Get("PriceInterval", Ns)).Value;
        Assert.Equal(pi, Przedzial(-1));
        Assert.Equal("0", Przedzial(10_000_000));

        // Doubled braces in the interpolated string emit the literal JSON braces of jsondgp.
        var rabat = Call("GetContractorDiscoutByArticleId", $"<contractorId>{c}</contractorId><profile>0</profile><jsondgp>{{\"DiscoutGroup\":{g},\"SubGroup\":{sg}}}</jsondgp>");
        // With profile 0, the expected profile is the contractor's own p, carrying the seeded
        // value 12 and margin 3.
        Assert.Equal((p, "12.00", "3.00"), (rabat.Element(XName.Get("ProfileNo", Ns)).Value, rabat.Element(XName.Get("ProfileValue", Ns)).Value, rabat.Element(XName.Get("MinMargin", Ns)).Value));
    }
}

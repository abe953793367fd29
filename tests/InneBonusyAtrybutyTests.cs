/*
 * Tests the bonus-invoice and attribute methods of WSInne, each through a chain of calls that
 * reuse the ids the previous calls return.
 */
using Xunit;

namespace ProfiBiznesWS.Tests;

public class InneBonusyAtrybutyTests
{
    /// <summary>
    /// Calls a WSInne method and returns only the text value of the result, or null.
    /// </summary>
    static string C(string m, string b) => Soap.Call("WSInne", "http://erp-vendor.example/", m, b)?.Value;

    [Fact]
    public void Premie()
    {
        // w is the contractor list that both GenerateBonusInvoices and GetBonusInvoices take.
        string p = Soap.Unique("B"), k = Soap.Sql($"insert into kontrahent (skrot) values ('{p}') returning kontr_id"), w = $"<contractors><ContractorWithBonusesThresholds><ContractorId>{k}</ContractorId></ContractorWithBonusesThresholds></contractors>";
        // Two articles go onto one document, each at price 50, with quantity equal to the index.
        // Article 1 (prefix p) is worth 50, and article 2 (discount group 9k) is worth 100.
        Soap.Sql($"with a as (insert into artykul (prefiks, indeks, nr_grupy) values ('{p}', 1, 0), ('{p}X', 2, 9{k}) returning *), d as (insert into dokument (kontr_id) values ({k}) returning *) insert into dokument_pozycja (dok_id, art_id, ilosc, cena) select dok_id, art_id, indeks::int, 50 from a, d");
        string G(int z) => C("GenerateBonusInvoices", w + $"<saveBonuses>{z}</saveBonuses>");
        // The threshold is 100 with 10%, and t is its id. The prefix and discount group added next
        // bring both articles into the bonus.
        string t = C("CreateBonusThreshold", $"<bonusThreshold><DateTo>2100-01-01</DateTo><Threshold>100</Threshold><Percent>10</Percent></bonusThreshold><contractorId>{k}</contractorId>"), I = $"<bonusThresholdId>{t}</bonusThresholdId>";
        C("AddPrefixes", I + Soap.Array("prefixes", p));
        C("AddDiscountGroups", I + $"<discountGroupsIds><int>9{k}</int></discountGroupsIds>");
        // A dry run with saveBonuses 0 reports the threshold and contractor with turnover 50 + 100
        // = 150.00 and bonus 15.00.
        Assert.StartsWith($"0{t}{k}150.0015.00", G(0));
        G(1);
        // After one save, a second save returns nothing. Concatenated with the count, this must
        // give exactly "1", so the threshold holds a single bonus invoice.
        Assert.Equal("1", G(1) + C("CountBonusInvoicesForTreshold", I));
        Assert.Contains($"{t}{k}150.0015.00", C("GetBonusInvoices", w));
    }

    [Fact]
    public void Atrybuty()
    {
        string n = Soap.Unique("K"), c = C("CreateCategory", $"<categoryName>{n}</categoryName>"), P = $"<prefix>{n}</prefix>";
        // The parameter is spelled attributeNeme because that is the name the service method
        // takes.
        string A(string s) => C("CreateAttribute", $"<attributeNeme>{n}{s}</attributeNeme><categoryId>{c}</categoryId>");
        string a = A("a"), b = A("b");
        var x = Soap.Sql($"with a as (insert into artykul (prefiks, indeks) values ('{n}', 1), ('{n}', 2) returning *) select string_agg(art_id || '', '|' order by art_id) from a").Split('|');
        C("ChangeAssignedAttribute", $"<artId>{x[0]}</artId><attributeId>{a}</attributeId>");
        // Only the second article has no attribute, and it is returned as id, prefix and index.
        Assert.Equal($"{x[1]}{n}2", C("GetArticlesNotLinked", P));
        C("ImportAttribute", $"<data><ImportRequest><Prefix>{n}</Prefix><Index>2</Index><Category>{n}</Category><Attribute>{n}b</Attribute></ImportRequest></data>");
        // After the import by names, both articles are assigned. Each is listed with its attribute
        // and category.
        Assert.Equal($"{x[0]}{n}1{a}{n}a{c}{n}{x[1]}{n}2{b}{n}b{c}{n}", C("GetAllArticlesFilteres", P + "<assigned>1</assigned>"));
    }
}

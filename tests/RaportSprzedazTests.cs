/*
 * Tests the document register, sales, margin and purchase reports of WSRaport. Each test instance
 * creates a branch and a contractor that share one unique short name, then builds documents on a
 * random future day. Dok inserts a header and its positions in one SQL statement. Expected totals
 * are computed from the positions and the purchase price of 4 that Art sets.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class RaportSprzedazTests
{
    const string Service = "WSRaport";
    /// <summary>
    /// The reports are queried for this one day and must match exact totals. Picking a random
    /// future day keeps documents from other runs mostly off that day.
    /// </summary>
    static readonly string D = new DateTime(2040, 1, 1).AddDays(Random.Shared.Next(5000)).ToString("yyyy-MM-dd");
    /// <summary>
    /// S, P, F and K are per instance, and xUnit makes a new instance for each test, so every test
    /// gets its own branch, contractor and prefix.
    /// </summary>
    readonly string S = Soap.Unique("K"), P = Soap.Unique("P"), F, K;

    public RaportSprzedazTests() => (F, K) = (Soap.Sql($"insert into filia (skrot) values ('{S}') returning filia_id"), Soap.Sql($"insert into kontrahent (skrot) values ('{S}') returning kontr_id"));

    static XElement Call(string m, string body) => Soap.Call(Service, "http://parts-service.example/", m, body);
    static string Okres(string od = "dataOd", string @do = "dataDo") => $"<{od}>{D}</{od}><{@do}>{D}</{@do}>";
    string Art() => Soap.Sql($"insert into artykul (prefiks, indeks, cena_zakupu) values ('{P}', '{Soap.Unique("I")}', 4) returning art_id");

    /// <summary>
    /// tab is an open column list that Dok completes with data and kontr_id. The value order is
    /// number, type, branch, D, contractor.
    /// </summary>
    string Dok(string typ, string poz, string tab = "dokument (nr_dokumentu, typ, filia_id, ", string poztab = "dokument_pozycja (dok_id, art_id, ilosc, cena, marza)")
    {
        var nr = Soap.Unique(typ);
        // Splitting poztab on '(' and ',' gives the first position column as element 1, for
        // example dok_id. The header returns that id, and each poz tuple is appended after it
        // through d.*.
        Soap.Sql($"with d as (insert into {tab}data, kontr_id) values ('{nr}', '{typ}', {F}, '{D}', {K}) returning {poztab.Split('(', ',')[1]}) " +
            $"insert into {poztab} select d.*, v.* from d, (values {poz}) v");
        return nr;
    }

    [Fact]
    public void Rejestry_dokumentow()
    {
        var (a1, a2) = (Art(), Art());
        // FA totals 2*10 + 1*5 = 25.00; PG totals 1*10 = 10.00.
        var fa = Dok("FA", $"({a1}, 2, 10, 3), ({a2}, 1, 5, 1)"); var pg = Dok("PG", $"({a1}, 1, 10, 3)");
        Soap.Sql($"insert into xpertis_dokument (numer, typ, data, kwota) values ('{fa}', 'FA', '{D}', 25)");
        Assert.EndsWith($"|FA|{fa}|{D}|{S}|25.00", Assert.Single(Soap.Strings(Call("RaportDokumenty", $"<filtr>{S}</filtr><rodzaj_filtra>1</rodzaj_filtra>{Okres("data_od", "data_do")}<rodzaj_dok>FA</rodzaj_dok><baza>0</baza>"))));
        Assert.Equal(new[] { "25.00", "10.00" }, Soap.Strings(Call("RaportDokumentySprzedazyPrefiksy", Okres() + $"<kontr_id>{K}</kontr_id><prefiks>{P}</prefiks><wystawiajacy>0</wystawiajacy>")).Select(r => r.Split('|')[4]));
        // Only the PG document matches the requested document kind.
        Assert.Equal(pg, Assert.Single(Soap.Rows(Call("RaportWartosciDokumentow", Okres() + $"<rodzajDok><char>80</char></rodzajDok><kontr_id>{K}</kontr_id><poDacieZakupu>false</poDacieZakupu>")))["nr_dokumentu"]);
        var x = Soap.Rows(Call("RaportDokumentyXpertis", Okres())).Single(r => r["nr_dokumentu"] == fa);
        // The vat of 5.75 is 23% of the 25.00 total, and the xpertis amount is the 25 inserted
        // above.
        Assert.Equal(("5.75", "25.00"), (x["vat"], x["xpertis"]));
    }

    [Fact]
    public void Sprzedaz_i_marza()
    {
        var u = Soap.Sql($"insert into uzytkownik (login, obsluga_kontrahentow) values ('{S}', 'T') returning uzyt_id");
        Soap.Sql($"update kontrahent set obsluga_id = {u} where kontr_id = {K}");
        var (a1, a2) = (Art(), Art());
        // FA gives 25 sales with margin 2*3 + 1*(5 - 4) = 7, the null marza using purchase price
        // 4. PG gives 8 sales with margin 2. The PF document must not appear in any total below.
        Dok("FA", $"({a1}, 2, 10, 3), ({a2}, 1, 5, null)"); Dok("PG", $"({a2}, 1, 8, 2)"); Dok("PF", $"({a2}, 9, 9, 9)");
        // The expected figures are 25 + 8 = 33.00 turnover, 7 + 2 = 9.00 margin and 2 documents.
        Assert.Equal(new[] { "33.00", "9.00", "2" }, Soap.Strings(Call("ReturnDailyTurnover", $"<date>{D}</date><branchId>{F}</branchId>")));
        Assert.Equal(new[] { "FA|1|25.00|7.00", "PG|1|8.00|2.00", "RAZEM|2|33.00|9.00" }, Soap.Strings(Call("RaportCalosciowy", Okres() + $"<nrFilii>{F}</nrFilii><nr_magazynu>0</nr_magazynu><marzaNaUslugach>true</marzaNaUslugach>")));
        // Grouped by prefix, quantity is 2 + 1 + 1 = 4.000 across FA and PG.
        Assert.Equal(new[] { $"{P}||4.000|33.00|9.00" }, Soap.Strings(Call("ProductGroupsSalesReport", $"<fromDate>{D}</fromDate><toDate>{D}</toDate><prefixes>{P}</prefixes><documentsTypeConstraint>All</documentsTypeConstraint>" +
            "<includeServices>true</includeServices><includeDiscounts>true</includeDiscounts><includeRegenerationArticles>true</includeRegenerationArticles><serviceAgentId>0</serviceAgentId><isSummaryByFiksNumber>false</isSummaryByFiksNumber>" +
            "<groupingType>Prefix</groupingType><contractorTypes><ContractorType>Recipient</ContractorType></contractorTypes><contractorKind>All</contractorKind><filterByStaff>true</filterByStaff>")));
        Assert.Contains(Call("GetCustomerStaff", "").Elements(), e => e.Elements().First().Value == u);
    }

    [Fact]
    public void Zakupy_i_zwroty()
    {
        var (a1, a2) = (Art(), Art());
        Soap.Sql($"update artykul set regeneracja = 'T' where art_id = {a2}");
        const string Mag = "dokument_magazynowy (numer, rodzaj, nr_mag, ", Poz = "dokmag_pozycja (dokmag_id, art_id, ilosc, cena)";
        Dok("PZ", $"({a1}, 10, 4), ({a2}, 2, 50)", Mag, Poz); Dok("WZD", $"({a2}, 1, 50)", Mag, Poz);
        string Zz(string k, bool reg) => Call("RaportZakupyZwroty", $"<kontr_id>{k}</kontr_id>{Okres("data_od", "data_do")}<regeneracje>{reg.ToString().ToLower()}</regeneracje>").Value;
        // Purchases are the PZ: 10*4 + 2*50 = 140.00. Returns are the WZD: 50.00. With regeneracje
        // set only a2's 100.00 of purchases remains. An unknown contractor gives zeros.
        Assert.Equal(("140.00|50.00", "100.00|50.00", "0.00|0.00"), (Zz(K, false), Zz(K, true), Zz("-1", false)));
        var z = Assert.Single(Soap.Rows(Call("RaportZestawieniZakupow", $"<kontrIdLista><int>{K}</int></kontrIdLista><prefiks>{P}</prefiks>{Okres()}<manager_id>0</manager_id><iDataZakupu>false</iDataZakupu>" +
            "<iTylkoPodsumowanie>true</iTylkoPodsumowanie><iBezRegeneracji>false</iBezRegeneracji><sumawPln>false</sumawPln><pozkazFADost>false</pozkazFADost><tylkoUslugi>false</tylkoUslugi>")));
        // The summary gives 10 + 2 = 12 units worth 140.00.
        Assert.Equal((S, "12.000", "140.00"), (z["skrot"], z["ilosc"], z["wartosc"]));
    }
}

using System;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class RaportSprzedazTests
{
    const string Service = "WSRaport", Ns = "http://parts-service.example/";
    static readonly string D = new DateTime(2040, 1, 1).AddDays(Random.Shared.Next(5000)).ToString("yyyy-MM-dd");
    readonly string F = Soap.Sql($"insert into filia (skrot) values ('{Soap.Unique("F")}') returning filia_id"), M, S = Soap.Unique("K"), K, P = Soap.Unique("P");

    public RaportSprzedazTests()
    {
        M = Soap.Sql($"insert into magazyn (filia_id) values ({F}) returning nr_mag");
        K = Soap.Sql($"insert into kontrahent (skrot) values ('{S}') returning kontr_id");
    }

    static XElement Call(string m, string body) => Soap.Call(Service, Ns, m, body);
    static string Okres(string od = "dataOd", string @do = "dataDo") => $"<{od}>{D}</{od}><{@do}>{D}</{@do}>";
    string Art(char wyprzedaz = 'N') => Soap.Sql($"insert into artykul (prefiks, indeks, cena_zakupu, wyprzedaz) values ('{P}', '{Soap.Unique("I")}', 4, '{wyprzedaz}') returning art_id");

    string Dok(string typ, string poz)
    {
        var nr = Soap.Unique(typ);
        Soap.Sql($"with d as (insert into dokument (kontr_id, nr_dokumentu, data, typ, filia_id, nr_mag) values ({K}, '{nr}', '{D}', '{typ}', {F}, {M}) returning dok_id) " +
            $"insert into dokument_pozycja (dok_id, art_id, ilosc, cena, marza) select dok_id, v.* from d, (values {poz}) v");
        return nr;
    }

    void Mag(string rodzaj, string poz, int kurs = 1) => Soap.Sql($"with d as (insert into dokument_magazynowy (rodzaj, numer, data, kontr_id, nr_mag, kurs) values " +
        $"('{rodzaj}', '{Soap.Unique(rodzaj)}', '{D}', {K}, {M}, {kurs}) returning dokmag_id) insert into dokmag_pozycja (dokmag_id, art_id, ilosc, cena) select dokmag_id, v.* from d, (values {poz}) v");

    [Fact]
    public void Rejestry_dokumentow()
    {
        var (a1, a2) = (Art(), Art());
        var fa = Dok("FA", $"({a1}, 2, 10, 3), ({a2}, 1, 5, 1)"); var pg = Dok("PG", $"({a1}, 1, 10, 3)"); var mm = Dok("MM", $"({a2}, 4, 2, 0)");
        Soap.Sql($"update dokument set nr_mag_docel = 77 where nr_dokumentu = '{mm}'; insert into xpertis_dokument (numer, typ, data, kwota) values ('{fa}', 'FA', '{D}', 25)");
        string[] Dokumenty(int rodzaj, string filtr) => Soap.Strings(Call("RaportDokumenty", $"<filtr>{filtr}</filtr><rodzaj_filtra>{rodzaj}</rodzaj_filtra>{Okres("data_od", "data_do")}<rodzaj_dok>FA</rodzaj_dok><baza>0</baza>"));
        Assert.EndsWith($"|FA|{fa}|{D}|{S}|25.00", Assert.Single(Dokumenty(1, S)));
        Assert.Empty(Dokumenty(2, "brak-takiego"));
        Assert.Equal(new[] { "25.00", "10.00" }, Soap.Strings(Call("RaportDokumentySprzedazyPrefiksy", Okres() + $"<kontr_id>{K}</kontr_id><prefiks>{P}</prefiks><wystawiajacy>0</wystawiajacy>")).Select(r => r.Split('|')[4]));
        var n = Assert.Single(Soap.Rows(Call("RaportNaglowkiDokumentowSprzedazy", Okres() + $"<kontr_id>{K}</kontr_id><paragony>false</paragony><nr_filii>{F}</nr_filii>")));
        Assert.Equal((fa, "30.75"), (n["nr_dokumentu"], n["brutto"]));
        Assert.Equal(pg, Assert.Single(Soap.Rows(Call("RaportWartosciDokumentow", Okres() + $"<rodzajDok><char>80</char></rodzajDok><kontr_id>{K}</kontr_id><poDacieZakupu>false</poDacieZakupu>")))["nr_dokumentu"]);
        var x = Soap.Rows(Call("RaportDokumentyXpertis", Okres())).Single(r => r["nr_dokumentu"] == fa);
        Assert.Equal(("25.00", "5.75", "25.00"), (x["netto"], x["vat"], x["xpertis"]));
        Assert.Contains($"|{mm}|{D}|{M}|77|{S}|8.00", Assert.Single(Soap.Strings(Call("DajDaneDoRaportuDokumentowMM", Okres("iDataOd", "iDataDo") + $"<iMagDoc>77</iMagDoc><iMagZr>0</iMagZr><iKontr_id>{K}</iKontr_id>"))));
    }

    [Fact]
    public void Sprzedaz_i_marza()
    {
        var u = Soap.Sql($"insert into uzytkownik (login, obsluga_kontrahentow) values ('{Soap.Unique("u")}', 'T') returning uzyt_id");
        Soap.Sql($"update kontrahent set obsluga_id = {u} where kontr_id = {K}");
        var (a1, a2) = (Art('T'), Art());
        var fa = Dok("FA", $"({a1}, 2, 10, 3), ({a2}, 1, 5, null)"); Dok("PG", $"({a2}, 1, 8, 2)"); Dok("PF", $"({a2}, 9, 9, 9)");
        Soap.Sql($"insert into utracona_sprzedaz (art_id, data, ilosc, kontr_id) values ({a2}, '{D}', 3, {K}), ({a2}, '{D}', 2, {K})");
        Mag("WZ", $"({a1}, 3, 10)");
        Assert.Equal(new[] { "33.00", "9.00", "2" }, Soap.Strings(Call("ReturnDailyTurnover", $"<date>{D}</date><branchId>{F}</branchId>")));
        Assert.Equal(new[] { "FA|1|25.00|7.00", "PG|1|8.00|2.00", "RAZEM|2|33.00|9.00" }, Soap.Strings(Call("RaportCalosciowy", Okres() + $"<nrFilii>{F}</nrFilii><nr_magazynu>0</nr_magazynu><marzaNaUslugach>true</marzaNaUslugach>")));
        string[] Grupy(string typ) => Soap.Strings(Call("ProductGroupsSalesReport", $"<fromDate>{D}</fromDate><toDate>{D}</toDate><prefixes>{P}</prefixes><branchesIds><int>{F}</int></branchesIds><documentsTypeConstraint>{typ}</documentsTypeConstraint>" +
            "<includeServices>true</includeServices><includeDiscounts>true</includeDiscounts><includeRegenerationArticles>true</includeRegenerationArticles><serviceAgentId>0</serviceAgentId><isSummaryByFiksNumber>false</isSummaryByFiksNumber>" +
            "<groupingType>Prefix</groupingType><contractorTypes><ContractorType>Recipient</ContractorType></contractorTypes><contractorKind>All</contractorKind><filterByStaff>true</filterByStaff>"));
        Assert.Equal(new[] { $"{P}||4.000|33.00|9.00" }, Grupy("All"));
        Assert.Equal(new[] { $"{P}||1.000|8.00|2.00" }, Grupy("Receipts"));
        Assert.Contains(Call("GetCustomerStaff", "").Elements(), e => e.Elements().First().Value == u);
        Assert.Contains($"{fa}|{D}|{S}|25.00|18.00|7.00", Soap.Strings(Call("RaportKosztSprzedazy", Okres("data_od", "data_do") + $"<kontr_id>{K}</kontr_id>")));
        var w = Assert.Single(Soap.Rows(Call("RaportWyprzedazy", $"<kontr_id>{K}</kontr_id>" + Okres("data_od", "data_do"))));
        Assert.Equal(("2.000", "20.00", "6.00"), (w["ilosc"], w["netto"], w["marza"]));
        var l = Assert.Single(Soap.Rows(Call("RaportUtraconaSprzedaz", Okres() + $"<prefiks>{P}</prefiks><kontr_id>{K}</kontr_id>")));
        Assert.Equal(("5.000", "2"), (l["ilosc"], l["razy"]));
        Assert.Equal(new[] { "2.000", "5.000" }, Soap.Rows(Call("ZaladujArtSprzedazDzien", $"<nr_magazynu>{M}</nr_magazynu>" + Okres("data_od", "data_do") +
            "<mm>false</mm><wz>false</wz><sp>true</sp><wzNieprzypisane>true</wzNieprzypisane>")).Select(r => r["ilosc"]).Order());
    }

    [Fact]
    public void Zakupy_i_zwroty()
    {
        var (a1, a2) = (Art(), Art());
        Soap.Sql($"update artykul set regeneracja = 'T' where art_id = {a2}");
        Mag("PZ", $"({a1}, 10, 4), ({a2}, 2, 50)", 2); Mag("WZD", $"({a2}, 1, 50)");
        string Zz(string k, bool reg) => Call("RaportZakupyZwroty", $"<kontr_id>{k}</kontr_id>{Okres("data_od", "data_do")}<regeneracje>{reg.ToString().ToLower()}</regeneracje>").Value;
        Assert.Equal(("140.00|50.00", "100.00|50.00", "0.00|0.00"), (Zz(K, false), Zz(K, true), Zz("-1", false)));
        var z = Assert.Single(Soap.Rows(Call("RaportZestawieniZakupow", $"<kontrIdLista><int>{K}</int></kontrIdLista><prefiks>{P}</prefiks>{Okres()}<manager_id>0</manager_id><iDataZakupu>false</iDataZakupu>" +
            "<iTylkoPodsumowanie>true</iTylkoPodsumowanie><iBezRegeneracji>false</iBezRegeneracji><sumawPln>true</sumawPln><pozkazFADost>false</pozkazFADost><tylkoUslugi>false</tylkoUslugi>")));
        Assert.Equal((S, "12.000", "280.00"), (z["skrot"], z["ilosc"], z["wartosc"]));
    }
}

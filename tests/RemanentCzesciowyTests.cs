using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class RemanentCzesciowyTests
{
    const string Service = "WSRemanent", Ns = "http://inventory-services.example/";

    static XElement Call(string m, string body = "") => Soap.Call(Service, Ns, m, body);
    static string V(string m, string body = "") => Call(m, body)?.Value ?? "";
    static string[] Pole(XElement e, string p) => e.Elements().Select(x => x.Element(XName.Get(p, Ns)).Value).ToArray();

    // filia, magazyn, lokalizacja L, migawka, artykuły p.5 i p.3 (stan 10) w migawce na L (stan 5 i 3, cena 2 i 4): f, m, l, g, a, ra, b, rb
    static int[] Dane(string p, char komis) => Soap.Sql($"with f as (insert into filia (skrot) values ('{p}') returning filia_id), m as (insert into magazyn (nazwa, filia_id) " +
        $"select '{p}', filia_id from f returning nr_mag), l as (insert into lokalizacja (nr_mag, nazwa, komis) select nr_mag, 'L', '{komis}' from m returning lok_id), " +
        $"g as (insert into remanent_migawka (nr_mag) select nr_mag from m returning mig_id), a as (insert into artykul (prefiks, indeks) values ('{p}', '5'), ('{p}', '3') returning art_id, indeks::int s), " +
        "x as (insert into stan_magazynowy (art_id, nr_mag, stan) select art_id, nr_mag, 10 from a, m), r as (insert into remanent_snapshot (mig_id, art_id, nr_mag, stan, cena, lok_id) " +
        "select mig_id, art_id, nr_mag, s, 7 - s, lok_id from a, m, g, l returning rs_id, art_id, stan) select concat_ws(',', filia_id, nr_mag, lok_id, mig_id, " +
        "(select string_agg(art_id || ',' || rs_id, ',' order by stan desc) from r)) from f, m, l, g").Split(',').Select(int.Parse).ToArray();

    [Fact]
    public void CommissionLocationsInventoryIsListed()
    {
        var d = Dane(Soap.Unique("K"), 'T');
        Soap.Sql($"update remanent_snapshot set policzono = 3 where rs_id = {d[7]}");
        Assert.Equal(new[] { "true", "false" }, new[] { d[1], 0 }.Select(m => V("SprawdzCzyRemanentKomisu", $"<nrMagazynu>{m}</nrMagazynu>")));
        Assert.Contains($"{d[2]}|{d[3]}|1", Soap.Strings(Call("ZwrocListeNiezaokoczonychLokKomisowych")));
        Assert.Equal(new[] { $"{d[2]}" }, Pole(Call("GetWarehouseCommissionLocalisationsStatuses", $"<warehouseId>{d[1]}</warehouseId>"), "LocalisationId"));
        Assert.Equal(new[] { "3.000", "" }, Pole(Call("GetCommissionInventoryItems", $"<nrMagazynu>{d[1]}</nrMagazynu>"), "Counted"));
    }

    [Fact]
    public void EndOfYearReportSumsClosedRemanentDocuments()
    {
        var d = Dane(Soap.Unique("E"), 'N');
        foreach (var (k, s, c) in new[] { ("+R", 'Z', 5), ("-R", 'Z', 3), ("+R", 'N', 7) })
            Soap.Sql($"update stan_magazynowy set cena_zak_srednia = 1.5 where nr_mag = {d[1]}; with x as (insert into dokument_magazynowy (rodzaj, data, filia_id, nr_mag, status) " +
                $"values ('{k}', '2019-12-31', {d[0]}, {d[1]}, '{s}') returning dokmag_id) insert into dokmag_pozycja (dokmag_id, art_id, ilosc, cena) select dokmag_id, {d[4]}, 2, {c} from x");
        decimal[] Raport(int y) => Call("ZwrocDaneRaportKonfiguracja", $"<data><Year>{y}</Year><BranchId>{d[0]}</BranchId><WarehouseId>0</WarehouseId></data>").Elements().Select(e => decimal.Parse(e.Value)).ToArray();
        Assert.Equal(new[] { 10m, 6m, 30m, 0m, 0m, 30m }, Raport(2019).Concat(Raport(2018)));
    }

    [Fact]
    public void PartialInventoryIsLockedCountedAndClosedIntoDocuments()
    {
        var p = Soap.Unique("P");
        var d = Dane(p, 'N');
        var W = $"<warehouseId>{d[1]}</warehouseId>";
        string L(string a) => $"<{a}>{d[4]}</{a}><locationID>{d[2]}</locationID>";
        string Skan(int rs, int il) => Soap.Sql($"update remanent_snapshot set policzono = coalesce(policzono, 0) + {il} where rs_id = {rs}; insert into remanent_skan (rs_id, art_id, ilosc) values ({rs}, 0, {il}) returning rskan_id");
        Assert.Equal(new[] { $"{d[7]}", $"{d[5]}" }, Pole(Call("GetAllPositionFromSnapShot", $"<warehouseID>{d[1]}</warehouseID><filia_id>0</filia_id><prefiks_indeks_rem>{p}</prefiks_indeks_rem>"), "Id"));
        Assert.StartsWith($"{d[5]}{d[4]}", V("LockSnapShotForEditing", $"<wareHouseID>{d[1]}</wareHouseID>{L("articleID")}<userID>1</userID>"));
        Assert.Null(Call("LockSnapShotForEditing", $"<wareHouseID>{d[1]}</wareHouseID>{L("articleID")}<userID>2</userID>"));
        Assert.Equal(new[] { "1" }, Pole(Call("GetWarehouseLocalisationsStatuses", W), "Status"));
        Skan(d[5], 6); Skan(d[7], 1);
        var zly = $"<idScan>{Skan(d[5], 1)}</idScan>";
        Assert.Equal("truefalse", V("RemoveScanArticle", zly) + V("RemoveScanArticle", zly));
        Assert.Equal(new[] { "6.000" }, Pole(Call("GetAllScanItems", $"<id>{d[5]}</id><locationID>{d[2]}</locationID>"), "Quantity"));
        Assert.Equal("10true", V("ReleaseTheLock", L("art_id")) + V("ReleaseTheLock", L("art_id")) + V("IsArticleBlockedByPartialInventory", $"<articleId>{d[4]}</articleId>{W}"));
        Call("ClosePartialInventory", $"<c><LocalisationId>{d[2]}</LocalisationId><UserId>1</UserId></c>");
        Assert.Equal("+RZ1.000*2.00,-RZ2.000*4.00|8.000,11.000|0", Soap.Sql($"select (select string_agg(rodzaj || status || ilosc || '*' || cena, ',' order by rodzaj) from dokument_magazynowy join dokmag_pozycja using (dokmag_id) where nr_mag = {d[1]}) " +
            $"|| '|' || (select string_agg(stan::text, ',' order by stan) from stan_magazynowy where nr_mag = {d[1]}) || '|' || (select count(*) from remanent_lokalizacja where lok_id = {d[2]})"));
    }
}

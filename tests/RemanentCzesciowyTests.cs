/*
 * Tests partial, per-location inventory in the WSRemanent service: commission checks, locking,
 * scan removal, releasing and closing into documents. Dane builds a whole fixture in one SQL
 * statement. It creates a branch, a warehouse, one location, a snapshot header and two articles
 * with stock 10, and returns their ids as a flat int array. Zamknij closes a location's inventory,
 * after which the tests check the generated documents and stock.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class RemanentCzesciowyTests
{
    const string Service = "WSRemanent", Ns = "http://inventory-services.example/";

    static XElement Call(string m, string body = "") => Soap.Call(Service, Ns, m, body);
    /// <summary>
    /// A null response becomes an empty string so results can be concatenated.
    /// </summary>
    static string V(string m, string body = "") => Call(m, body)?.Value ?? "";
    /// <summary>
    /// Reads the namespaced child element p from every child of the response.
    /// </summary>
    static string[] Pole(XElement e, string p) => e.Elements().Select(x => x.Element(XName.Get(p, Ns)).Value).ToArray();

    /// <summary>
    /// Articles have indices 5 and 3, their snapshot stan equals the index, and cena is 7 - index
    /// (2 and 4). The result is filia, nr_mag, lok_id and mig_id, then art_id/rs_id pairs by
    /// descending stan. So d[4] and d[5] are index 5, and d[6] and d[7] are index 3.
    /// </summary>
    static int[] Dane(string p, char k) => Soap.Sql($"with f as (insert into filia (skrot) values ('{p}') returning filia_id), m as (insert into magazyn (filia_id) " +
        $"select * from f returning nr_mag), l as (insert into lokalizacja (nr_mag, nazwa, komis) select nr_mag, 'L', '{k}' from m returning lok_id), g as (insert into " +
        $"remanent_migawka (nr_mag) select * from m returning mig_id), a as (insert into artykul (prefiks, indeks) values ('{p}', '5'), ('{p}', '3') returning art_id, indeks::int s), " +
        "x as (insert into stan_magazynowy select art_id, nr_mag, 10 from a, m), r as (insert into remanent_snapshot (mig_id, art_id, nr_mag, stan, cena, lok_id) select mig_id, art_id, nr_mag, " +
        "s, 7 - s, lok_id from a, m, g, l returning rs_id, art_id, stan) select concat_ws(',', filia_id, nr_mag, lok_id, mig_id, (select string_agg(art_id || ',' || rs_id, ',' order by stan desc) from r)) " +
        "from f, m, l, g").Split(',').Select(int.Parse).ToArray();
    static void Zamknij(int l) => Call("ClosePartialInventory", $"<c><LocalisationId>{l}</LocalisationId><UserId>1</UserId></c>");

    [Fact]
    public void CommissionLocationsInventoryIsListed()
    {
        var d = Dane(Soap.Unique("K"), 'T');
        Soap.Sql($"update remanent_snapshot set policzono = 3 where rs_id = {d[7]}");
        // The new warehouse has a commission location, giving true; warehouse 0 gives false.
        Assert.Equal("truefalse", V("SprawdzCzyRemanentKomisu", $"<nrMagazynu>{d[1]}</nrMagazynu>") + V("SprawdzCzyRemanentKomisu", "<nrMagazynu>0</nrMagazynu>"));
        Assert.Contains($"{d[2]}|{d[3]}|1", Soap.Strings(Call("ZwrocListeNiezaokoczonychLokKomisowych")));
        Assert.Equal(new[] { $"{d[2]}" }, Pole(Call("GetWarehouseCommissionLocalisationsStatuses", $"<warehouseId>{d[1]}</warehouseId>"), "LocalisationId"));
        // Only the index-3 row has a count, 3.000; the uncounted row comes back empty.
        Assert.Equal(new[] { "3.000", "" }, Pole(Call("GetCommissionInventoryItems", $"<nrMagazynu>{d[1]}</nrMagazynu>"), "Counted"));
    }

    [Fact]
    public void EndOfYearReportSumsClosedRemanentDocuments()
    {
        var d = Dane(Soap.Unique("E"), 'N');
        // Counts one unit more than the snapshot for both articles, and sets the average purchase
        // price to 2.
        Soap.Sql($"update remanent_snapshot set policzono = stan + 1 where lok_id = {d[2]}; update stan_magazynowy set cena_zak_srednia = 2 where nr_mag = {d[1]}");
        Zamknij(d[2]);
        decimal[] Raport(int y) => Call("ZwrocDaneRaportKonfiguracja", $"<data><Year>{y}</Year><BranchId>{d[0]}</BranchId><WarehouseId>0</WarehouseId></data>").Elements().Select(e => decimal.Parse(e.Value)).ToArray();
        // 6 is the surplus valued at snapshot prices, 1*2 + 1*4. 44 matches 11 units of each
        // article at average price 2, and is also expected for the previous year.
        Assert.Equal(new[] { 6m, 0m, 44m, 0m, 0m, 44m }, Raport(DateTime.Now.Year).Concat(Raport(DateTime.Now.Year - 1)));
        Assert.Null(Soap.Call(Service, Ns, "ZwrocDaneRaportKonfiguracja", "<data/>", null));
    }

    [Fact]
    public void PartialInventoryIsLockedCountedAndClosedIntoDocuments()
    {
        var p = Soap.Unique("P");
        var d = Dane(p, 'N');
        // L puts the index-5 article in element a together with the location.
        string L(string a) => $"<{a}>{d[4]}</{a}><locationID>{d[2]}</locationID>";
        string Lock(int u) => V("LockSnapShotForEditing", $"<wareHouseID>{d[1]}</wareHouseID>{L("articleID")}<userID>{u}</userID>");
        Assert.Equal(new[] { $"{d[7]}", $"{d[5]}" }, Pole(Call("GetAllPositionFromSnapShot", $"<warehouseID>{d[1]}</warehouseID><filia_id>0</filia_id><prefiks_indeks_rem>{p}</prefiks_indeks_rem>"), "Id"));
        // A successful lock returns text starting with the row's rs_id followed by the article id.
        Assert.StartsWith($"{d[5]}{d[4]}", Lock(1));
        // The refused second lock and the first location status together read "1".
        Assert.Equal("1", Lock(2) + Pole(Call("GetWarehouseLocalisationsStatuses", $"<warehouseId>{d[1]}</warehouseId>"), "Status")[0]);
        // Counts become 12 - 2*stan: 2 for index 5 and 6 for index 3. Three scans are added; zly
        // holds the id returned by the insert.
        var zly = $"<idScan>{Soap.Sql($"update remanent_snapshot set policzono = 12 - 2 * stan where lok_id = {d[2]}; insert into remanent_skan (rs_id, art_id, ilosc) values ({d[5]}, 0, 1), ({d[5]}, 0, 1), ({d[7]}, 0, 6) returning rskan_id")}</idScan>";
        // Removing the scan works once; repeating it returns false.
        Assert.Equal("truefalse", V("RemoveScanArticle", zly) + V("RemoveScanArticle", zly));
        Assert.Equal(new[] { "1.000" }, Pole(Call("GetAllScanItems", $"<id>{d[5]}</id><locationID>{d[2]}</locationID>"), "Quantity"));
        // The first release returns 1, the repeated one 0, and the article is still reported as
        // blocked.
        Assert.Equal("10true", V("ReleaseTheLock", L("art_id")) + V("ReleaseTheLock", L("art_id")) + V("IsArticleBlockedByPartialInventory", $"<articleId>{d[4]}</articleId><warehouseId>{d[1]}</warehouseId>"));
        Zamknij(d[2]);
        // Index 3 was counted 6 against 3, so +R is 3 and stock becomes 10 + 3 = 13. Index 5 was
        // counted 2, less the removed scan of 1, against 5, so -R is 4 and stock becomes 6.
        Assert.Equal("+R3.000,-R4.000|6.000,13.000", Soap.Sql($"select (select string_agg(rodzaj || ilosc, ',' order by rodzaj) from dokument_magazynowy join dokmag_pozycja using (dokmag_id) where nr_mag = {d[1]} and status = 'Z') " +
            $"|| '|' || (select string_agg(stan::text, ',' order by stan) from stan_magazynowy where nr_mag = {d[1]})"));
    }
}

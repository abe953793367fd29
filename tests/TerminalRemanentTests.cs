/*
 * Covers the terminal's stock-count calls. Dane builds a warehouse, a location, three articles,
 * stock and two users in one SQL statement. The tests then scan a warehouse snapshot, a
 * consignment location and a partial location inventory, checking the replies and the corrected
 * stock.
 */
using System.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class TerminalRemanentTests
{
    const string Service = "WSTerminal";

    /// <summary>
    /// Joins the text of every child element of the reply with spaces, so a two-part reply reads "a
    /// b".
    /// </summary>
    static string V(string m, params object[] p) => string.Join(" ", Soap.Respond(Service, "http://terminal-service.example/", m, X(p)).Elements().Select(e => e.Value));

    /// <summary>
    /// Indeks runs from 1 to 3 and i is its number. Every article gets stock 10, and only i &lt; 3
    /// get location stock 7 - 3i, so article 1 holds 4 and article 2 holds 1 on L. The split array
    /// holds nr_mag, lok_id, the three art ids, the lowest mag_id and the two user ids, at indexes
    /// 0 to 7.
    /// </summary>
    static string[] Dane(char k, string p) => Soap.Sql($"with m as (insert into magazyn (filia_id) values (1) returning nr_mag), l as (insert into lokalizacja (nr_mag, nazwa, komis) select nr_mag, 'L', '{k}' from m returning lok_id), " +
        $"a as (insert into artykul (prefiks, indeks) select '{p}', x from generate_series(1, 3) x returning art_id, indeks::int i), s as (insert into stan_magazynowy (art_id, nr_mag, stan) select art_id, nr_mag, 10 from a, m returning mag_id), " +
        $"o as (insert into artykul_lokalizacja (art_id, lok_id, stan) select art_id, lok_id, 7 - 3 * i from a, l where i < 3), u as (insert into uzytkownik (login) values ('{p}1'), ('{p}2') returning uzyt_id) " +
        "select concat_ws(',', nr_mag, lok_id, (select string_agg(art_id || '', ',' order by i) from a), (select min(mag_id) from s), (select string_agg(uzyt_id || '', ',' order by uzyt_id) from u)) from m, l").Split(',');

    [Fact]
    public void WarehouseSnapshotIsFilledFromALocationAndScanned()
    {
        var d = Dane('N', Soap.Unique("T"));
        Soap.Sql($"insert into remanent_migawka (nr_mag) values ({d[0]})");
        object[] w = { "nrMagazynu", d[0], "lokalizacjaId", d[1], "uzytId", d[6], "filiaId", 1 };
        string S(int a, int q) => V("ZapiszSkanWMigawce", "artId", d[a], "ilosc", q, "nrMagazynu", d[0], "uzytmagId", d[6]);
        // Two articles enter the snapshot. Article 3 scans as 0 until it is added to the location
        // and snapshot, and after that each scan gives 1.
        Assert.Equal("2 0 1 1 1", string.Join(" ", V("DodajArtykulyDoMigawkiCzytnik", w), S(4, 1), V("DodajArtDoLokalizacjiIdoMigawkiCzytnik", ["artId", d[4], "magId", 0, .. w]), S(4, 1), S(2, 5)));
        // Article 1 counted 5, unscanned article 2 stays null, and article 3 keeps only its later
        // scan of 1.
        Assert.Equal("5.000,-,1.000", Soap.Sql($"select string_agg(coalesce(policzono || '', '-'), ',' order by art_id) from remanent_snapshot where nr_mag = {d[0]}"));
    }

    [Fact]
    public void ConsignmentLocationIsCountedAndFinished()
    {
        var p = Soap.Unique("T");
        var d = Dane('T', p);
        object[] w = { "nrMagazynu", d[0], "lokalizacjaId", d[1] };
        string M(int u) => V("ZapiszMigawkeStanuLokalizacjiKomisowej", ["uzytId", d[u], .. w]);
        string S(int q) => V("ZapiszSkanRemKomisu", ["artId", d[2], "magId", 0, "ilosc", q, "uzytId", d[6], .. w]);
        // The second user is refused with the first user's login. Scanning 3 and then 2 exceeds
        // the 4.000 that article 1 holds on L. After LiczOdNowaKomisArt restarts the count, only
        // the scan of 1 counts.
        Assert.Equal("Utworzona |Zablokowana " + p + "1|Zapisano 4.000 |Nadwyzka 4.000 |true|Zapisano 4.000 |true", string.Join("|", M(6), M(7), S(3), S(2),
            V("LiczOdNowaKomisArt", "magId", d[5], "lokalizacjaId", d[1]), S(1), V("ZakonczLiczenieLokalizacjiKomisowej", "lokalizcjaId", d[1], "uzytId", d[6])));
        Assert.Equal(["1.000", "0.000"], Soap.Call("WSRemanent", "http://inventory-services.example/", "GetCommissionInventoryItems", $"<nrMagazynu>{d[0]}</nrMagazynu>").Descendants().Where(e => e.Name.LocalName == "Counted").Select(e => e.Value));
    }

    [Fact]
    public void PartialInventoryOfALocationEndsInDocuments()
    {
        var d = Dane('N', Soap.Unique("T"));
        object[] u = { "userId", d[6], "localisationId", d[1] };
        string S(int a, int q, int k = 6) => V("ScanArticlePartialInventory", "localisationId", d[1], "articleId", d[a], "qty", q, "userId", d[k]);
        Assert.Equal("||1|3|2|1|5.000", string.Join("|", V("CheckIfCanBeStartedPartialInventory", u), V("BeginPartialInventory", u), S(2, 5), S(3, 1, 7), S(4, 1),
            V("AddNewArticleToLocalisationPartialInventory", ["artId", d[4], "warehouseId", d[0], .. u]), V("GetAmountOfArticlePartialInventory", "artId", d[2], "localizationId", d[1], "userId", d[6])));
        V("ResetScanPartialInventory", u);
        // After the reset both scans save again, and article 1's count restarts at 6 instead of
        // adding to 5.
        Assert.Equal("1 1", S(2, 6) + " " + S(4, 2));
        V("FinishLocalizationPartialInventory", "userId", d[6], "localizationId", d[1]);
        // Article 1 counted 6 against 4 and article 3 counted 2 against 0, so both rise by 2, and
        // the single distinct document row reads +R2.000. Uncounted article 2 keeps 1 on the
        // location and 10 in the warehouse, while the others reach 12.
        Assert.Equal("+R2.000|10.000,12.000,12.000|1.000,2.000,6.000", Soap.Sql($"select (select distinct rodzaj || ilosc from dokument_magazynowy join dokmag_pozycja using (dokmag_id) where nr_mag = {d[0]}) || '|' || string_agg(stan || '', ',' order by stan) " +
            $"|| (select '|' || string_agg(stan || '', ',' order by stan) from artykul_lokalizacja where lok_id = {d[1]}) from stan_magazynowy where nr_mag = {d[0]}"));
    }
}

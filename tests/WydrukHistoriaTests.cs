/*
 * Tests the print queue service and the record and article history service. Kolejka creates a new
 * branch and queue entries on a random day between 1990 and about 2014, which makes it unlikely
 * that other rows share that day. The history tests write audit rows directly, or cause them
 * through article and stock changes, and then read them back through WSHistoria.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class WydrukHistoriaTests
{
    const string Druk = "WSKontrolaWydruku", DrukNs = "http://parts-distributor.example/", HistNs = "http://selrotro.pl/";

    static XElement Wydruk(string method, string body) => Soap.Call(Druk, DrukNs, method, body);
    static XElement Historia(string method, string body) => Soap.Call("WSHistoria", HistNs, method, body);
    static XElement Art(string method, string body) => Soap.Call("WSArtykul", "http://services.example/", method, body);
    /// <summary>
    /// Sends the same midnight for both bounds, which still returns entries logged at 10:00 that
    /// day.
    /// </summary>
    static string Dni(string d) => $"<dataOd>{d}T00:00:00</dataOd><dataDo>{d}T00:00:00</dataDo>";
    static string[] Pole(XElement tabela, string pole = "druk_id") => Soap.Rows(tabela).Select(r => r[pole]).ToArray();
    /// <summary>
    /// Joins the named child values of each list element with spaces, producing one string per
    /// element.
    /// </summary>
    static string[] Pola(XElement lista, params string[] pola) => lista.Elements().Select(e => string.Join(" ", pola.Select(n => e.Element(XName.Get(n, HistNs)).Value))).ToArray();

    static (string dzien, int filia, int[] ids) Kolejka(params string[] rodzajStatus)
    {
        var dzien = new DateTime(1990, 1, 1).AddDays(Random.Shared.Next(9000)).ToString("yyyy-MM-dd");
        int filia = Id($"insert into filia (skrot) values ('{Soap.Unique("D")}') returning filia_id");
        // Turns rodzaj:status into two SQL values by replacing the colon; for example, FA:W
        // becomes 'FA', 'W'.
        return (dzien, filia, rodzajStatus.Select(rs => Id($"insert into kolejka_wydruku (rodzaj, status, filia_id, czas) " +
            $"values ('{rs.Replace(":", "', '")}', {filia}, '{dzien} 10:00') returning druk_id")).ToArray());
    }

    [Fact]
    public void PrintLogIsBrowsedByDaysAndInIdWindowsByDocumentRights()
    {
        var (d, filia, ids) = Kolejka("FA:W", "WZ:W", "KP:N");
        // All of the day's entries come back in id order, whatever their status.
        Assert.Equal(ids.Select(i => $"{i}"), Pole(Wydruk("ZwrocLogiWydruku", Dni(d))));
        string MinMax(string dzien) => string.Join(" ", Soap.Strings(Soap.Respond(Druk, DrukNs, "ZwrocMinMaxID", Dni(dzien))));
        // A day with entries gives true with the lowest and highest id; an empty day gives false
        // -1 -1.
        Assert.Equal(($"true {ids[0]} {ids[2]}", "false -1 -1"), (MinMax(d), MinMax("1900-01-01")));
        // In the id window ids[1]..ids[2] with rights FA,KP, the WZ entry is excluded, which
        // leaves only KP.
        Assert.Equal(new[] { $"{ids[2]}" }, Pole(Wydruk("PobierzDaneFragment",
            $"<Min_ID>{ids[1]}</Min_ID><Max_ID>{ids[2]}</Max_ID><PrawoDoDok>FA,KP</PrawoDoDok>{Dni(d)}<filiaId>{filia}</filiaId>")));
    }

    [Fact]
    public void PrintErrorsAreListedAndRequestsReprintedRemovedOrMovedByClientSql()
    {
        var (d, filia, ids) = Kolejka("FA:B", "WZ:P", "KP:N", "FA:W");
        string Bledy(string co) => string.Join(",", Pole(Wydruk("ZwrocBledyWydruku", $"{Dni(d)}<coPobrac>{co}</coPobrac><filiaId>{filia}</filiaId>")));
        // BledneDrukowanie returns only the B entry, Wszystko returns every entry except the W
        // one, and an unknown choice returns none.
        Assert.Equal(new[] { $"{ids[0]}", $"{ids[0]},{ids[1]},{ids[2]}", "" }, new[] { "BledneDrukowanie", "Wszystko", "Cokolwiek" }.Select(Bledy));
        Wydruk("PonownieDrukuj", $"<druk_id>{ids[0]}</druk_id><uzyt_id>7</uzyt_id><status>N</status><drukarka>HP2</drukarka>");
        Wydruk("UsunZKolejki", $"<druk_id>{ids[2]}</druk_id><uzyt_id>8</uzyt_id>");
        Wydruk("PrzeniesDoDruku", $"<sql>update kolejka_wydruku set status = 'N' where druk_id = {ids[3]}</sql><uzyt_id>9</uzyt_id>");
        // Reprinting set the first entry to N with printer HP2, the removed entry is gone, and the
        // client's SQL moved the last entry to N, giving NHP2,P,N.
        Assert.Equal("NHP2,P,N", Soap.Sql($"select string_agg(status || coalesce(drukarka, ''), ',' order by druk_id) from kolejka_wydruku where filia_id = {filia}"));
    }

    [Fact]
    public void RecordHistoryIsListedByChangeAndFieldFromTheAuditedTablesOnly()
    {
        int k = Id($"insert into kontrahent (skrot) values ('{Soap.Unique("H")}') returning kontr_id");
        Soap.Sql($"insert into kontrahent_hist (kontr_id, data, kolumna, wartosc_stara, wartosc_nowa) values ({k}, '2024-01-01', 'nip', '1', '2'), " +
            $"({k}, '2024-01-01', 'nazwa', 'A', 'B'), ({k}, '2024-02-01', 'uwagi', null, 'x')");
        var klucz = $"<nr_tabeli>1</nr_tabeli><klucz>{k}</klucz>";
        // Changes with the same timestamp form one entry listing their columns, so nazwa and nip
        // are grouped while uwagi stands alone.
        Assert.Equal(new[] { "nazwa, nip", "uwagi" }, Pole(Historia("ZaladujHistorie", klucz), "kolumny"));
        Assert.Equal(new[] { "B", "2", "x" }, Pole(Historia("ZaladujHistoriaSzczegoly", klucz + "<h_tabela>kontrahent_hist</h_tabela>"), "wartosc_nowa"));
        // An unknown table number yields no element at all.
        Assert.Null(Historia("ZaladujHistorie", $"<nr_tabeli>999</nr_tabeli><klucz>{k}</klucz>"));
    }

    [Fact]
    public void ArticleHistoryShowsLocationChangesAndStockChangesPerWarehouse()
    {
        var p = Soap.Unique("A");
        int a = Id($"insert into artykul (prefiks, indeks) values ('{p}', '1') returning art_id");
        int mag = Id($"insert into magazyn (nazwa) values ('{p}') returning nr_mag"), lok = Id($"insert into lokalizacja (nr_mag, nazwa) values ({mag}, '{p}') returning lok_id");
        Soap.Sql($"insert into artykul_lokalizacja (art_id, lok_id, stan) values ({a}, {lok}, 4)");
        Art("ResetTotalState", $"<locationID>{lok}</locationID><userID>5</userID>");
        Art("RemoveArticlesFromLocation", $"<locationID>{lok}</locationID><userID>6</userID>");
        // Each operation writes a location history row with an operation letter, a stock figure
        // and a user: first Z 4.000 by user 5, then U 0.000 by user 6.
        Assert.Equal(new[] { $"{p} Z 4.000 5", $"{p} U 0.000 6" }, Pola(Historia("ListOfArticleHistory", $"<artId>{a}</artId>"), "Location", "Operation", "Stock", "UserId"));
        Soap.Sql($"insert into stan_magazynowy values ({a}, {mag}, 5), ({a}, 1, 1)");
        Soap.Sql($"update stan_magazynowy set stan = 3 where art_id = {a}");
        // Only the chosen warehouse is listed: the insert from 0 to 5 and the update from 5 to 3.
        // The row in warehouse 1 is left out.
        Assert.Equal(new[] { "0.000 5.000", "5.000 3.000" }, Pola(Historia("ListOfArticleCountHistory", $"<artId>{a}</artId><magazynId>{mag}</magazynId>"), "StockBefore", "StockAfter"));
    }
}

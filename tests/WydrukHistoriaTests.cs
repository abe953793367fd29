using System;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class WydrukHistoriaTests
{
    const string Druk = "WSKontrolaWydruku", DrukNs = "http://parts-distributor.example/", Hist = "WSHistoria", HistNs = "http://selrotro.pl/";

    static XElement Wydruk(string method, string body = "") => Soap.Call(Druk, DrukNs, method, body);
    static XElement Historia(string method, string body = "") => Soap.Call(Hist, HistNs, method, body);
    static XElement Art(string method, string body) => Soap.Call("WSArtykul", "http://services.example/", method, body);
    static int Id(string sql) => int.Parse(Soap.Sql(sql));
    static string Dni(string d) => $"<dataOd>{d}T00:00:00</dataOd><dataDo>{d}T00:00:00</dataDo>";
    static string[] Pole(XElement tabela, string pole) => Soap.Rows(tabela).Select(r => r[pole]).ToArray();
    static string[] Pola(XElement lista, params string[] pola) => lista.Elements().Select(e => string.Join(" ", pola.Select(n => e.Element(XName.Get(n, HistNs)).Value))).ToArray();

    /// <summary>A random day with a new branch and print requests of the given kinds and statuses; their druk_ids.</summary>
    static (string dzien, int filia, int[] ids) Kolejka(params string[] rodzajStatus)
    {
        var dzien = new DateTime(1990, 1, 1).AddDays(Random.Shared.Next(9000)).ToString("yyyy-MM-dd");
        int filia = Id($"insert into filia (skrot) values ('{Soap.Unique("D")}') returning filia_id");
        return (dzien, filia, rodzajStatus.Select(rs => Id($"insert into kolejka_wydruku (rodzaj, status, filia_id, czas) " +
            $"values ('{rs.Split(':')[0]}', '{rs.Split(':')[1]}', {filia}, '{dzien} 10:00') returning druk_id")).ToArray());
    }

    [Fact]
    public void PrintLogIsBrowsedByDaysAndInIdWindowsByDocumentRights()
    {
        var (d, filia, ids) = Kolejka("FA:W", "WZ:W", "KP:N");
        Assert.Equal(ids.Select(i => i.ToString()), Pole(Wydruk("ZwrocLogiWydruku", Dni(d)), "druk_id"));
        var mm = Soap.Respond(Druk, DrukNs, "ZwrocMinMaxID", Dni(d));
        Assert.Equal(new[] { "true", ids[0].ToString(), ids[2].ToString() }, mm.Elements().Select(e => e.Value));
        Assert.Equal(new[] { "false", "-1", "-1" }, Soap.Respond(Druk, DrukNs, "ZwrocMinMaxID", Dni("1900-01-01")).Elements().Select(e => e.Value));
        string Fragment(int od, int doId) => string.Join(",", Pole(Wydruk("PobierzDaneFragment",
            $"<Min_ID>{od}</Min_ID><Max_ID>{doId}</Max_ID><PrawoDoDok>FA,KP</PrawoDoDok>{Dni(d)}<filiaId>{filia}</filiaId>"), "druk_id"));
        Assert.Equal($"{ids[0]},{ids[2]}", Fragment(ids[0], ids[2]));
        Assert.Equal($"{ids[2]}", Fragment(ids[1], ids[2]));
    }

    [Fact]
    public void PrintErrorsAreListedAndRequestsReprintedRemovedOrMovedByClientSql()
    {
        var (d, filia, ids) = Kolejka("FA:B", "WZ:P", "KP:N", "FA:W");
        string Bledy(string co) => string.Join(",", Pole(Wydruk("ZwrocBledyWydruku", $"{Dni(d)}<coPobrac>{co}</coPobrac><filiaId>{filia}</filiaId>"), "druk_id"));
        Assert.Equal(new[] { $"{ids[0]}", $"{ids[1]}", $"{ids[0]},{ids[1]},{ids[2]}", "" },
            new[] { "BledneDrukowanie", "BledyPrinterow", "Wszystko", "Cokolwiek" }.Select(Bledy));
        Wydruk("PonownieDrukuj", $"<druk_id>{ids[0]}</druk_id><uzyt_id>7</uzyt_id><status>N</status><czyLogowac>true</czyLogowac><drukarka>HP2</drukarka>");
        Wydruk("PonownieDrukuj", $"<druk_id>{ids[1]}</druk_id><uzyt_id>7</uzyt_id><status>N</status><czyLogowac>false</czyLogowac><drukarka>HP3</drukarka>");
        Wydruk("UsunZKolejki", $"<druk_id>{ids[2]}</druk_id><uzyt_id>8</uzyt_id>");
        Wydruk("PrzeniesDoDruku", $"<sql>update kolejka_wydruku set status = 'N' where druk_id = {ids[3]}</sql><uzyt_id>9</uzyt_id>");
        Assert.Equal("NHP2,NHP3,N", Soap.Sql($"select string_agg(status || coalesce(drukarka, ''), ',' order by druk_id) from kolejka_wydruku where filia_id = {filia}"));
        Assert.Equal("7P,8U,9S", Soap.Sql($"select string_agg(uzyt_id || operacja, ',' order by czas) from kolejka_wydruku_zmiana " +
            $"where druk_id = any(array[{string.Join(",", ids)}]) or opis like '%= {ids[3]}'"));
    }

    [Fact]
    public void RecordHistoryIsListedByChangeAndFieldFromTheAuditedTablesOnly()
    {
        int k = Id($"insert into kontrahent (skrot) values ('{Soap.Unique("H")}') returning kontr_id");
        Soap.Sql($"insert into kontrahent_hist (kontr_id, data, kolumna, wartosc_stara, wartosc_nowa) values ({k}, '2024-01-01', 'nip', '1', '2'), " +
            $"({k}, '2024-01-01', 'nazwa', 'A', 'B'), ({k}, '2024-02-01', 'uwagi', null, 'x')");
        Assert.Contains("1|kontrahent|kontrahent_hist", Soap.Strings(Historia("ZaladujSlownikHistoriaTabele")));
        Assert.Equal(new[] { "nazwa, nip", "uwagi" }, Pole(Historia("ZaladujHistorie", $"<nr_tabeli>1</nr_tabeli><klucz>{k}</klucz>"), "kolumny"));
        string Szczegoly(string h) => $"<nr_tabeli>1</nr_tabeli><klucz>{k}</klucz><h_tabela>{h}</h_tabela>";
        Assert.Equal(new[] { "B", "2", "x" }, Pole(Historia("ZaladujHistoriaSzczegoly", Szczegoly("kontrahent_hist")), "wartosc_nowa"));
        Assert.Null(Historia("ZaladujHistoriaSzczegoly", Szczegoly("uzytkownik")));
        Assert.Null(Historia("ZaladujHistorie", $"<nr_tabeli>999</nr_tabeli><klucz>{k}</klucz>"));
    }

    [Fact]
    public void ArticleHistoryShowsLocationChangesAndStockChangesPerWarehouse()
    {
        var p = Soap.Unique("A");
        int a = Id($"insert into artykul (prefiks, indeks) values ('{p}', '1') returning art_id");
        int mag = Id($"insert into magazyn (nazwa) values ('{p}') returning nr_mag"), inny = Id($"insert into magazyn (nazwa) values ('{p}') returning nr_mag");
        int lok = Id($"insert into lokalizacja (nr_mag, nazwa) values ({mag}, '{p}') returning lok_id");
        Soap.Sql($"insert into artykul_lokalizacja (art_id, lok_id, stan) values ({a}, {lok}, 4)");
        Art("ResetTotalState", $"<locationID>{lok}</locationID><userID>5</userID><komis_domyslna>false</komis_domyslna>");
        Art("RemoveArticlesFromLocation", $"<locationID>{lok}</locationID><userID>6</userID><onlyZeroAndNotDefaultLocations>false</onlyZeroAndNotDefaultLocations>");
        Assert.Equal(new[] { $"{p} Z 4.000 5", $"{p} U 0.000 6" },
            Pola(Historia("ListOfArticleHistory", $"<artId>{a}</artId>"), "Location", "Operation", "Stock", "UserId"));
        Soap.Sql($"insert into stan_magazynowy values ({a}, {mag}, 5), ({a}, {inny}, 1)");
        Soap.Sql($"update stan_magazynowy set stan = stan - 2 where art_id = {a} and nr_mag = {mag}");
        Soap.Sql($"update stan_magazynowy set stan = 3 where art_id = {a}");
        Assert.Equal(new[] { "0.000 5.000", "5.000 3.000" },
            Pola(Historia("ListOfArticleCountHistory", $"<artId>{a}</artId><magazynId>{mag}</magazynId>"), "StockBefore", "StockAfter"));
    }
}

/*
 * Drives the warehouse service's location methods against a live database. Each test seeds its own
 * warehouse, articles and stock rows with SQL under a unique prefix, calls the SOAP methods and
 * checks the returned XML. Listed rows are compared as pipe-joined strings, so field order and
 * decimal formatting are part of each assertion.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class MagazynLokalizacjeTests
{
    const string Service = "WSMagazyn", Ns = "http://warehouse-service.example/";

    static XElement Call(string method, string body = "") => Soap.Call(Service, Ns, method, body);
    static string Value(string method, string body = "") => Call(method, body).Value;
    /// <summary>
    /// Reads the named child, in the service namespace, of every element of a list result; an
    /// element without that child makes the lookup throw rather than yield an empty value.
    /// </summary>
    static string[] Pole(XElement lista, string pole) => lista.Elements().Select(e => e.Element(XName.Get(pole, Ns)).Value).ToArray();
    static int Art(string p, string indeks) => Id($"insert into artykul (prefiks, indeks) values ('{p}', '{indeks}') returning art_id");

    [Fact]
    public void LocationsAreSavedImportedUpdatedListedAndDeleted()
    {
        var p = Soap.Unique("W");
        int mag = Id($"insert into magazyn (nazwa) values ('{p}') returning nr_mag");
        const string F = "<komis>N</komis><lada>T</lada><zwroty>N</zwroty><komisTemp>N</komisTemp>";
        // Saving returns the new location key, or 0 when the warehouse already has a location of
        // that name, as the second save of "A" shows.
        int Zapisz(string nazwa) => int.Parse(Value("ZapiszLokalizacje", $"<kolejnosc>2</kolejnosc><nazwa>{nazwa}</nazwa><opis>o</opis><nrMagazynu>{mag}</nrMagazynu>{F}<komisZwrot>N</komisZwrot>"));
        // Importing reuses an existing name: a second import of "C" returns the same key c instead
        // of adding a row.
        int Import() => int.Parse(Value("ZapiszLokalizacjeImport", $"<nazwa>C</nazwa><nrMagazynu>{mag}</nrMagazynu><generujKodKreskowy>true</generujKodKreskowy>"));
        int a = Zapisz("A"), b = Zapisz("B"), c = Import();
        Assert.Equal(new[] { 0, c }, new[] { Zapisz("A"), Import() });
        Call("AktualizujLokalizacje", $"<lokalizacjaId>{b}</lokalizacjaId><kolejnosc>1</kolejnosc><nazwa>B2</nazwa><opis>o</opis><kodKreskowy>K</kodKreskowy>{F}<zwrotTymcz>T</zwrotTymcz>");
        // Rows come ordered by kolejnosc: the imported C (0), the updated B2 (1), then A (2); the
        // import has no description and gets the generated barcode "L" followed by its key.
        Assert.Equal(new[] { $"{c}|0|C||L{c}|N|N|N|N|N", $"{b}|1|B2|o|K|N|T|N|N|T", $"{a}|2|A|o||N|T|N|N|N" }, Soap.Strings(Call("ZwrocLokalizacjeMagazynowe", $"<nrMagazynu>{mag}</nrMagazynu>")));
        Soap.Sql($"insert into artykul_lokalizacja (art_id, lok_id) values ({Art(p, "1")}, {a})");
        // Deleting is refused with false while an article is linked to the location (a) and
        // succeeds for the unlinked import (c).
        Assert.Equal(new[] { "false", "true" }, new[] { a, c }.Select(l => Value("UsunLokalizacje", $"<lokalizacjaId>{l}</lokalizacjaId>")));
    }

    [Fact]
    public void ArticlesArePutOnLocationsGivenStockAndDefaultAndTakenOff()
    {
        var p = Soap.Unique("A");
        int mag = Id($"insert into magazyn (nazwa) values ('{p}') returning nr_mag"), a = Art(p, "1");
        int l = Id($"insert into lokalizacja (nr_mag, nazwa, lada) values ({mag}, 'L', 'T') returning lok_id"), r = Id($"insert into lokalizacja (nr_mag, nazwa) values ({mag}, 'R') returning lok_id");
        int m = Id($"insert into stan_magazynowy (art_id, nr_mag, stan) values ({a}, {mag}, 6) returning mag_id");
        string Lok(string metoda, int lok, string reszta = "") => Call(metoda, $"<magId>{m}</magId><lokalizacjaId>{lok}</lokalizacjaId>" + reszta)?.Value;
        string Dodaj(int lok) => Lok("DodajLokalizacjaDoArtykulu", lok, $"<artId>{a}</artId><stanLokalizacji>2</stanLokalizacji><userId>7</userId>");
        // Linking the same stock row to r a second time returns false, so each article-location
        // pair exists once.
        Assert.Equal(new[] { "true", "true", "false" }, new[] { Dodaj(l), Dodaj(r), Dodaj(r) });
        Lok("UstawLokalizacjeJakoDomyslna", l, "<userId>7</userId>");
        Lok("ZapiszNowyStanLokalizacji", r, "<stan>4</stan><userId>7</userId>");
        // Each location keeps its own quantity: l the 2 given when linked, r the 4 set afterwards.
        Assert.Equal(new[] { $"{l}|L|2.000|T|N", $"{r}|R|4.000|N|N" }, Soap.Strings(Call("ZwrocLokalizacjeArtykulu", $"<magId>{m}</magId>")));
        // The counter stock is l's 2, since l was created with lada 'T', and that counter location
        // is also the default.
        Assert.Equal(new[] { "2.000", "true" }, new[] { "ZwrocStanNaLadzie", "SprawdzCzyLadaDomyslna" }.Select(x => Value(x, $"<art_id>{a}</art_id><nr_magazynu>{mag}</nr_magazynu>")));
        Assert.Equal(new[] { "true", "false" }, new[] { 1, 2 }.Select(_ => Lok("UsunPowiazanieZLokalizacja", r)));
        // History ordered by time holds one letter per change: two adds, a stock change and a
        // removal; the rejected duplicate add and the default change leave no entry.
        Assert.Equal("DDSU", Soap.Sql($"select string_agg(operacja, '' order by czas) from lokalizacja_hist where art_id = {a}"));
    }

    [Fact]
    public void StockThatDiffersFromItsLocationsOrHasNoLocationIsListed()
    {
        var p = Soap.Unique("S");
        int filia = Id($"insert into filia (skrot) values ('{p}') returning filia_id"), mag = Id($"insert into magazyn (filia_id, nazwa) values ({filia}, '{p}') returning nr_mag");
        int a = Art(p, "1"), b = Art(p, "2"), c = Art(p, "3"), d = Art(p, "4"), lok = Id($"insert into lokalizacja (nr_mag, nazwa) values ({mag}, 'L') returning lok_id");
        Soap.Sql($"insert into stan_magazynowy (art_id, nr_mag, stan) values ({a}, {mag}, 5), ({b}, {mag}, 5), ({c}, {mag}, 2), ({d}, {mag}, 0)");
        Soap.Sql($"insert into artykul_lokalizacja (art_id, lok_id, stan) values ({a}, {lok}, 5), ({b}, {lok}, 3)");
        XElement[] Wyniki(int f) => new[] { Call("GetInconsitedWarehouseDataBasedOnWarehouse", $"<warehouse>{p}</warehouse><branchId>{f}</branchId>"),
            Call("GetInconsitedWarehouseDataBasedOnLocalisations", Ints("localisations", lok) + $"<branchId>{f}</branchId>"),
            Call("GetAllArticlesWithoutLocalisations", $"<selectedBranch>{f}</selectedBranch><selectedWarehouse>{p}</selectedWarehouse>") };
        // a matches its location (5 and 5), b differs (5 against 3), c has stock 2 and no
        // location, and d, with zero stock and no location, is left out.
        Assert.Equal(new[] { $"{b}", $"{b}", $"{c}" }, Wyniki(filia).Select(w => string.Join(",", Pole(w, "ArticleId"))));
        Assert.Equal(new[] { "5.000|3.000", "2.000|0" }, Wyniki(filia).Skip(1).Select(w => Pole(w, "WarehouseStock")[0] + "|" + Pole(w, "LocalisationStock")[0]));
        // A branch id no row belongs to yields empty lists from all three methods, so each one
        // filters by branch.
        Assert.All(Wyniki(filia + 1000000), w => Assert.Empty(w.Elements()));
    }
}

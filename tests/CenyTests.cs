/*
 * Tests WSCeny currency rates, VAT rates, retail repricing and margin groups, plus WSRotacja
 * rotation and WSMCOnlineCennik price lists. Each test seeds currencies, articles, stock or
 * documents with SQL, then checks the SOAP replies or table contents. Random currency symbols and
 * unique prefixes keep these rows apart from other runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class CenyTests
{
    const string Ns = "http://uslugi.example/";

    static XElement Call(string method, string body = "") => Soap.Call("WSCeny", Ns, method, body);
    static string Value(string method, string body = "") => Call(method, body).Value;
    /// <summary>
    /// The new currency number is one above the current maximum; mp fills nr_waluty_mp and is null
    /// by default.
    /// </summary>
    static string Waluta(string s, string kurs, string mp = "null") =>
        Sql($"insert into waluta (nr_waluty, symbol, kurs, nr_waluty_mp) select max(nr_waluty) + 1, '{s}', {kurs}, {mp} from waluta returning nr_waluty");
    /// <summary>
    /// Three random capital letters.
    /// </summary>
    static string Symbol() => new string(Enumerable.Range(0, 3).Select(_ => (char)('A' + Random.Shared.Next(26))).ToArray());
    static string Art(string p, string i, int cena = 1) => Sql($"insert into artykul (prefiks, indeks, nazwa, cena_zbytu) values ('{p}', '{i}', 'Art {i}', {cena}) returning art_id");

    [Fact]
    public void RatesForADateComeFromTheTablesOfEachKindValidThen()
    {
        string s = Symbol(), nr = Waluta(s, "3.5");
        foreach (var (od, kurs) in new[] { ("1990-01-01", 4.1), ("1990-02-01", 4.2) })
            Soap.Sql($"with t as (insert into tabela_kursow (rodzaj, numer, data_obowiazywania, data_publikacji) values ('E', '{Soap.Unique("T")}', '{od}', '{od}') returning id_tabeli) " +
                $"insert into kurs_waluty select id_tabeli, {nr}, {kurs} from t");
        string Kurs(string data) => Soap.Strings(Call("ZwrocKursyExportoweDlaWaluty", $"<data>{data}T00:00:00</data>")).Single(w => w.StartsWith(nr + "|"));
        // Jan 31 falls in the January table and Feb 1 already in the February one, while a date
        // before both gives the currency's own rate 3.5; rates come back with four decimals.
        Assert.Equal(new[] { "4.1", "4.2", "3.5" }.Select(k => $"{nr}|{s}|{k}000"), new[] { Kurs("1990-01-31"), Kurs("1990-02-01"), Kurs("1989-12-31") });
    }

    [Fact]
    public void VatRatesAreAddedEditedAndHaveOneDefault()
    {
        string o1 = Soap.Unique("V"), o2 = Soap.Unique("V");
        string Zapisz(string d, string o, int procent) => Value("ZapiszStawkeVat",
            X("domyslna", d, "aktywna", "N", "oznaczenie", o, "procent", procent, "fisk_char", "A", "fisk_int", 1));
        // A save with an oznaczenie that already exists is refused.
        Assert.Equal(new[] { "true", "true", "false" }, new[] { Zapisz("T", o1, 7), Zapisz("T", o2, 12), Zapisz("N", o1, 9) });
        var rows = Soap.Rows(Call("ZaladujTabeleStawkiVAT"));
        // The later default save moves the default flag, so o1 ends as N.
        Assert.Equal(new[] { $"7|N|A|1", "12|T|A|1" }, new[] { o1, o2 }.Select(o => rows.Single(r => r.GetValueOrDefault("oznaczenie") == o))
            .Select(r => string.Join("|", r["procent"], r["domyslna"], r["fisk_char"], r["fisk_int"])));
        Assert.Single(rows, r => r["domyslna"] == "T");
        // Puts the default back on rate 1, because the saves above moved it onto a test row.
        Soap.Sql("update stawka_vat set domyslna = case when nr_stawki = 1 then 'T' else 'N' end");
    }

    [Fact]
    public void RetailPricesBecomeTheChosenPurchasePricePlusAPercent()
    {
        var p = Soap.Unique("C");
        string mag = Sql($"insert into magazyn (nazwa) values ('{p}') returning nr_mag"), a = Art(p, "1"), b = Art(p, "2"), c = Art(p, "3");
        Soap.Sql($"insert into stan_magazynowy (art_id, nr_mag, stan, cena_zak_ostatnia) values ({a}, {mag}, 5, 80), ({b}, {mag}, 2, 20), ({c}, {mag}, 0, 30)");
        string Zmien(string pref) => Value("ModyfikacjaCenDetalicznych", X("nr_grupy", 0, "prefiks", pref, "ktora_cena_zak", 2, "procent", 10, "uzyt_id", 7,
            "nr_magazynu", mag, "parametr", 1, "bezREG", "false"));
        // A prefix with no articles answers false.
        Assert.Equal("true false", Zmien(p) + " " + Zmien(p + "X"));
        // At 10 percent, 80 becomes 88.00 and 20 becomes 22.00, both marked with user 7; c, with
        // stock 0, keeps 1.00 and no user.
        Assert.Equal("88.00:7 22.00:7 1.00:0", Soap.Sql($"select string_agg(cena_zbytu || ':' || coalesce(zmienil, 0), ' ' order by indeks) from artykul where prefiks = '{p}'"));
    }

    [Fact]
    public void GroupsWithoutMarginControlLackAContractorMinimumMargin()
    {
        var k = Sql($"insert into kontrahent (skrot) values ('{Soap.Unique("M")}') returning kontr_id");
        Soap.Sql($"insert into kontrahent_rabat (kontr_id, baza, rabat, min_marza) values ({k}, 1, 5, 10), ({k}, 3, 5, null)");
        Soap.Sql($"insert into kontrahent_grupa_rabatowa (kontr_id, nr_grupy, id_podgrupy, min_marza) values ({k}, 2, 1, 4)");
        var grupy = Soap.Strings(Call("ZaladujGrupyBezKontroliMarzy", $"<kontr_id>{k}</kontr_id>"));
        // Only group 3, whose contractor discount has no minimum margin, is listed; group 1 has a
        // minimum margin directly and group 2 has one through its subgroup.
        Assert.Equal(new[] { false, false, true }, new[] { "1", "2", "3" }.Select(grupy.Contains));
    }

    [Fact]
    public void RotationComesFromSalesInThePeriodAndStock()
    {
        var p = Soap.Unique("R");
        string mag = Sql($"insert into magazyn (nazwa) values ('{p}') returning nr_mag"), a = Art(p, "1"), b = Art(p, "2"), c = Art(p, "3");
        Soap.Sql($"insert into stan_magazynowy (art_id, nr_mag, stan) values ({a}, {mag}, 10), ({b}, {mag}, 3), ({c}, {mag}, 4)");
        // Sales are document rows dated dni days back, and the row without a warehouse is not
        // counted.
        foreach (var (dni, m, art, ilosc) in new[] { (5, mag, a, 30), (3, mag, b, 10), (20, mag, b, 5), (60, mag, b, 100), (5, "null", a, 50) })
            Soap.Sql($"with d as (insert into dokument (data, nr_mag) values (current_date - {dni}, {m}) returning dok_id) insert into dokument_pozycja (dok_id, art_id, ilosc) select dok_id, {art}, {ilosc} from d");
        // The first two reply fields are dropped before the rest are joined.
        string[] Rotacja(int okres) => Soap.Call("WSRotacja", "http://inventory-services.example/", "PobierzRotacje", X("prefiks", p, "okres", okres,
            "nrMag", mag, "dostawa", 7, "zapas", 14))
            .Elements().Select(e => string.Join("|", Soap.Strings(e)[2..])).ToArray();
        // The expected figures fit a daily rate over the period: a sold 30 in 30 days, so stock 10
        // lasts 10 days, and 7 + 14 days need 21 − 10 = 11; b's sale from 60 days back falls
        // outside the period.
        Assert.Equal(new[] { "1|Art 1|10.000|30.000|10|11", "2|Art 2|3.000|15.000|6|8", "3|Art 3|4.000|0||0" }, Rotacja(30));
        // A zero-day period returns no rows.
        Assert.Empty(Rotacja(0));
    }

    [Fact]
    public void OnlinePlatformGetsOurCurrencyAndThePriceListInIt()
    {
        string s = Symbol(), mp = Random.Shared.Next(100000, 999999).ToString(), nr = Waluta(s, "4", mp), p = Soap.Unique("O"), q = p + "Q";
        Soap.Sql($"insert into prefiks (prefiks, oferowany) values ('{p}', 'N'), ('{q}', 'T')");
        Art(p, "1", 100); Art(q, "2", 50); Art(q, "3", 0);
        // Rows starting with "Brak" become "B" plus their third field, and every other row becomes
        // its third and seventh fields joined by ':'.
        string[] Wynik(string metoda, string body) => Soap.Respond("WSMCOnlineCennik", "http://pbws.example/", metoda, body).Elements()
            .SelectMany(e => e.HasElements ? e.Elements().Select(w => w.Value).Where(w => !w.Contains('|') || w.Contains(p)) : new[] { e.Value })
            .Select(w => w.StartsWith("Brak") ? "B" + w.Split('|')[2] : w.Contains('|') ? w.Split('|')[2] + ":" + w.Split('|')[6] : w).ToArray();
        // A known platform number returns our number and symbol, while -5 returns "0".
        Assert.Equal(new[] { nr, s, "0" }, new[] { mp, "-5" }.SelectMany(m => Wynik("ZwrocNrWaluty", $"<nrWaluryKontrMp>{m}</nrWaluryKontrMp>")));
        string Cennik(string cennik, string sym) => string.Join(" ", Wynik("ZwrocCennikOferte", X("nrWalutyKontr", nr, "walutaKontr", sym, "czyCennik", cennik)));
        // At rate 4, prices 100 and 50 become 25.00 and 12.50, and the zero-price article is
        // reported as Brak; p's article drops out when czyCennik is false, and the unknown symbol
        // X yields a message.
        Assert.Equal(new[] { "1:25.00 2:12.50 B3", "2:12.50 B3", $" Nieznana waluta {nr} X" }, new[] { Cennik("true", s), Cennik("false", s), Cennik("true", "X") });
        Assert.Null(Soap.Call("WSMCOnlineCennik", "http://pbws.example/", "ZwrocCennikOferte", X("nrWalutyKontr", nr, "walutaKontr", s, "czyCennik", "true"), null));
    }
}

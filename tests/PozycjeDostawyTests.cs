/*
 * Runs the WSPozycje methods that deal with pending delivery positions, return (WZD) documents and
 * MM transfers. Helpers insert a contractor, article, warehouse document and position, each
 * returning its new key. One key doubles as contractor and branch id, so rows can be matched by
 * filters. Each test calls the service and checks either the parsed reply rows or the tables the
 * call changed.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class PozycjeDostawyTests
{
    const string Service = "WSPozycje", Ns = "http://vendor.example/";

    static XElement Call(string method, string body) => Soap.Call(Service, Ns, method, body);
    /// <summary>
    /// Takes one named column from every row of a returned table, in reply order.
    /// </summary>
    static string[] Pole(XElement tabela, string pole) => Soap.Rows(tabela).Select(r => r[pole]).ToArray();
    static string Art() => Sql($"insert into artykul (prefiks, indeks) values ('{Soap.Unique("PD")}', 'X') returning art_id");
    /// <summary>
    /// The same key k is written as both kontr_id and filia_id.
    /// </summary>
    static string Dok(string rodzaj, object k, string status = "N") => Sql("insert into dokument_magazynowy (rodzaj, kontr_id, filia_id, status, numer) " +
        $"values ('{rodzaj}', {k}, {k}, '{status}', '{Soap.Unique(rodzaj)}') returning dokmag_id");
    /// <summary>
    /// Every position costs 10. zrodlo links a position to its source PZ position, and null is
    /// written when none is given.
    /// </summary>
    static string Poz(object dok, object art, object ilosc, object zrodlo = null) => Sql("insert into dokmag_pozycja (dokmag_id, art_id, ilosc, cena, " +
        $"pozmag_id_zrodlo) values ({dok}, {art}, {ilosc}, 10, {zrodlo ?? "null"}) returning pozmag_id");
    static string Kontr() => Sql($"insert into kontrahent (skrot) values ('{Soap.Unique("PD")}') returning kontr_id");

    [Fact]
    public void PendingPositionsAreListedAndOnlyUnreceivedOnesRemoved()
    {
        string k = Kontr(), a = Art(), pa = Poz(Dok("PZ", k), a, 3);
        // Pending positions are for 2 units of article a. poz, when given, ties the row to a
        // delivered position.
        string Oczek(string poz = "null") => Sql($"insert into pozycja_oczekujaca (kontr_id, filia_id, indeks, art_id, ilosc, pozmag_id) values ({k}, {k}, 'X', {a}, 2, {poz}) returning poz_id");
        string o1 = Oczek(), o2 = Oczek(), o3 = Oczek(pa);
        string[] Lista() => Pole(Call("ZaladujPozycjeOczekujace", X("kontr_id", k, "filia_id", k)), "poz_id");
        // o3 is tied to the PZ position pa and is not listed as pending.
        Assert.Equal(new[] { o1, o2 }, Lista());
        string Usun(object poz) => Call("UsunPozycjeOczekujaca", X("poz_id", poz, "uzyt_id", 7, "sposob_podsumowania", 0, "filia_id", k)).Value;
        // Removing o1 succeeds. Removing o3, which is tied to a received position, returns false
        // and leaves it in place.
        Assert.Equal("true false", $"{Usun(o1)} {Usun(o3)}");
        Assert.Equal(new[] { o2 }, Lista());
    }

    [Fact]
    public void ReturnDocumentPositionsSumTheirPzSources()
    {
        // w3 gets status A, unlike w1 and w2, which use the default N.
        string k = Kontr(), a = Art(), b = Art(), pz = Dok("PZ", k), p1 = Poz(pz, a, 9), p2 = Poz(pz, b, 9), w1 = Dok("WZD", k), w2 = Dok("WZD", k), w3 = Dok("WZD", k, "A");
        Poz(w1, a, 2, p1); Poz(w1, b, 1, p2); Poz(w2, a, 3, p1); Poz(w3, a, 4, p1);
        var zd = Soap.Rows(Call("ZwrocPozycjeDokumentuZwrotuTowrzenieZD", $"<dok_id><int>{w1}</int><int>{w2}</int><int>{w3}</int></dok_id>"));
        // w3's 4 units are left out. Article a sums 2 from w1 and 3 from w2 to 5.000 against
        // source p1, b has 1.000 against p2, and the price 10 is carried over.
        Assert.Equal(new[] { $"{a} {p1} 5.000 10.00", $"{b} {p2} 1.000 10.00" }, zd.Select(r => $"{r["art_id"]} {r["pozmag_id_zrodlo"]} {r["ilosc"]} {r["cena"]}"));
    }

    [Fact]
    public void MmPositionsAreAddedAndEditedWithinStock()
    {
        string a = Art(), b = Art(), mag = Sql("insert into magazyn (nazwa) values ('MM') returning nr_mag"), mm = Sql("insert into dokument (typ, w_przygotowaniu) values ('MM', 'T') returning dok_id");
        // Stock in the MM warehouse: 5 of a, 2 of b.
        Soap.Sql($"insert into stan_magazynowy (art_id, nr_mag, stan) values ({a}, {mag}, 5), ({b}, {mag}, 2)");
        string Stworz(object art, int ilosc) => Call("StworzPozycjeMM", X("doksp_id", mm, "art_id", art, "nr_magazynu", mag, "ilosc", ilosc, "cena", 10, "nr_stawki_vat", 1, "uzyt_id", 7, "sposob_podsumowania", 0)).Value;
        string pa = Stworz(a, 3);
        Stworz(b, 2);
        // Adding 3 more of a would need 6 against stock 5, so the call returns an empty string and
        // no row is added.
        Assert.Equal("", Stworz(a, 3));
        // Raising pa from 3 to 5 uses exactly the 5 in stock. Price and VAT rate change along with
        // it.
        Soap.Respond(Service, Ns, "EdytujPozycjeMM", X("doksp_id", mm, "poz_id", pa, "art_id", a, "nr_magazynu", mag, "ilosc_przed", 3, "ilosc_po", 5, "cena", 12, "nr_stawki_vat", 2, "uzyt_id", 7));
        // Rows in poz_id order: edited a at 5.000, 12.00, rate 2, then b at 2.000, 10.00, rate 1.
        Assert.Equal("5.000 12.00 2,2.000 10.00 1", Sql($"select string_agg(concat_ws(' ', ilosc, cena, nr_stawki), ',' order by poz_id) from dokument_pozycja where dok_id = {mm}"));
    }
}

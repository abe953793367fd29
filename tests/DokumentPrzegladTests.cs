/*
 * Tests WSDokument browsing and report methods over documents seeded per test. Nowa creates a
 * branch, warehouse, contractor and article under one unique prefix; the contractor's skrot and
 * fiks both equal the prefix. Dok and Fa add a document with one position, number it prefix/id and
 * apply a SET clause. Bodies are built with X, and Pole or Soap.Strings read the results.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class DokumentPrzegladTests
{
    static readonly string Dzis = DateTime.Today.ToString("s");

    /// <summary>
    /// X writes name/value pairs as elements: a bool is lower-cased, an int[] becomes &lt;int&gt;
    /// items, and any other value is written as it is. For example, ("gora_dol", true) gives
    /// &lt;gora_dol&gt;true&lt;/gora_dol&gt;.
    /// </summary>
    static string X(params object[] p) => string.Concat(p.Chunk(2).Select(c =>
        $"<{c[0]}>{c[1] switch { bool b => b.ToString().ToLower(), int[] t => string.Concat(t.Select(i => $"<int>{i}</int>")), var v => v }}</{c[0]}>"));
    static XElement Call(string method, string body) => Soap.Call("WSDokument", "http://selrotro.example/", method, body);
    static string[] Pole(XElement t, string pole = "dokmag_id") => Soap.Rows(t).Select(r => r[pole]).ToArray();
    static string[] Id(params int[] id) => id.Select(i => $"{i}").ToArray();

    record Baza(string P, int F, int M, int K, int A);

    static Baza Nowa()
    {
        var p = Soap.Unique("D");
        var i = Soap.Sql($"with f as (insert into filia (skrot) values ('{p}') returning *), m as (insert into magazyn (filia_id) select filia_id from f returning *), " +
            $"k as (insert into kontrahent (skrot, fiks) values ('{p}', '{p}') returning kontr_id), a as (insert into artykul (prefiks, indeks) values ('{p}', '1') returning art_id) " +
            "select concat_ws('|', filia_id, nr_mag, kontr_id, art_id) from m, k, a").Split('|').Select(int.Parse).ToArray();
        return new Baza(p, i[0], i[1], i[2], i[3]);
    }

    /// <summary>
    /// By default Dok inserts a WZ with status Z and 1 unit at price 2. With mag false it writes to
    /// dokument and its position table, using typ and nr_dokumentu instead.
    /// </summary>
    static int Dok(Baza b, string set = "status = 'Z'", string rodzaj = "WZ", int ilosc = 1, bool mag = true)
    {
        var (t, id, n, r) = mag ? ("dokument_magazynowy", "dokmag_id", "numer", "rodzaj") : ("dokument", "dok_id", "nr_dokumentu", "typ");
        var d = Soap.Sql($"with d as (insert into {t} ({r}, filia_id, nr_mag, kontr_id) values ('{rodzaj}', {b.F}, {b.M}, {b.K}) returning {id}) " +
            $"insert into {(mag ? "dokmag_pozycja" : "dokument_pozycja")} ({id}, art_id, ilosc, cena) select {id}, {b.A}, {ilosc}, 2 from d returning {id}");
        // The number is set in a second step because it includes the new id.
        Soap.Sql($"update {t} set {n} = '{b.P}/{d}', {set} where {id} = {d}");
        return int.Parse(d);
    }

    /// <summary>
    /// Fa adds an FA with 3 units, which at price 2 gives a value of 6.
    /// </summary>
    static int Fa(Baza b, string set = "wydrukow = 0") => Dok(b, set, "FA", 3, false);

    [Fact]
    public void ArticleTurnoverAndHistoryComeFromItsDocuments()
    {
        var b = Nowa();
        Dok(b, rodzaj: "PZ", ilosc: 10); Dok(b, ilosc: 3); Dok(b, "status = 'A'", ilosc: 4);
        // Only the PZ (+10) and the Z-status WZ (-3) are counted; the WZ with status A (4 units)
        // is left out.
        Assert.Equal(new[] { "10.000", "-3.000" }, Call("GetDocumentTurnoverInfos", X("fromDate", Dzis, "toDate", Dzis, "branchId", b.F,
            "depotId", b.M, "articleId", b.A)).Elements().Select(e => e.Elements().First(x => x.Name.LocalName == "Quantity").Value));
        Fa(b, "w_przygotowaniu = 'T'");
        var fa = Fa(b);
        string[] Pozycje(string pref) => Soap.Strings(Call("ZwrocPozycjeDokumentuRaportPrefiksObroty", X("idDok", fa, "pref", pref, "data", Dzis)));
        // The single row ends with prefix.1, quantity 3.000, price 2.00 and value 3*2 = 6.00000.
        // The invoice still in preparation is not listed.
        Assert.EndsWith($"|{b.P}.1||3.000|2.00|6.00000|3.000", Assert.Single(Pozycje(b.P)));
        Assert.Empty(Pozycje("X" + b.P));
    }

    [Fact]
    public void BrowserPagesFiltersAndFindsSalesDocumentsWithTheirWz()
    {
        var b = Nowa();
        var fa = new[] { Fa(b, "uwagi = 'pilne'"), Fa(b), Fa(b) };
        var wz = Dok(b, $"doksp_id = {fa[0]}");
        string[] Strona(int dok, bool gora, string uwagi = "") => Soap.Strings(Call("ZaladujDokumentySpMag", X("rodzaj", "FA",
            "dok_id", dok, "gora_dol", gora, "rozmiar", 2, "filia_id", b.F, "data_od", Dzis, "data_do", Dzis, "filtr_uwagi", uwagi)));
        // With page size 2, paging down from fa[0] gives the next two invoices, and paging up from
        // fa[2] gives the previous two.
        Assert.Equal(Id(fa[1..]), Strona(fa[0], false).Select(r => r.Split('|')[0]));
        Assert.Equal(Id(fa[..2]), Strona(fa[2], true).Select(r => r.Split('|')[0]));
        // The remarks filter "PILN" matches "pilne" regardless of case and finds only fa[0],
        // together with its value and its WZ number.
        Assert.Equal($"{fa[0]}|FA|{b.P}/{fa[0]}|{Dzis[..10]}|{b.K}|{b.P}|{b.F}|{b.M}|||6.00000|{b.P}/{wz}|pilne", Assert.Single(Strona(0, false, "PILN")));
    }

    [Fact]
    public void CustomersDocumentsListApprovedWzReservationsAndWaitingLines()
    {
        var (a, c) = (Nowa(), Nowa());
        // WZs with status Z and N are listed; the one with status A is not.
        var wz = Id(Dok(a), Dok(c), Dok(a, "status = 'N'"));
        Dok(a, "status = 'A'");
        var k = new[] { a.K, c.K };
        string[] Wz(int obsluga) => Pole(Call("ZaladujDokumentyWZKontrahenta", X("kontr_id", k, "obsluga_id", obsluga)));
        // Ids are sorted numerically before comparing, so the order the service returns them in
        // does not matter.
        Assert.Equal(wz, Wz(0).OrderBy(int.Parse));
        Assert.Empty(Wz(2));
        var rez = Dok(a, "status = 'N'", "RZ");
        Dok(c, "status = 'N'", "RZ"); Dok(a, rodzaj: "RZ");
        Call("UstawRezerwacjaReklamowa", X("rez_id", rez, "rek", true));
        // Only the two N-status reservations are returned, and only rez is flagged T. The Z-status
        // reservation is not listed.
        Assert.Equal(new[] { "T", "N" }, Pole(Call("ZaladujRezerwacjeKontrahenta", X("kontr_id", k, "obsluga_id", 0)), "reklamowa"));
    }

    [Fact]
    public void WzReportsFilterByBranchContractorFiksTargetAndPrinting()
    {
        var b = Nowa();
        var k2 = Soap.Sql($"insert into kontrahent (skrot, fiks) values ('{b.P}2', '{b.P}') returning kontr_id");
        var wz = Id(Dok(b), Dok(b, $"kontr_id = {k2}"));
        Dok(b, "status = 'A'");
        string[] Raport(bool fiks, int uzyt = 0) => Pole(Call("ZwrocWzRaport", X("dataOd", Dzis, "dataDo", Dzis, "uzyt_id", uzyt,
            "tylko_wazne", true, "kontr_id", b.K, "fiks", fiks, "filia", new[] { b.F })));
        // With fiks, the WZs of both contractors sharing the fiks are returned; without it, only
        // b.K's WZ. User -5 gets nothing.
        Assert.Equal(wz, Raport(true));
        Assert.Equal(wz[..1], Raport(false));
        Assert.Empty(Raport(true, -5));
    }
}

/*
 * Tests proformas, deposit and credit notes, the reservation report, stock-taking entries and the
 * collective-print ids. X builds each request body from space-separated element names, paired by
 * position with the values that follow. Fixtures are inserted straight into the database, and
 * results are checked either in the service's answer or by SQL.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class SprzedazProformyTests
{
    const string Service = "WSSprzedaz", Ns = "http://erp-service.example/";

    static XElement Call(string method, string body = "") => Soap.Call(Service, Ns, method, body);
    static string V(string method, string body) => Call(method, body).Value;
    static int Kontr() => Id($"insert into kontrahent (skrot) values ('{Soap.Unique("SP")}') returning kontr_id");
    static int Art() => Id($"insert into artykul (prefiks, indeks, cena_zbytu) values ('SP', '{Soap.Unique("")}', 10) returning art_id");
    static int Mag(string rodzaj, int k) => Id($"insert into dokument_magazynowy (rodzaj, kontr_id, numer, data) values ('{rodzaj}', {k}, '{rodzaj}/{k}', current_date) returning dokmag_id");
    static void Poz(int d, int a, int ilosc) => Soap.Sql($"insert into dokmag_pozycja (dokmag_id, art_id, ilosc, cena) values ({d}, {a}, {ilosc}, 4)");
    /// <summary>
    /// X("a b", 1, 2) gives &lt;a&gt;1&lt;/a&gt;&lt;b&gt;2&lt;/b&gt;. Each name needs a value at
    /// its index, or v[i] throws.
    /// </summary>
    static string X(string names, params object[] v) => string.Concat(names.Split(' ').Select((n, i) => $"<{n}>{v[i]}</{n}>"));
    static string Ints(string name, params int[] v) => $"<{name}>{string.Concat(v.Select(i => $"<int>{i}</int>"))}</{name}>";
    /// <summary>
    /// Set once, when the class is first used, in yyyy-MM-dd form.
    /// </summary>
    static readonly string Dzis = DateTime.Today.ToString("yyyy-MM-dd");

    [Fact]
    public void ProformaIsMadeAndFilled()
    {
        int k = Kontr(), fa = Id($"insert into dokument (kontr_id) values ({k}) returning dok_id");
        int pf = int.Parse(V("UtworzNowaProforme", X("filia_id kontr_id uzyt_id kurs nr_waluty id_tabeli_kursu", 0, k, 0, 1, 1, 0)));
        // Adds one line for a new article with price 9.5, discount 5 and the name inna; the answer
        // comes back as text.
        string Nowa(int d, int ilosc) => V("NowaPozycjaProformyPlus", X("doksp_id art_id kontr_id uzyt_id ilosc cena rabat nr_stawki_vat nr_waluty nr_magazynu zmieniona_nazwa sposob_podsumowania sztywna_cena proforma docelowo",
            d, Art(), k, 0, ilosc, "9.5", 5, 1, 1, 0, "inna", 0, 84, "true", 78));
        // A plain document, which is not a proforma, is refused with -1.
        Assert.Equal("-1", Nowa(fa, 1));
        Nowa(pf, 2); Nowa(pf, 3);
        // Both lines keep the given name, the fixed-price flag reads T, and they are listed in
        // poz_id order.
        Assert.Equal("inna T 2.000,inna T 3.000", Sql($"select string_agg(concat_ws(' ', nazwa, sztywna_cena, ilosc), ',' order by poz_id) from dokument_pozycja where dok_id = {pf}"));
    }

    [Fact]
    public void DepositNotePositionsComeBackOnCreditNote()
    {
        int k = Kontr(), a = Art(), nko = Id($"insert into nota (rodzaj, kontr_id) values ('NKO', {k}) returning nota_id");
        // The deposit note gets two positions of 1 × 30 each.
        int[] p = Enumerable.Range(0, 2).Select(_ => Id($"insert into nota_pozycja (nota_id, art_id, ilosc, cena) values ({nko}, {a}, 1, 30) returning nota_poz_id")).ToArray();
        string Uznaj(params int[] l) => V("UtworzNoteUznaniowa", Ints("lista_nota_poz_id", l) + X("filia_id stacja nr_platnosci termin_platnosci uzyt_id nr_dostawcy rodzaj", 0, "S", 2, Dzis, 0, "D1", "NKU"));
        // Returning the positions succeeds and a credit note from both succeeds, but a second
        // credit note from p[1] is refused.
        Assert.Equal(("true", "true", "false"), (V("ZwrocPozycjeNotyKaucyjnej", Ints("lista_nota_poz_id", p)), Uznaj(p), Uznaj(p[1])));
        var nku = Soap.Rows(Call("ZaladujNotyKaucyjne", "<rodzaj_in>NKU,NKD</rodzaj_in><filia_id>0</filia_id>")).Single(r => r["kontr_id"] == $"{k}");
        // The credit note's value is 2 × 30 = 60.00.
        Assert.Equal("60.00 D1", nku["wartosc"] + " " + nku["nr_dostawcy"]);
    }

    [Fact]
    public void ReservationReportAndDeletedReservationsAreListed()
    {
        int k = Kontr(), a = Art(), rz = Mag("RZ", k);
        Poz(rz, a, 1); Poz(rz, a, 2);
        Sql($"insert into dokmag_skasowany (dokmag_id, rodzaj, numer, kontr_id) values ({rz}, 'RZ', 'RZ/1', {k})");
        // The kind is sent as a character code, so 'N' goes as 78 and 'Z' as 90.
        int Raport(char rodzaj) => Soap.Strings(Call("RaportRezerwacji", X("data_od rodzaj kontr_id posrednik", Dzis, (int)rodzaj, k, "false"))).Length;
        Assert.Equal((2, 0), (Raport('N'), Raport('Z')));
        // The deleted reservation appears once, starting with its id and number.
        Assert.StartsWith($"{rz}|RZ/1|", Soap.Strings(Call("ZaladujSkasowaneRezerwacje", X("kontr_id data_skas_od data_skas_do filia_id nr_obslugi", k, Dzis, Dzis, 0, 0))).Single());
    }

    [Fact]
    public void StockTakingEntryMovesStock()
    {
        int a = Art(), m = Id("insert into magazyn (nazwa) values ('SP') returning nr_mag"), dok = Mag("R-", Kontr());
        Sql($"insert into stan_magazynowy (art_id, nr_mag, stan) values ({a}, {m}, 10)");
        string Zmien(int poz, int przed, int po) => string.Join(" ", Soap.Strings(Call("UpdateStockTakingDocumentEntryStocks", X("articleId entryId depotId quantityBefore quantityAfter " +
            "unitPrice userId summaryType branchId bookingId currencyId isFixedPrice name", a, poz, m, przed, po, "2.5", 0, 0, 0, dok, 1, 84, "n"))));
        // Entry 0 creates a new entry; the answer is its id, quantity 3 and stock 10 − 3 = 7.
        string nowa = Zmien(0, 0, 3), id = nowa.Split(' ')[0];
        // Changing 3 to 5 leaves stock 5. A call that still gives 3 as the old quantity, while the
        // entry holds 5, returns nothing and changes nothing: the row still shows 5.000 and the
        // stock 5.000.
        Assert.Equal(($"{id} 3.000 7.000", $"{id} 5.000 5.000", "", "5.000 T n 5.000"), (nowa, Zmien(int.Parse(id), 3, 5), Zmien(int.Parse(id), 3, 1),
            Sql($"select concat_ws(' ', ilosc, sztywna_cena, nazwa, (select stan from stan_magazynowy where art_id = {a} and nr_mag = {m})) from dokmag_pozycja where pozmag_id = {id}")));
    }

    [Fact]
    public void CollectivePrintIdsComeFromTheFile()
    {
        Assert.Equal("KASA1:1 MAGAZYN1:2", string.Join(" ", Soap.Rows(Call("PobierzIndentWydrZb")).Select(r => r["pc"] + ":" + r["id"])));
        // With a fifth argument of null, the same call yields null.
        Assert.Null(Soap.Call(Service, Ns, "PobierzIndentWydrZb", "", null));
    }
}

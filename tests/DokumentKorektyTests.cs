/*
 * Tests WSDokument methods that create documents from others: an invoice from a receipt, a
 * collective correction from prepared corrections, and a material movement between warehouses.
 * Small helpers insert contractors, articles, positions and documents. X builds the request body,
 * and results are checked against both the response and direct SQL.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class DokumentKorektyTests
{
    const string Service = "WSDokument", Ns = "http://selrotro.example/";

    static XElement Call(string method, string body = "") => Soap.Call(Service, Ns, method, body);
    static string V(string method, string body) => Call(method, body).Value;
    static int Kontr() => Id($"insert into kontrahent (skrot) values ('{Soap.Unique("DK")}') returning kontr_id");
    static int Art() => Id($"insert into artykul (prefiks, indeks) values ('DK', '{Soap.Unique("")}') returning art_id");
    static void Poz(int dok, int art, int ilosc) => Soap.Sql($"insert into dokument_pozycja (dok_id, art_id, ilosc, cena) values ({dok}, {art}, {ilosc}, 10)");
    static int Dok(string kolumny, string wartosci) => Id($"insert into dokument ({kolumny}) values ({wartosci}) returning dok_id");
    /// <summary>
    /// X pairs the space-separated names with the values in order, so ("a b", 1, 2) becomes
    /// &lt;a&gt;1&lt;/a&gt;&lt;b&gt;2&lt;/b&gt;. Extra values are ignored, and too few throw.
    /// </summary>
    static string X(string names, params object[] v) => string.Concat(names.Split(' ').Select((n, i) => $"<{n}>{v[i]}</{n}>"));

    [Fact]
    public void ReceiptGetsOneInvoiceAndProformaIsSaved()
    {
        int pg = Dok("kontr_id, typ, fiskalny", $"{Kontr()}, 'PG', 'T'");
        Poz(pg, Art(), 2); Poz(pg, Art(), 3);
        string Faktura() => V("UtworzFaktureDlaParagonu", X("doksp_id_par uzyt_id stacja kopia", pg, 0, "S", "true"));
        string nr = Faktura();
        // The invoice carries the returned number, the receipt's total quantity 2+3 = 5.000 and a
        // print queue entry with 2 copies. A second call returns an empty string, so a receipt
        // gets only one invoice.
        Assert.Equal(($"{nr} 5.000 2", ""), (Sql($"select nr_dokumentu || ' ' || (select sum(ilosc) from dokument_pozycja p where p.dok_id = d.dok_id) || ' ' || " +
            $"(select kopie from kolejka_wydruku k where k.dok_id = d.dok_id) from dokument d where dok_id_zrodlowy = {pg}"), Faktura()));
    }

    [Fact]
    public void PreparedCorrectionsMakeCollectiveCorrection()
    {
        int k = Kontr(), m = Id("insert into magazyn (nazwa) values ('DK') returning nr_mag"), a = Art(), fa = Dok("kontr_id, nr_dokumentu", $"{k}, 'F1'");
        Sql($"insert into wierzytelnosc (kontr_id, nr_dokumentu, kwota, termin_platnosci) values ({k}, 'F1', 50, now())");
        int lok = Id($"insert into lokalizacja (nr_mag, nazwa, zwroty) values ({m}, 'ZWROTY', 'T') returning lok_id");
        // Kor creates a correction of invoice fa in warehouse m that is still in preparation
        // ('T').
        int Kor() => Dok("kontr_id, typ, nr_mag, dok_id_korygowany, w_przygotowaniu", $"{k}, 'FK', {m}, {fa}, 'T'");
        int k1 = Kor(), k2 = Kor();
        // k1 takes -2 of article a; k2 takes -1 of a and +1 of another article.
        Poz(k1, a, -2); Poz(k2, a, -1); Poz(k2, Art(), 1);
        string[] Generuj() => Soap.Respond(Service, Ns, "GenerujZbiorczaRynek", X("kontr_id sposob_podsumowania uzyt_id filia_id nr_waluty lista_kor nrSposobuPlatnosci wartoscKasy korektyZbiorcze",
            k, 0, 0, 0, 1, $"<int>{k1}</int><int>{k2}</int>", 1, 20, "true"))
            .Elements().Select(e => string.Join(" ", e.Descendants().Where(d => !d.HasElements).Select(d => d.Value).DefaultIfEmpty(e.Value))).ToArray();
        var g = Generuj();
        // Expected: success, then one line returning 3.000 (2+1) of a into the returns location, a
        // total of -20.00, the new document id, and that document's FKZ number.
        Assert.Equal(new[] { "true", $"{a} 3.000 {lok} ZWROTY", "-20.00", g[3], Sql($"select nr_dokumentu from dokument where dok_id = {g[3]} and typ = 'FKZ'") }, g);
        // A second run fails. Both corrections now point to the collective document, and the
        // receivable amount has changed from 50 to 25.40.
        Assert.Equal(("false", $"{g[3]},{g[3]}", "25.40"), (Generuj()[0], Sql($"select string_agg(dok_id_zbiorczy::text, ',') from dokument where dok_id in ({k1}, {k2})"),
            Sql($"select kwota from wierzytelnosc where kontr_id = {k}")));
    }

    [Fact]
    public void MaterialMovementMovesStock()
    {
        int m1 = Id("insert into magazyn default values returning nr_mag"), m2 = Id("insert into magazyn default values returning nr_mag"), a = Art(), b = Art();
        int mm = Dok("typ, w_przygotowaniu", "'MM', 'T'");
        Sql($"insert into stan_magazynowy (art_id, nr_mag, stan) values ({a}, {m1}, 10), ({b}, {m1}, 10)");
        Poz(mm, a, 3); Poz(mm, b, 2);
        // Zapisz saves the movement from m1 into the target docel and returns the leaf values of
        // the response.
        string[] Zapisz(int docel) => Call("ZapiszNowyDokumentMM", X("dokMM_id_old kontr_id nr_waluty kurs netto vat uwagi drukowanie_uwag uzyt_id nr_magazynu_zrodlo nr_magazynu_docel wartosc " +
            "w_przygotowaniu wydrukWz wydanie_magazynowe stacja filia_zr_id filia_docel_id sposob_podsumowania reczny", mm, Kontr(), 1, 1, 50, 0, "u", 78, 0, m1, docel, 50, "false", "true", 84, "S", 1, 2, 0, "false"))
            .Descendants().Where(d => !d.HasElements).Select(d => d.Value).ToArray();
        string[] d = Zapisz(m2);
        // The move to m2 returns the id and an MM/ number. Stock ends as a: 10-3 = 7 in m1 and 3
        // in m2, and b: 8 and 2. It is ordered by article, then source first, because false sorts
        // before true. The later save from m1 to m1 also returns "true".
        Assert.Equal(("true", $"{mm} {Sql($"select nr_dokumentu from dokument where dok_id = {mm} and nr_dokumentu like 'MM/%'")}", "7,3,8,2"), (Zapisz(m1)[0], $"{d[0]} {d[1]}",
            Sql($"select string_agg(stan::int::text, ',' order by art_id, nr_mag <> {m1}) from stan_magazynowy where art_id in ({a}, {b})")));
    }
}

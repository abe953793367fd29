/*
 * Tests sales drafts built from WZ warehouse documents: attaching positions with stock removal,
 * listing and checking WZs before invoicing, and issuing a draft with its receivable, print job
 * and cancellation. Fixtures are inserted straight into the database. Each article starts with
 * stock 10 and each WZ position is priced 10, so expected quantities and amounts follow from
 * simple sums. Service methods take their arguments as a flat list of element names, each followed
 * by its value.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class SprzedazDokumentyTests
{
    const string Service = "WSSprzedaz", Ns = "http://erp-service.example/", Do = "2030-01-01";

    static XElement Call(string method, params object[] p) => Soap.Call(Service, Ns, method, X(p));
    /// <summary>
    /// The null-conditional operator makes a call that yields no element return null instead of
    /// throwing.
    /// </summary>
    static string V(string method, params object[] p) => Call(method, p)?.Value;
    /// <summary>
    /// I(3, 4) gives &lt;int&gt;3&lt;/int&gt;&lt;int&gt;4&lt;/int&gt;, with no wrapping element.
    /// </summary>
    static string I(params object[] i) => string.Concat(i.Select(x => $"<int>{x}</int>"));
    static string Kontr() => Sql($"insert into kontrahent (skrot) values ('{Soap.Unique("SD")}') returning kontr_id");
    static string Art(string m) => Sql($"with a as (insert into artykul (prefiks, indeks) values ('SD', '{Soap.Unique("")}') returning art_id) " +
        $"insert into stan_magazynowy (art_id, nr_mag, stan) select art_id, {m}, 10 from a returning art_id");
    /// <summary>
    /// data is inserted as SQL text, so callers can pass an expression such as current_date - 40.
    /// </summary>
    static string Wz(string k, string m, string data = "current_date") => Sql($"insert into dokument_magazynowy (rodzaj, kontr_id, nr_mag, data) values ('WZ', {k}, {m}, {data}) returning dokmag_id");
    static void Poz(string wz, string art, int ilosc) => Sql($"insert into dokmag_pozycja (dokmag_id, art_id, ilosc, cena) values ({wz}, {art}, {ilosc}, 10)");
    static string Stany(string a) => Sql($"select string_agg(stan::int::text, ',' order by art_id) from stan_magazynowy where art_id in ({a})");
    static string Draft(string k, int rodzaj) => V("UtworzDokumentSpPrzygot", "rodzaj", rodzaj, "kontr_id", k, "nr_waluty", 1, "kurs", 1, "nr_sposobu_platnosci", 2,
        "termin_platnosci", Do, "elektroniczny", 78, "drukowanie_uwag", 78, "data_transakcji", Do, "numer_przewozowy", "NP1");
    /// <summary>
    /// Puts doksp_id d in front of the other name/value pairs.
    /// </summary>
    static string Sp(string method, string d, params object[] p) => V(method, new object[] { "doksp_id", d }.Concat(p).ToArray());

    [Fact]
    public void DraftTakesWzPositionsOffStock()
    {
        // A fresh warehouse keeps the stock figures limited to this test's articles.
        string k = Kontr(), m = Sql("insert into magazyn default values returning nr_mag"), a = Art(m), b = Art(m), wz = Wz(k, m), d = Draft(k, 70);
        Poz(wz, a, 2); Poz(wz, b, 1);
        // A second draft of kind 88 answers -1. Attaching the WZ takes 2 and 1 off stocks of 10,
        // giving 8,9, and concat_ws with a leading empty string adds the space before FA T NP1.
        Assert.Equal(("-1", "true", "8,9 FA T NP1"), (Draft(k, 88), Sp("PodepnijPozycjeDokMagDoSp", d, "dokmag_id_lista", I(wz), "zdejmij_ze_stanu", "true"),
            Stany($"{a},{b}") + Sql($"select concat_ws(' ', '', typ, w_przygotowaniu, numer_przewozowy) from dokument where dok_id = {d}")));
    }

    [Fact]
    public void WzsAreListedAndCheckedForInvoicing()
    {
        string k = Kontr(), a = Art("1"), stara = Wz(k, "1", "current_date - 40"), nowa = Wz(k, "1"), obca = Wz(Kontr(), "1");
        Poz(stara, a, 2); Poz(nowa, a, 4);
        // Only k's WZs are listed. The old one, 2 × 10 = 20.00, is flagged red; the current one, 4
        // × 10 = 40.00, is not.
        Assert.Equal(new[] { $"{stara} 20.00 true", $"{nowa} 40.00 false" }, Soap.Rows(Call("ZaladujListeWZ", "kontr_id", k)).Select(r => $"{r["dokmag_id"]} {r["wartosc"]} {r["czerwona"]}"));
        Assert.Equal("Wybrane WZ są różnych kontrahentów", V("SprawdzDokSpDoUtworzenia", "lista", I(stara, obca)));
    }

    [Fact]
    public void DraftIsIssuedWithReceivableAndPrint()
    {
        string k = Kontr(), m = Sql("insert into magazyn default values returning nr_mag"), wz = Wz(k, m), d = Draft(k, 70);
        Poz(wz, Art(m), 2); Poz(wz, Art(m), 1);
        // The last flag set here appears as mpp T on the issued document.
        Sql($"insert into procedury_vat_kontrahent values ({k}, false, false, false, true)");
        Sp("PodepnijPozycjeDokMagDoSp", d, "dokmag_id_lista", I(wz), "zdejmij_ze_stanu", "true");
        string W() => string.Join(" ", Call("WystawDokumentSpWydrukDoPdf", "doksp_id_przyg", d, "kurs", 1, "stacja", "S", "wydruk_zf", "ZF", "drukPdf", "T", "data_sprzedazy", Do).Elements().Select(e => e.Value));
        // The first issue returns the id and false. A second issue of the same draft returns 0,
        // true and a message saying it is already issued.
        Assert.Equal(($"{d} false", "0 true Dokument jest już wystawiony."), (W(), W()));
        // 36.90 is the 30 of the positions times 1.23, and the print queue entry holds T and ZF.
        Assert.Equal($"F 36.90 2030-01-01 T ZF {m} T", Sql($"select concat_ws(' ', left(d.nr_dokumentu, 1), w.kwota, w.termin_platnosci, (select pdf || ' ' || parametry from kolejka_wydruku where dok_id = {d} and rodzaj = 'FA'), d.nr_mag, d.mpp) " +
            $"from dokument d join wierzytelnosc w using (nr_dokumentu) where d.dok_id = {d}"));
        Call("AnulujDokumentSp", "doksp_id_anul", d, "numer", Sql($"select nr_dokumentu from dokument where dok_id = {d}"), "kontr_id", k, "utworz_rezerwacje", "true");
        // Cancelling with reservations re-reserves the 2 + 1 units in warehouse m.
        Assert.Equal("3", Sql($"select sum(stan_rezerwacji)::int from stan_magazynowy where nr_mag = {m}"));
    }
}

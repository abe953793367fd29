/*
 * Tests consignment sales between WSProfiKomis, WSKomis and the MP service at Mp, which works from
 * CSV files in Dir. K sets up a source branch, a consignment branch and an MP supplier with login
 * data in konta.csv. Z adds stock and sales to these branches. Tests append invoice, sales or
 * deletion rows for MP with M, call a service method, and check its last message or the resulting
 * database rows. Keys from Soap.Unique keep parallel and repeated runs apart in the shared files.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

// test.sh starts the MP stand-in on 8098 (stubs/KomisMP, store /tmp/pbws-test-komis) and the SMTP one (/tmp/pbws-test-smtp.log).
public class KomisTests
{
    const string Ns = "http://uslugi.example/", Dir = "/tmp/pbws-test-komis/", Mp = "http://127.0.0.1:8098/";
    static XElement K_(string m, string b) => Soap.Call("WSKomis", "http://vendor.example/", m, b);
    /// <summary>
    /// Appends w as a new line of the named file.
    /// </summary>
    static void M(string plik, string w) => File.AppendAllText(Dir + plik, w + "\n");
    /// <summary>
    /// Sends key q and fiks and motonet both set to x, followed by any extra body. Calls with key 1
    /// are answered "Błędny klucz", while the default key is accepted.
    /// </summary>
    static XElement R(string m, string x, string b = "", int q = 5894783) => Soap.Respond("WSProfiKomis", Ns, m, $"<klucz>{q}</klucz><fiks>{x}</fiks><motonet>{x}</motonet>{b}");
    /// <summary>
    /// Returns only the last string of the reply, which holds the final status message.
    /// </summary>
    static string L(string m, string x, string b = "", int q = 5894783) => R(m, x, b, q).Descendants(XName.Get("string", Ns)).Last().Value;
    static string V(string m, string b) => Soap.Call("WSProfiKomis", Ns, m, b).Value;
    /// <summary>
    /// Sorts the single column returned by sql and joins it with spaces, so results compare without
    /// regard to row order.
    /// </summary>
    static string Suma(string sql) => Sql($"select string_agg(x::text, ' ' order by x) from ({sql}) t (x)");

    // source branch f (main warehouse m) of consignment branch x (MP login x/x/1), its MPF supplier at the stand-in, articles KM.i[0..1]
    record C(string f, string x, string m, string[] a, string[] i);

    static C K()
    {
        // x names the consignment branch. f is its source branch and m is f's main warehouse.
        string x = Soap.Unique("K"), f = Sql($"insert into filia (skrot) values ('{x}Z') returning filia_id"), m = Sql($"insert into magazyn (filia_id, glowny) values ({f}, 'T') returning nr_mag");
        // The consignment branch points to f. An MP supplier of kind 'M' at Mp uses login x/x and
        // pin 1.
        Sql($"insert into filia (skrot, komis_fiks, komis_motonet, komis_zrodlo_id) values ('{x}', '{x}', '{x}', {f}); with k as (insert into kontrahent (skrot) values ('{x}') " +
          $"returning kontr_id) insert into dostawca_online (kontr_id, filia_id, rodzaj, adres_ws1, fiks, motonet, pin) select kontr_id, {f}, 'M', '{Mp}', '{x}', '{x}', '1' from k");
        // Registers login x;x;1 with MP, so pin 1 logs in and any other pin fails.
        M("konta.csv", $"{x};{x};1");
        var i = new[] { Soap.Unique(""), Soap.Unique("") };
        return new(f, x, m, i.Select(j => Sql($"insert into artykul (prefiks, indeks) values ('KM', '{j}') returning art_id")).ToArray(), i);
    }

    // consignment PZ (or PZD) lines 5 at 10 and 3 at 20; sold today 2 and 1 (from the PZ lines): "source poz_id"
    static string[] Z(C k, string rodzaj = "PZ")
    {
        // A consignment receipt of the given kind in warehouse m, and a sales document in the same
        // branch.
        string d = Sql($"insert into dokument_magazynowy (rodzaj, filia_id, nr_mag, komisowa, nr_fak_dostawcy) values ('{rodzaj}', {k.f}, {k.m}, 'T', 'F{k.x}') returning dokmag_id"),
            s = Sql($"insert into dokument (filia_id) values ({k.f}) returning dok_id");
        // For a PZ the sale line links back to its receipt line. For other kinds that link is
        // null, so the result reads "0 poz_id".
        return new[] { (0, 5, 10, 2), (1, 3, 20, 1) }.Select(p => Sql($"with z as (insert into dokmag_pozycja (dokmag_id, art_id, ilosc, cena) values ({d}, {k.a[p.Item1]}, {p.Item2}, " +
            $"{p.Item3}) returning pozmag_id) insert into dokument_pozycja (dok_id, art_id, ilosc, pozmag_id_dost) select {s}, {k.a[p.Item1]}, {p.Item4}, case when '{rodzaj}' = 'PZ' " +
            $"then pozmag_id end from z returning coalesce(pozmag_id_dost, 0) || ' ' || poz_id")).ToArray();
    }

    [Fact]
    public void Report()
    {
        var k = K(); Z(k);
        var r = Soap.Rows(K_("ZaladujRaportKomisowy", $"<filtr>1</filtr><filia_id>{k.f}</filia_id>"));
        // Each article shows received, sold, remaining and value at its price. Article 0 gives 5,
        // 2, 3 and 3*10=30; article 1 gives 3, 1, 2 and 2*20=40.
        Assert.Equal("3.000 1.000 2.000 40.00000|5.000 2.000 3.000 30.00000", string.Join("|", r.Select(w => $"{w["przyjeto"]} {w["sprzedano"]} {w["pozostalo"]} {w["wartosc"]}").Order()));
    }

    [Fact]
    public void Value()
    {
        var k = K();
        M("faktury.csv", $"{k.x};A;KM.{k.i[0]};5;10\n{k.x};A;KM.{k.i[1]};3;20");
        M("sprzedaz.csv", $"{k.x};1|KM.{k.i[0]}|2|10;false");
        string W(int pin) => K_("ZwrocWartoscKomisu", $"<fiks>{k.x}</fiks><motonet>{k.x}</motonet><pin>{pin}</pin><adres>{Mp}</adres>").Value;
        // Invoiced value is 5*10+3*20=110, less 2*10 sold, which gives 90.00. Pin 9 does not match
        // the registered login.
        Assert.Equal(("90.00", "Błędne dane logowania"), (W(1), W(9)));
    }

    [Fact]
    public void SalesReported()
    {
        var k = K(); Z(k);
        // The slices skip the fixed-length front of each message: the last 12 characters hold the
        // key error, and index 21 onward holds the completion text.
        Assert.Equal(("Błędny klucz", "Zakończono wysyłanie sprzedaży do MP"), (L("ZglosSprzedazKomisowa", k.x, "", 1)[^12..],
            L("ZglosSprzedazKomisowa", k.x, $"<ileDniWstecz>1</ileDniWstecz><naDate>{DateTime.Today:s}</naDate><domawianie>true</domawianie>")[21..]));
        L("ZglosSprzedazKomisowa", k.x, $"<ileDniWstecz>0</ileDniWstecz><naDate>{DateTime.Today:s}</naDate>");
        // Both sold lines must have been written to MP's sales file marked as reported.
        Assert.Equal(2, File.ReadLines(Dir + "sprzedaz.csv").Count(w => w.StartsWith(k.x + ";") && w.EndsWith(";true")));
    }

    [Fact]
    public void InvoicesReceived()
    {
        var k = K();
        M("faktury.csv", $"{k.x};A{k.x};KM.{k.i[0]};5;10\n{k.x};A{k.x};KM.{k.i[1]};3;20\n{k.x};B{k.x};KM.{k.i[0]};1;10");
        int Maile() => File.ReadLines("/tmp/pbws-test-smtp.log").Count(w => w == "RCPT TO:<komis@firma.example>");
        int n = Maile();
        // The first download finishes normally. A repeat download finds no new invoices.
        Assert.Equal(("Zakonczenie pobierania faktur komisowych", true), (L("PobierzFakturyKomisowe", k.x)[21..], R("PobierzFakturyKomisowe", k.x).Value.Contains("Pobrano 0 faktur")));
        // Stock becomes 3 for article 1 and 5+1=6 for article 0, across invoices A and B.
        Assert.Equal("3.000 6.000", Suma($"select stan from stan_magazynowy where nr_mag = {k.m}"));
        Sql($"update dostawca_online set pin = '2' where fiks = '{k.x}'");
        // After the pin changes, the download fails with an authorization error and sends exactly
        // one mail.
        Assert.Equal(("Błąd autoryzacji podczas pobierania faktur", n + 1), (L("PobierzFakturyKomisowe", k.x)[21..], Maile()));
    }

    [Fact]
    public void Relink()
    {
        var k = K();
        // z is the PZ receipt and sale pair for article 0. d is the sale line for article 1 from
        // the PZD.
        string[] z = Z(k)[0].Split(' '), d = Z(k, "PZD")[1].Split(' ');
        // p is the newest receipt line of article 1. pz is a new consignment PZ line for 3 pieces
        // whose source is p.
        string p = Sql($"select max(pozmag_id) from dokmag_pozycja where art_id = {k.a[1]}"), pz = Sql($"with p as (insert into dokument_magazynowy (rodzaj, filia_id, komisowa) " +
            $"values ('PZ', {k.f}, 'T') returning dokmag_id) insert into dokmag_pozycja (dokmag_id, art_id, ilosc, pozmag_id_zrodlo) select dokmag_id, {k.a[1]}, 3, {p} from p returning pozmag_id");
        // Clears z's link and points d's sale line at p.
        Sql($"update dokument_pozycja set pozmag_id_dost = case when poz_id = {d[1]} then {p} end where poz_id in ({z[1]}, {d[1]})");
        Assert.Equal(("Zakonczenie przepinania źródeł", "true"), (L("PrzepnijZrodlaKomisowe", k.x)[21..], R("AwaryjnePrzepinanieKomisu", k.x).Elements().Last().Value));
        // Relinking must point z's sale back to its PZ line and d's sale to pz.
        Assert.Equal($"{z[0]} {pz}", Suma($"select pozmag_id_dost from dokument_pozycja where poz_id in ({z[1]}, {d[1]})"));
    }

    [Fact]
    public void DeletedAtMp()
    {
        var k = K(); Z(k, "PZD");
        // Tells MP that article 0's line of receipt F+x was deleted.
        M("skasowane.csv", $"{k.x};F{k.x};KM.{k.i[0]}");
        // The wrong key refuses deletion.
        Assert.Equal("false", R("SkasujPozycjeZKomisu", k.x, q: 1).Elements().Last().Value);
        // After deletion only article 1 is left on the branch's consignment receipts.
        Assert.Equal(("true", k.a[1]), (R("SkasujPozycjeZKomisu", k.x).Elements().Last().Value,
            Suma($"select art_id from dokmag_pozycja join dokument_magazynowy using (dokmag_id) where filia_id = {k.f} and komisowa = 'T'")));
    }

    [Fact]
    public void Prepare()
    {
        var k = K(); Z(k);
        // Preparation must report true and put 2 and 3 pieces on consignment locations of m, as
        // left after the sales from Z.
        Assert.Equal(("true", "2.000 3.000"), (V("Przygotowanie", $"<numer>29873029</numer><motonet>{k.x}</motonet><fiks>{k.x}</fiks>"),
            Suma($"select stan from artykul_lokalizacja join lokalizacja using (lok_id) where nr_mag = {k.m} and komis = 'T'")));
    }

    [Fact]
    public void AdminReceives()
    {
        var k = K(); Z(k, "PZD");
        // The admin receipt must book stock of 3 and 5 in m and set the PZD to status Z.
        Assert.Equal(("true", "3.000 5.000 Z"), (V("PrzyjmijDostawyKomisoweAdmin", "<numer>29873029</numer>"),
            Suma($"select stan::text from stan_magazynowy where nr_mag = {k.m} union all select 'Z' from dokument_magazynowy where filia_id = {k.f} and status = 'Z' and rodzaj = 'PZD'")));
    }
}

using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

// The MP stand-in (stubs/KomisMP) serves PBWS_KOMIS_MP from /tmp/pbws-test-komis, the SMTP one writes /tmp/pbws-test-smtp.log (test.sh).
public class KomisTests
{
    const string Ns = "http://uslugi.example/", Dir = "/tmp/pbws-test-komis";
    static readonly string Mp = Environment.GetEnvironmentVariable("PBWS_KOMIS_MP") ?? "http://127.0.0.1:8098/";
    static string S(string sql) => Soap.Sql(sql);
    static void Mp_(string plik, string w) => File.AppendAllText(Path.Combine(Dir, plik), w + "\n");
    static string[] P(string m, string x, string b = "") => Soap.Strings(Soap.Call("WSProfiKomis", Ns, m, $"<klucz>5894783</klucz><fiks>{x}</fiks><motonet>{x}</motonet>{b}"));
    static string V(string m, string x) => Soap.Call("WSProfiKomis", Ns, m, $"<numer>29873029</numer><motonet>{x}</motonet><fiks>{x}</fiks>").Value;

    // source branch f (main warehouse m), consignment branch and MP login x/x/1, MPF supplier at the stand-in, articles KM.i[0..1]
    static (string f, string x, string m, string[] a, string[] i) K()
    {
        string x = Soap.Unique("K"), f = S($"insert into filia (skrot) values ('{x}Z') returning filia_id"), m = S($"insert into magazyn (filia_id, glowny) values ({f}, 'T') returning nr_mag");
        S($"insert into filia (skrot, komis_fiks, komis_motonet, komis_zrodlo_id) values ('{x}', '{x}', '{x}', {f}); insert into kontrahent (skrot) values ('{x}'); " +
          $"insert into dostawca_online (kontr_id, filia_id, rodzaj, adres_ws1, fiks, motonet, pin) select kontr_id, {f}, 'M', '{Mp}', '{x}', '{x}', '1' from kontrahent where skrot = '{x}'");
        Directory.CreateDirectory(Dir);
        Mp_("konta.csv", $"{x};{x};1");
        var i = new[] { Soap.Unique(""), Soap.Unique("") };
        return (f, x, m, i.Select(j => S($"insert into artykul (prefiks, indeks) values ('KM', '{j}') returning art_id")).ToArray(), i);
    }

    // consignment PZ (or PZD) lines 5 at 10 and 3 at 20 in f; sold today 2 and 1 from the PZ lines
    static string[] Z((string f, string x, string m, string[] a, string[] i) k, string rodzaj = "PZ")
    {
        string d = S($"insert into dokument_magazynowy (rodzaj, filia_id, nr_mag, komisowa, nr_fak_dostawcy) values ('{rodzaj}', {k.f}, {k.m}, 'T', 'F{k.x}') returning dokmag_id"),
            s = S($"insert into dokument (filia_id) values ({k.f}) returning dok_id");
        return new[] { (0, 5, 10, 2), (1, 3, 20, 1) }.Select(p => S($"with z as (insert into dokmag_pozycja (dokmag_id, art_id, ilosc, cena) values ({d}, {k.a[p.Item1]}, {p.Item2}, " +
            $"{p.Item3}) returning pozmag_id) insert into dokument_pozycja (dok_id, art_id, ilosc, cena, pozmag_id_dost) select {s}, {k.a[p.Item1]}, {p.Item4}, 30, " +
            $"case when '{rodzaj}' = 'PZ' then pozmag_id end from z returning coalesce(pozmag_id_dost, 0) || ' ' || poz_id")).ToArray();
    }

    [Fact]
    public void ReportShowsReceivedSoldAndLeft()
    {
        var k = K(); Z(k);
        var r = Soap.Rows(Soap.Call("WSKomis", "http://vendor.example/", "ZaladujRaportKomisowy", $"<filtr>1</filtr><filia_id>{k.f}</filia_id>"));
        Assert.Equal("3.000 1.000 2.000 40.00000|5.000 2.000 3.000 30.00000", string.Join("|", r.Select(w => $"{w["przyjeto"]} {w["sprzedano"]} {w["pozostalo"]} {w["wartosc"]}").Order(StringComparer.Ordinal)));
    }

    [Fact]
    public void ValueIsAskedOfThePartner()
    {
        var k = K();
        Mp_("faktury.csv", $"{k.x};A;KM.{k.i[0]};5;10\n{k.x};A;KM.{k.i[1]};3;20");
        Mp_("sprzedaz.csv", $"{k.x};1|KM.{k.i[0]}|2|10;false");
        string W(string pin) => Soap.Call("WSKomis", "http://vendor.example/", "ZwrocWartoscKomisu", $"<fiks>{k.x}</fiks><motonet>{k.x}</motonet><pin>{pin}</pin><adres>{Mp}</adres>").Value;
        Assert.Equal(("90.00", "Błędne dane logowania"), (W("1"), W("9")));
    }

    [Fact]
    public void SalesAreReportedOnce()
    {
        var k = K(); Z(k);
        Assert.EndsWith("Błędny klucz", Soap.Strings(Soap.Call("WSProfiKomis", Ns, "ZglosSprzedazKomisowa", "<klucz>1</klucz>"))[0]);
        for (int n = 0; n < 2; n++)
            Assert.EndsWith("Zakończono wysyłanie sprzedaży do MP", P("ZglosSprzedazKomisowa", k.x, $"<ileDniWstecz>1</ileDniWstecz><naDate>{DateTime.Today:yyyy-MM-dd}</naDate><domawianie>true</domawianie>").Last());
        Assert.Equal(2, File.ReadLines(Path.Combine(Dir, "sprzedaz.csv")).Count(w => w.StartsWith(k.x + ";") && w.EndsWith(";true")));
    }
    [Fact]
    public void InvoicesBecomeConsignmentReceipts()
    {
        var k = K();
        Mp_("faktury.csv", $"{k.x};A{k.x};KM.{k.i[0]};5;10\n{k.x};A{k.x};KM.{k.i[1]};3;20\n{k.x};B{k.x};KM.{k.i[0]};1;10");
        Assert.EndsWith("Zakonczenie pobierania faktur komisowych", P("PobierzFakturyKomisowe", k.x).Last());
        Assert.Contains("Pobrano 0 faktur z MP", string.Join("|", P("PobierzFakturyKomisowe", k.x)));
        Assert.Equal("6.000 3.000", S($"select string_agg(stan::text, ' ' order by art_id) from stan_magazynowy where nr_mag = {k.m}"));
        int Maile() => File.ReadLines("/tmp/pbws-test-smtp.log").Count(w => w == "RCPT TO:<komis@firma.example>");
        int n = Maile();
        S($"update dostawca_online set pin = '2' where fiks = '{k.x}'");
        Assert.EndsWith("Błąd autoryzacji podczas pobierania faktur", P("PobierzFakturyKomisowe", k.x).Last());
        Assert.Equal(n + 1, Maile());
    }

    [Fact]
    public void SourcesAreRelinked()
    {
        var k = K();
        var z = Z(k)[0].Split(' ');
        var d = Z(k, "PZD")[1].Split(' ')[1];
        S($"update dokument_pozycja set pozmag_id_dost = null where poz_id = {z[1]}; update dokument_pozycja set pozmag_id_dost = (select pozmag_id from dokmag_pozycja where art_id = {k.a[1]} " +
          $"and dokmag_id = (select max(dokmag_id) from dokument_magazynowy where filia_id = {k.f})) where poz_id = {d}");
        var pz = S($"with p as (insert into dokument_magazynowy (rodzaj, filia_id, komisowa) values ('PZ', {k.f}, 'T') returning dokmag_id) insert into dokmag_pozycja (dokmag_id, art_id, ilosc, " +
          $"pozmag_id_zrodlo) select dokmag_id, {k.a[1]}, 3, (select pozmag_id_dost from dokument_pozycja where poz_id = {d}) from p returning pozmag_id");
        Assert.EndsWith("Zakonczenie przepinania źródeł", P("PrzepnijZrodlaKomisowe", k.x).Last());
        Assert.Equal("true", Soap.Respond("WSProfiKomis", Ns, "AwaryjnePrzepinanieKomisu", $"<klucz>5894783</klucz><fiks>{k.x}</fiks><motonet>{k.x}</motonet>").Element(XName.Get("sukces", Ns)).Value);
        Assert.Equal($"{z[0]} {pz}", S($"select string_agg(pozmag_id_dost::text, ' ' order by poz_id) from dokument_pozycja where poz_id in ({z[1]}, {d})"));
    }

    [Fact]
    public void PositionsDeletedAtMpLeaveTheDelivery()
    {
        var k = K(); Z(k, "PZD");
        Mp_("skasowane.csv", $"{k.x};F{k.x};KM.{k.i[0]}");
        var r = Soap.Respond("WSProfiKomis", Ns, "SkasujPozycjeZKomisu", $"<klucz>5894783</klucz><fiks>{k.x}</fiks><motonet>{k.x}</motonet>");
        Assert.Equal(("true", k.a[1]), (r.Element(XName.Get("sukces", Ns)).Value, S($"select string_agg(art_id::text, ' ') from dokmag_pozycja join dokument_magazynowy using (dokmag_id) where filia_id = {k.f} and komisowa = 'T'")));
    }

    [Fact]
    public void PreparingPutsTheRestOnTheConsignmentLocation()
    {
        var k = K(); Z(k);
        Assert.Equal("true", V("Przygotowanie", k.x));
        Assert.Equal("3.000 2.000", S($"select string_agg(stan::text, ' ' order by art_id) from artykul_lokalizacja join lokalizacja using (lok_id) where nr_mag = {k.m} and komis = 'T'"));
    }

    [Fact]
    public void AdminReceivesOpenConsignmentDeliveries()
    {
        var k = K(); Z(k, "PZD");
        Assert.Equal(("false", "true"), (Soap.Call("WSProfiKomis", Ns, "PrzyjmijDostawyKomisoweAdmin", "<numer>1</numer>").Value, Soap.Call("WSProfiKomis", Ns, "PrzyjmijDostawyKomisoweAdmin", "<numer>29873029</numer>").Value));
        Assert.Equal("5.000 3.000 Z", S($"select string_agg(stan::text, ' ' order by art_id) || ' ' || (select status from dokument_magazynowy where filia_id = {k.f} and rodzaj = 'PZD') from stan_magazynowy where nr_mag = {k.m}"));
    }
}

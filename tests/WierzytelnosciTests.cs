using System;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class WierzytelnosciTests
{
    const string Ns = "http://services.example/";
    static readonly string T = ((int)'T').ToString(), N = ((int)'N').ToString(), C = ((int)'C').ToString();

    static XElement Call(string method, string body = "") => Soap.Call("WSWierzytelnosc", Ns, method, body);

    static string Kontrahent(string skrot) => Soap.Sql($"insert into kontrahent (skrot) values ('{skrot}') returning kontr_id");

    /// <summary>A receivable of the customer, due days from today.</summary>
    static string Wierz(string k, string nr, decimal kwota, int dni, string wz = "N") => Soap.Sql("insert into wierzytelnosc (kontr_id, filia_id, nr_dokumentu, kwota, " +
        $"termin_platnosci, wz) values ({k}, 1, '{nr}', {kwota}, current_date + {dni}, '{wz}') returning wierz_id");

    static string Ints(string name, params string[] ids) => $"<{name}>{string.Concat(ids.Select(i => $"<int>{i}</int>"))}</{name}>";

    static string Splata(string w, decimal wart, bool calkowita = false) =>
        $"<wierz_id>{w}</wierz_id><wart>{wart}</wart><wartPLN>{wart}</wartPLN><data>2024-05-06</data><splata_calkowita>{calkowita.ToString().ToLower()}</splata_calkowita>" +
        $"<import>{N}</import><uzyt_id>7</uzyt_id>";

    [Fact]
    public void Lista_i_wyszukiwanie_wierzytelnosci()
    {
        var skrot = Soap.Unique("W");
        var k = Kontrahent(skrot);
        string nr1 = Soap.Unique("FA/"), nr2 = Soap.Unique("FA/"), nr3 = Soap.Unique("WZ/");
        var w1 = Wierz(k, nr1, 100, -5); var w2 = Wierz(k, nr2, 50, 10); var w3 = Wierz(k, nr3, 30, 3, "T");
        Soap.Sql($"update wierzytelnosc set zaplacono = 50 where wierz_id = {w2}");
        string Strona(string extra = "", string typ = "32", string splacona = "32", string pole = "kwota") => string.Join("\n", Soap.Strings(Call("ZwrocWierzytelnosciStrona",
            extra + $"<wierz_id>0</wierz_id><poleSort>{pole}</poleSort><dol_gora>true</dol_gora><typ>{typ}</typ><ile>10</ile><kontr_id>{k}</kontr_id><splacona>{splacona}</splacona>" +
            $"<splacone_czesciowe>false</splacone_czesciowe><sposob_plat>0</sposob_plat><ostatnia>false</ostatnia>")));
        Assert.StartsWith($"{w3};{nr3};{skrot};30.00;0.00;", Strona());
        Assert.Equal(new[] { w3, w2, w1 }, Strona().Split('\n').Select(r => r.Split(';')[0]));
        Assert.Equal(new[] { w1, w3 }, Strona(splacona: N, pole: "zle; drop").Split('\n').Select(r => r.Split(';')[0]));
        Assert.Equal(new[] { w2, w1 }, Strona($"<wierz_id>{w3}</wierz_id><wart_sort>30</wart_sort>").Split('\n').Select(r => r.Split(';')[0]));
        Assert.Equal(w1, Strona("<ile>1</ile><ostatnia>true</ostatnia>").Split(';')[0]);
        Assert.Equal(w3, Strona(typ: ((int)'W').ToString()).Split(';')[0]);
        Assert.Equal(w1, Strona("<przeterminowane>true</przeterminowane>").Split(';')[0]);
        Assert.Equal("", Strona($"<dataOd>{DateTime.Today.AddDays(1):yyyy-MM-dd}</dataOd>"));
        Assert.Equal(w2, Call("ZwrocWierzIdDlaDokumentu", $"<dokument>{nr2}</dokument>").Value);
        Assert.Equal("0", Call("ZwrocWierzIdDlaDokumentu", "<dokument>brak</dokument>").Value);
        Assert.Equal("T", Call("SprawdzCzySplacone", $"<nr_dok>{nr2}</nr_dok>").Value);
        var d = Soap.Sql($"insert into dokument (kontr_id, nr_dokumentu) values ({k}, '{nr1}') returning dok_id");
        Assert.StartsWith("Kwota: 100.00, zapłacono: 0.00", Call("ZwrocInformacjeRozliczenie", $"<doksp_id>{d}</doksp_id>").Value);
    }

    [Fact]
    public void Splaty()
    {
        var k = Kontrahent(Soap.Unique("S"));
        var w1 = Wierz(k, Soap.Unique("FA/"), 100, 0); var w2 = Wierz(k, Soap.Unique("FA/"), 80, 0);
        Assert.Equal("true", Call("ZapiszSplate", Splata(w1, 30) + "<nrSposobPlatnosci>1</nrSposobPlatnosci>").Value);
        Assert.Equal(C, Call("ZapiszSplateImport", Splata(w1, 20)).Value);
        Assert.Equal(T, Call("ZapiszSplateImport", Splata(w2, 75, true)).Value);
        Assert.Equal("false", Call("ZapiszSplate", Splata("-1", 5)).Value);
        Assert.Equal("50.00|80.00", Soap.Sql($"select string_agg(zaplacono::text, '|' order by wierz_id) from wierzytelnosc where wierz_id in ({w1}, {w2})"));
        var splaty = Soap.Rows(Call("ZwrocListeSplatWierzytelnosci", $"<wierz_id>{w1}</wierz_id>"));
        Assert.Equal(new[] { "30.00", "20.00" }, splaty.Select(s => s["kwota"]));
        Assert.Equal(3, Soap.Rows(Call("ZwrocListeSplatWierzytelnosciCala", Ints("listaWierzId", w1, w2))).Length);
        Assert.Equal("true", Call("UsunSplate", $"<splata_id>{splaty[0]["splata_id"]}</splata_id><wierz_id>{w1}</wierz_id><splacona_wierz>{N}</splacona_wierz><uzyt_id>9</uzyt_id>").Value);
        Assert.Equal("30.00|9", Soap.Sql($"select kwota || '|' || usunal from splata_skasowana where splata_id = {splaty[0]["splata_id"]}"));
        Assert.Equal("true", Call("UsunSplatyWierzytelnosciNew", $"<wierz_id>{w1}</wierz_id>").Value);
        Assert.Equal("true", Call("UsunSplatyWierzytelnosci", $"<wierz_id>{w2}</wierz_id>").Value);
        Assert.Equal("0.00|0.00|2|0", Soap.Sql($"select string_agg(zaplacono::text, '|' order by wierz_id) || '|' || (select count(*) from splata_skasowana where wierz_id = {w1}) " +
            $"|| '|' || (select count(*) from splata where wierz_id in ({w1}, {w2})) from wierzytelnosc where wierz_id in ({w1}, {w2})"));
    }

    [Fact]
    public void Nadplata_kontrahenta()
    {
        var k = Kontrahent(Soap.Unique("N"));
        Call("ZapiszNadplateKontrahenta", $"<KontrId>{k}</KontrId><Wplacono>12.50</Wplacono>");
        Call("ZapiszNadplateKontrahenta", $"<KontrId>{k}</KontrId><Wplacono>7.50</Wplacono>");
        Assert.Equal("20.00", Call("ZwrocNadplateKontrahenta", $"<KontrId>{k}</KontrId>").Value);
        Call("AktualizujNadplateKontrahenta", $"<KontrId>{k}</KontrId><nadplata>5</nadplata><typ>{T}</typ>");
        Assert.Equal("5.00", Soap.Sql($"select nadplata from kontrahent where kontr_id = {k}"));
        Assert.Equal("0", Call("ZwrocNadplateKontrahenta", "<KontrId>-1</KontrId>").Value);
    }

    [Fact]
    public void Numer_przewozowy()
    {
        var k = Kontrahent(Soap.Unique("P"));
        string nr = Soap.Unique("FA/"), numer = Soap.Unique("LP");
        var w1 = Wierz(k, nr, 10, 0); var w2 = Wierz(k, Soap.Unique("FA/"), 20, 0);
        Assert.Equal("true", Call("ZapiszNumerPrzewozowy", Ints("lista_wierz", w1, w2) + $"<numer>{numer}</numer>").Value);
        Assert.Equal("false", Call("ZapiszNumerPrzewozowy", Ints("lista_wierz", "-1") + "<numer>X</numer>").Value);
        Assert.Equal("2", Soap.Sql($"select count(*) from wierzytelnosc where numer_przewozowy = '{numer}'"));
        var d = Soap.Sql($"insert into dokument (kontr_id, nr_dokumentu) values ({k}, '{nr}') returning dok_id");
        var r = Soap.Respond("WSWierzytelnosc", Ns, "ZaladujNumerPrzewozowy", $"<doksp_id>{d}</doksp_id>");
        Assert.Equal(new[] { numer, w1 }, r.Elements().Select(e => e.Value));
        Assert.Equal("-1", Soap.Respond("WSWierzytelnosc", Ns, "ZaladujNumerPrzewozowy", "<doksp_id>-1</doksp_id>").Elements().Last().Value);
    }

    [Fact]
    public void Raport_zadluzenia()
    {
        var k = Kontrahent(Soap.Unique("R"));
        Wierz(k, Soap.Unique("FA/"), 100, -10); Wierz(k, Soap.Unique("FA/"), 40, 5);
        XElement Raport(int dni) => Call("RaportDebt", $"<raportDebtDetalis><KontrId>{k}</KontrId><FiliaId>1</FiliaId><MinDniPoTerminie>{dni}</MinDniPoTerminie></raportDebtDetalis>");
        var wiersz = Raport(0).Elements().Single();
        Assert.Equal(new[] { k, "140.00", "100.00", "10" }, new[] { "KontrId", "DoZaplaty", "Przeterminowane", "DniPoTerminie" }.Select(n => wiersz.Element(XName.Get(n, Ns)).Value));
        Assert.Empty(Raport(11).Elements());
    }
}

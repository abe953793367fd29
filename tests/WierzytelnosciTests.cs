/*
 * Tests the receivables service WSWierzytelnosc. Each test inserts its own contractor and
 * receivable rows with SQL, then calls list, payment, overpayment, waybill and debt report methods
 * and compares the answers with the tables. Wierz sets the due date a given number of days from
 * today, so negative days make a receivable overdue. Flags are exchanged as the numeric codes of
 * T, N and C.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class WierzytelnosciTests
{
    const string Ns = "http://services.example/";
    static readonly string T = ((int)'T').ToString(), N = ((int)'N').ToString(), C = ((int)'C').ToString();

    static XElement Call(string method, string body = "") => Soap.Call("WSWierzytelnosc", Ns, method, body);

    /// <summary>
    /// Returns the new kontr_id as text from the returning clause.
    /// </summary>
    static string Kontrahent(string skrot) => Soap.Sql($"insert into kontrahent (skrot) values ('{skrot}') returning kontr_id");

    /// <summary>
    /// Every receivable is created in branch 1, with wz defaulting to N.
    /// </summary>
    static string Wierz(string k, string nr, decimal kwota, int dni, string wz = "N") => Soap.Sql("insert into wierzytelnosc (kontr_id, filia_id, nr_dokumentu, kwota, " +
        $"termin_platnosci, wz) values ({k}, 1, '{nr}', {kwota}, current_date + {dni}, '{wz}') returning wierz_id");


    /// <summary>
    /// Sends the same amount as both the value and the PLN value, and writes the bool in lower case
    /// as XML booleans require.
    /// </summary>
    static string Splata(string w, decimal wart, bool calkowita = false) =>
        $"<wierz_id>{w}</wierz_id><wart>{wart}</wart><wartPLN>{wart}</wartPLN><data>2024-05-06</data><splata_calkowita>{calkowita.ToString().ToLower()}</splata_calkowita>" +
        $"<import>{N}</import><uzyt_id>7</uzyt_id>";

    [Fact]
    public void Lista_i_wyszukiwanie_wierzytelnosci()
    {
        var (skrot, nr2, nr3) = (Soap.Unique("W"), Soap.Unique("FA/"), Soap.Unique("WZ/"));
        var k = Kontrahent(skrot);
        var w1 = Wierz(k, Soap.Unique("FA/"), 100, -5); var w2 = Wierz(k, nr2, 50, 10); var w3 = Wierz(k, nr3, 30, 3, "T");
        // w2 is now paid in full (50 of 50), so it drops out when splacona is N.
        Soap.Sql($"update wierzytelnosc set zaplacono = 50 where wierz_id = {w2}");
        // Each row comes back as semicolon-separated text that starts with the id. With dol_gora
        // true the order is ascending: amounts 30, 50 and 100 give w3, w2, w1.
        string[] Strona(string splacona, string pole) => Soap.Strings(Call("ZwrocWierzytelnosciStrona",
            $"<wierz_id>0</wierz_id><poleSort>{pole}</poleSort><dol_gora>true</dol_gora><typ>32</typ><ile>10</ile><kontr_id>{k}</kontr_id><splacona>{splacona}</splacona>" +
            $"<splacone_czesciowe>false</splacone_czesciowe><sposob_plat>0</sposob_plat><ostatnia>false</ostatnia>"));
        var wiersze = Strona("32", "kwota");
        // A row reads id;number;contractor short name;amount;paid, with two decimals.
        Assert.StartsWith($"{w3};{nr3};{skrot};30.00;0.00;", wiersze[0]);
        Assert.Equal(new[] { w3, w2, w1 }, wiersze.Select(r => r.Split(';')[0]));
        // A sort field that is not a column still returns rows, and splacona N keeps only the
        // unpaid w1 and w3.
        Assert.Equal(new[] { w1, w3 }, Strona(N, "zle; drop").Select(r => r.Split(';')[0]));
        Assert.Equal(w2, Call("ZwrocWierzIdDlaDokumentu", $"<dokument>{nr2}</dokument>").Value);
    }

    [Fact]
    public void Splaty()
    {
        var w = Wierz(Kontrahent(Soap.Unique("S")), Soap.Unique("FA/"), 100, 0);
        // The plain save answers true, while the import variant answers with the code of C.
        Assert.Equal("true", Call("ZapiszSplate", Splata(w, 30) + "<nrSposobPlatnosci>1</nrSposobPlatnosci>").Value);
        Assert.Equal(C, Call("ZapiszSplateImport", Splata(w, 20)).Value);
        // A payment for receivable id -1 is refused with false.
        Assert.Equal("false", Call("ZapiszSplate", Splata("-1", 5)).Value);
        string Stan() => Soap.Sql($"select zaplacono || '|' || (select count(*) from splata where wierz_id = {w}) from wierzytelnosc where wierz_id = {w}");
        // Payments of 30 and 20 give 50.00 paid across two rows.
        Assert.Equal("50.00|2", Stan());
        var splaty = Soap.Rows(Call("ZwrocListeSplatWierzytelnosci", $"<wierz_id>{w}</wierz_id>"));
        Assert.Equal(new[] { "30.00", "20.00" }, splaty.Select(s => s["kwota"]));
        // The deleted payment is copied, together with the deleting user's id, into
        // splata_skasowana.
        Assert.Equal("true", Call("UsunSplate", $"<splata_id>{splaty[0]["splata_id"]}</splata_id><wierz_id>{w}</wierz_id><splacona_wierz>{N}</splacona_wierz><uzyt_id>9</uzyt_id>").Value);
        Assert.Equal("30.00|9", Soap.Sql($"select kwota || '|' || usunal from splata_skasowana where splata_id = {splaty[0]["splata_id"]}"));
        Call("UsunSplatyWierzytelnosciNew", $"<wierz_id>{w}</wierz_id>");
        // Removing all payments also resets the paid amount to zero.
        Assert.Equal("0.00|0", Stan());
    }

    [Fact]
    public void Nadplata_kontrahenta()
    {
        var k = Kontrahent(Soap.Unique("N"));
        Call("ZapiszNadplateKontrahenta", $"<KontrId>{k}</KontrId><Wplacono>12.50</Wplacono>");
        Call("ZapiszNadplateKontrahenta", $"<KontrId>{k}</KontrId><Wplacono>7.50</Wplacono>");
        // Payments of 12.50 and 7.50 add up to 20.00.
        Assert.Equal("20.00", Call("ZwrocNadplateKontrahenta", $"<KontrId>{k}</KontrId>").Value);
        Call("AktualizujNadplateKontrahenta", $"<KontrId>{k}</KontrId><nadplata>5</nadplata><typ>{T}</typ>");
        // Updating with typ T adds 5, giving 25.00.
        Assert.Equal("25.00", Soap.Sql($"select nadplata from kontrahent where kontr_id = {k}"));
        // An unknown contractor reports 0 instead of failing.
        Assert.Equal("0", Call("ZwrocNadplateKontrahenta", "<KontrId>-1</KontrId>").Value);
    }

    [Fact]
    public void Numer_przewozowy()
    {
        var k = Kontrahent(Soap.Unique("P"));
        string nr = Soap.Unique("FA/"), numer = Soap.Unique("LP");
        var w1 = Wierz(k, nr, 10, 0); var w2 = Wierz(k, Soap.Unique("FA/"), 20, 0);
        // One waybill number is written to both receivables in a single call.
        Assert.Equal("true", Call("ZapiszNumerPrzewozowy", Ints("lista_wierz", w1, w2) + $"<numer>{numer}</numer>").Value);
        // A list containing -1 is refused with false.
        Assert.Equal("false", Call("ZapiszNumerPrzewozowy", Ints("lista_wierz", "-1") + "<numer>X</numer>").Value);
        Assert.Equal("2", Soap.Sql($"select count(*) from wierzytelnosc where numer_przewozowy = '{numer}'"));
        var d = Soap.Sql($"insert into dokument (kontr_id, nr_dokumentu) values ({k}, '{nr}') returning dok_id");
        // For a document numbered like w1, the service returns the waybill number followed by w1's
        // id.
        Assert.Equal(new[] { numer, w1 }, Soap.Strings(Soap.Respond("WSWierzytelnosc", Ns, "ZaladujNumerPrzewozowy", $"<doksp_id>{d}</doksp_id>")));
    }

    [Fact]
    public void Raport_zadluzenia()
    {
        var k = Kontrahent(Soap.Unique("R"));
        Wierz(k, Soap.Unique("FA/"), 100, -10); Wierz(k, Soap.Unique("FA/"), 40, 5);
        XElement Raport(int dni) => Call("RaportDebt", $"<raportDebtDetalis><KontrId>{k}</KontrId><FiliaId>1</FiliaId><MinDniPoTerminie>{dni}</MinDniPoTerminie></raportDebtDetalis>");
        var wiersz = Raport(0).Elements().Single();
        // An amount of 100 due ten days ago plus 40 due in five days gives 140.00 to pay, 100.00
        // overdue and 10 days past due.
        Assert.Equal(new[] { k, "140.00", "100.00", "10" }, new[] { "KontrId", "DoZaplaty", "Przeterminowane", "DniPoTerminie" }.Select(n => wiersz.Element(XName.Get(n, Ns)).Value));
        // No receivable is 11 or more days overdue, so the report is empty.
        Assert.Empty(Raport(11).Elements());
    }
}

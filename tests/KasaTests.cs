/*
 * Tests the life cycle of cash reports, internal registers, cash documents and their lines in the
 * WSKasa service. Filia and Raport create fresh branches and main reports by SQL. Random numbers
 * from Nr serve as register and user ids. Kol and Value reduce a reply to one column or its text,
 * so each assertion can compare plain strings. Dokument saves a document through the service and
 * is shared by the last two tests.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class KasaTests
{
    const string Service = "WSKasa", Ns = "http://ws.example/";

    static XElement Call(string method, string body = "") => Soap.Call(Service, Ns, method, body);
    static string Value(string method, string body = "") => Call(method, body).Value;
    /// <summary>
    /// Returns one named column from every row of the reply, in reply order.
    /// </summary>
    static string[] Kol(string method, string body, string kolumna) => Soap.Rows(Call(method, body)).Select(r => r[kolumna]).ToArray();
    static string Nr() => Random.Shared.Next(1000000, 99999999).ToString();
    static string Filia() => Soap.Sql($"insert into filia (skrot) values ('{Soap.Unique("KS")}') returning filia_id");
    /// <summary>
    /// When k is null, a random register number is used.
    /// </summary>
    static string Raport(string f, string k = null) => Soap.Sql($"insert into raport_kasowy (nr_kasy, filia_id) values ({k ?? Nr()}, {f}) returning rap_id");

    [Fact]
    public void MainReportsAreOpenedClosedOnceAndListed()
    {
        var (f, k, u) = (Filia(), Nr(), Nr());
        // Asks for the open report of register k, or a new one, and expects exactly one row.
        string Otworz() => Kol("ZwrocOtwartyLubNowyRaport", $"<nr_kasy>{k}</nr_kasy><filia_id>{f}</filia_id><uzyt_id>{u}</uzyt_id><otworz_nowy>true</otworz_nowy>", "rap_id").Single();
        string Zamknij(string r) => Value("ZamknijRaportKasowy", $"<Rap_id>{r}</Rap_id><uzyt_id>{u}</uzyt_id>");
        var r1 = Otworz();
        // Closing works once. The second close of the same report returns false.
        Assert.Equal(("true", "false"), (Zamknij(r1), Zamknij(r1)));
        var r2 = Otworz();
        // Lists reports of register k with the newest first.
        Assert.Equal(new[] { r2, r1 }, Kol("ZwrocRaportyKasowe", $"<stan>0</stan><nr_kasy>{k}</nr_kasy>", "rap_id"));
    }

    [Fact]
    public void InternalReportsAreOpenedInTheMainReport()
    {
        var (f, k) = (Filia(), Nr());
        var rap = Raport(f, k);
        // The internal register is bound to main register k, so the open main report rap becomes
        // its parent.
        var kw = Soap.Sql($"insert into kasa_wew (nazwa, filia_id, kasa_gl_id) values ('W', {f}, {k}) returning kasawew_id");
        var w1 = Soap.Rows(Call("ZwrocOtwartyRaportKasowyWew", $"<kasa_id>{kw}</kasa_id>")).Single();
        // The register's open internal report must belong to rap and be in state "O".
        Assert.Equal((rap, "O"), (w1["rap_gl_id"], w1["stan"]));
        string[] Nowy(string kasa) => Kol("OtworzNowyRaportKasowy", $"<rapWew_id>{w1["rapwew_id"]}</rapWew_id><uzyt_id>5</uzyt_id><kasawew_id>{kasa}</kasawew_id><rapGl_id>{rap}</rapGl_id>", "rapwew_id");
        var w2 = Nowy(kw).Single();
        // Opening for a register id of -1 returns no rows.
        Assert.Empty(Nowy("-1"));
        // Both internal reports are listed, oldest first, when not only open ones are wanted.
        Assert.Equal(new[] { w1["rapwew_id"], w2 }, Kol("ZwrocRaportKasowyWew", $"<kasa_id>{kw}</kasa_id><raporgGl_id>{rap}</raporgGl_id><tylko_otwarte>false</tylko_otwarte>", "rapwew_id"));
    }

    [Fact]
    public void InternalRegistersAreAddedEditedAndDeleted()
    {
        var (f, a, b, pc) = (Filia(), Soap.Unique("A"), Soap.Unique("B"), Soap.Unique("PC"));
        string Dodaj(string nazwa) => Value("DodajKaseWewnetrzna", $"<nazwa>{nazwa}</nazwa><pc_id>{pc}</pc_id><filia_id>{f}</filia_id><kasa_gl_id>1</kasa_gl_id>");
        // Reusing name a in the same branch is refused with false.
        Assert.Equal(("true", "true", "false"), (Dodaj(a), Dodaj(b), Dodaj(a)));
        string[] Kasy() => Kol("ZwrocDostepneKasyWewFilii", $"<filia_id>{f}</filia_id>", "nazwa");
        Assert.Equal(new[] { a, b }, Kasy());
        Assert.Null(Soap.Call(Service, Ns, "ZwrocDostepneKasyWewFilii", $"<filia_id>{f}</filia_id>", null));
        var id = Kol("ZwrocKaseDlaPC", $"<pc_id>{pc}</pc_id>", "kasawew_id").First();
        // Renames the register and moves it to another PC in one call.
        Assert.Equal("true", Value("EdytujKaseWewnetrzna", $"<kasa_id>{id}</kasa_id><nazwa>C{a}</nazwa><PC_ID>X{pc}</PC_ID>"));
        Assert.Contains("C" + a, Kasy());
        Assert.Equal("true", Value("UsunKaseWewnetrzna", $"<kasa_id>{id}</kasa_id>"));
        Assert.Equal(new[] { b }, Kasy());
    }

    /// <summary>
    /// Saves a cash document in report rap and returns the reply strings, where [1] is the new
    /// dok_id and [2] is its number.
    /// </summary>
    static string[] Dokument(string rap, string f) => Soap.Strings(Soap.Respond(Service, Ns, "ZapiszDokumentKasowy", $"<rap_id>{rap}</rap_id><dataWystawienia>2024-05-06T10:00:00</dataWystawienia>" +
        $"<kontr_id>0</kontr_id><uzyt_id>3</uzyt_id><rodzaj>80</rodzaj><filia_id>{f}</filia_id><przygotowanie>false</przygotowanie><dokid_old>0</dokid_old><rapwew_id>0</rapwew_id><status>78</status><uwagi>u</uwagi>"));

    [Fact]
    public void CashDocumentsAreNumberedEditedAndDeleted()
    {
        var f = Filia(); var rap = Raport(f);
        var (d1, d2) = (Dokument(rap, f), Dokument(rap, f));
        // Two documents in one report must get different numbers.
        Assert.NotEqual(d1[2], d2[2]);
        Value("AktualizujUwagiDokKasowy", $"<dok_id>{d2[1]}</dok_id><uwagi>nowe</uwagi><uzyt_id>3</uzyt_id>");
        string Ostatni() => Soap.Rows(Call("ZwrocOstatniDokumentKasowy", $"<rap_id>{rap}</rap_id><kontr_id>0</kontr_id><uzyt_id>0</uzyt_id><rodzaj_dok>80</rodzaj_dok><rap_wew_id>0</rap_wew_id><status>78</status>")).Single()["uwagi"];
        Assert.Equal("nowe", Ostatni());
        string Usun() => Value("UsunDokumentKasowy", $"<dok_id>{d2[1]}</dok_id><uzyt_id>3</uzyt_id><uwagi>x</uwagi>");
        // Deleting works once. The last document left is then d1, with its original remarks "u".
        Assert.Equal(("true", "false", "u"), (Usun(), Usun(), Ostatni()));
    }

    [Fact]
    public void CashLinesPayReceivablesAndGiveThemBack()
    {
        var (f, nr) = (Filia(), Soap.Unique("FA/"));
        // Creates a contractor, a receivable of 100 and a document, all with number nr. fa is the
        // document's id.
        var fa = Soap.Sql($"with k as (insert into kontrahent (skrot) values ('{nr}') returning kontr_id), w as (insert into wierzytelnosc (kontr_id, nr_dokumentu, kwota, " +
            $"termin_platnosci) select kontr_id, '{nr}', 100, now() from k) insert into dokument (kontr_id, nr_dokumentu) select kontr_id, '{nr}' from k returning dok_id");
        var d = Dokument(Raport(f), f)[1];
        string[] Zapisz(int w) => Soap.Strings(Soap.Respond(Service, Ns, "ZapiszPozycjeDokumenuKasowego", $"<dok_id>{d}</dok_id><dokspid>{fa}</dokspid><Opis>o</Opis><Wartosc>{w}</Wartosc><uzyt_id>3</uzyt_id>"));
        string Zaplacono() => Soap.Sql($"select zaplacono from wierzytelnosc where nr_dokumentu = '{nr}'");
        // Two lines of 30 and 50 pay the receivable. p2[2] is the second line's number, and
        // zaplacono becomes 80.
        Zapisz(30); var p2 = Zapisz(50);
        Assert.Equal(("2", "80.00"), (p2[2], Zaplacono()));
        string Usun() => Value("UsunPozycjeDokumentuKasowego", $"<pid>{p2[1]}</pid><did>{d}</did><uzyt_id>3</uzyt_id><usun>true</usun>");
        // Deleting the 50 line gives that amount back, leaving 30 paid. A second delete returns
        // false.
        Assert.Equal(("true", "false", "30.00"), (Usun(), Usun(), Zaplacono()));
        // The assertion expects both line values to be listed after the deletion.
        Assert.Equal(new[] { "30.00", "50.00" }, Kol("ZwrocPozycjeDokumentuKasowego", $"<dok_id>{d}</dok_id>", "wartosc"));
    }
}

/*
 * Tests the WSDokument editing methods: numbering registers, printing a reservation into a WZ,
 * sales and PZ headers, WZ headers and WZ priorities. Dok seeds all the rows a test needs in one
 * SQL statement. Each test then calls methods through V or N and checks the database directly with
 * Soap.Sql. Every name is made unique with Soap.Unique, so tests can share one database without
 * clashing.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class DokumentEdycjaTests
{
    /// <summary>
    /// D0 is the date sent in date parameters; later assertions expect its date part, 2030-01-31,
    /// to come back.
    /// </summary>
    const string Service = "WSDokument", Ns = "http://selrotro.example/", D0 = "2030-01-31T00:00:00";

    static XElement Call(string m, params object[] p) => Soap.Call(Service, Ns, m, X(p));
    static string V(string m, params object[] p) => Call(m, p)?.Value;
    /// <summary>
    /// N makes the same call with an explicit null final argument, and a missing result maps to
    /// null.
    /// </summary>
    static string N(string m, params object[] p) => Soap.Call(Service, Ns, m, X(p), null)?.Value;
    /// <summary>
    /// C sends a char as its numeric code, so 'F' becomes "70".
    /// </summary>
    static string C(char c) => ((int)c).ToString();

    /// <summary>
    /// In one CTE chain, Dok inserts a branch, a contractor and a document of the given kind. It
    /// adds two articles with indexes 0 and 1 and one position each, with quantity 2+i and price
    /// 1.5+i*0.5: 2 at 1.50 and 3 at 2.00. It returns the branch, contractor and document ids plus
    /// the prefix.
    /// </summary>
    static (string F, string K, string D, string P) Dok(string rodzaj)
    {
        var p = Soap.Unique("E");
        var r = Soap.Sql($"with f as (insert into filia (skrot) values ('{p}') returning filia_id), k as (insert into kontrahent (skrot) values ('{p}') returning kontr_id), " +
            $"d as (insert into dokument_magazynowy (rodzaj, filia_id, kontr_id) select '{rodzaj}', filia_id, kontr_id from f, k returning *), " +
            $"a as (insert into artykul (prefiks, indeks, nazwa) values ('{p}', '0', 'A'), ('{p}', '1', 'B') returning art_id, indeks::int i), " +
            "x as (insert into dokmag_pozycja (dokmag_id, art_id, ilosc, cena) select dokmag_id, art_id, 2 + i, 1.5 + i * 0.5 from d, a) " +
            "select concat_ws('|', filia_id, kontr_id, dokmag_id) from d").Split('|');
        return (r[0], r[1], r[2], p);
    }

    [Fact]
    public void NumberingRegistersGiveBranchesNumbersInTheirFormat()
    {
        var n = V("UtworzNowyRejestrNumeracji");
        // Edytuj configures register n for invoice kind 'F', with counter 41 and reset 'R'. A
        // format without {N} is refused (false); one with {N} is accepted.
        string Edytuj(string format) => V("EdytujNumeracjeDokumentu", "rodzaj", C('F'), "format", format, "zerowanie", C('R'), "numer", 41, "domyslny", "false", "num_id", n);
        Assert.Equal("false|true", Edytuj("FV") + "|" + Edytuj("FV/{N}/{F}"));
        var p = Soap.Unique("N");
        var f = Soap.Sql($"insert into filia (skrot, num_id) values ('{p}', {n}) returning filia_id");
        // The next invoice number is 41+1 = 42, formatted with the branch short name. Kind 'P' was
        // never set on this register and is expected as P/1/ followed by the current year.
        Assert.Equal($"FV/42/{p}|P/1/{DateTime.Today.Year}", Soap.Sql($"select nastepny_numer('F', {f}) || '|' || nastepny_numer('P', {f})"));
        string Usun() => V("UsunRejestrNumeracji", "num_id", n);
        // Removing the register fails while a branch uses it and succeeds once that branch is
        // deleted. The delete's own output is expected to be empty.
        Assert.Equal("false|true", Usun() + "|" + Soap.Sql($"delete from filia where filia_id = {f}") + Usun());
        Assert.DoesNotContain(n, Soap.Strings(Call("ZwrocDostepneRejestryNumeracji")));
    }

    [Fact]
    public void PrintingTurnsAReservationIntoAWzQueuesRequestsAndCountsCopies()
    {
        var d = Dok("RZ");
        Soap.Sql($"update dokument_magazynowy set nr_mag = 1 where dokmag_id = {d.D}; insert into stan_magazynowy (art_id, nr_mag, stan_rezerwacji) " +
            $"select art_id, 1, ilosc from dokmag_pozycja where dokmag_id = {d.D}");
        // Utworz joins the values of the response elements with ';'. The first part is the
        // position lines and the second is the created WZ id.
        string Utworz() => Soap.Respond(Service, Ns, "WydrukujUtworzWZ", X(new object[] { "dokmag_id", d.D, "filia_id", d.F, "drukuj_fizycznie_wz", "true", "rodzaj_wydruku", "WZC" }))
            .Elements().Aggregate("", (s, e) => s + e.Value + ";");
        var r = Utworz().Split(';');
        // Each position prints as prefix.index|name|quantity|price, one per line.
        Assert.Equal($"{d.P}.0|A|2.000|1.50\n{d.P}.1|B|3.000|2.00", r[0]);
        // A second call on the same reservation returns -1, and the reserved stock of its articles
        // has dropped to 0.
        Assert.Equal(("-1;", "0"), (Utworz(), Soap.Sql($"select sum(stan_rezerwacji)::int from stan_magazynowy where art_id in (select art_id from dokmag_pozycja where dokmag_id = {d.D})")));
        var numer = V("ZmienStanWydrukuDokDrukPdf", "dok_id", r[1], "mag_sp", "true", "wydruk_niewydruk", "true", "filia_id", d.F, "drukPdf", 'N');
        // The WZ now has a WZ/ number and a print count of 2. The branch has two queue entries,
        // listed in insert order as kind plus pdf flag.
        Assert.Equal($"{numer}|2|WZCN,WZN", Soap.Sql("select concat_ws('|', numer, wydrukow, (select string_agg(rodzaj || pdf, ',' order by druk_id) " +
            $"from kolejka_wydruku where filia_id = {d.F})) from dokument_magazynowy where dokmag_id = {r[1]} and numer like 'WZ/%'"));
        // No label data comes back for this WZ through N.
        Assert.Null(N("ZwrocDaneDlaEtykietyWz", "numerWz", numer));
    }

    [Fact]
    public void SalesAndPzHeadersAndPaymentsAreSavedWithTheReceivable()
    {
        var d = Dok("PZ");
        var fa = Soap.Sql($"with w as (insert into wierzytelnosc (kontr_id, nr_dokumentu, kwota, zaplacono, termin_platnosci) values ({d.K}, '{d.P}', 9, 4, now())) " +
            $"insert into dokument (kontr_id, nr_dokumentu) values ({d.K}, '{d.P}') returning dok_id");
        // Sp sends discount 2.5, payment method 3, due date D0 and usun_splaty true.
        string Sp(object id) => V("EdytujDokumentSp", "doksp_id", id, "skonto", "2.5", "nr_sposobu_platnosci", 3, "termin_platnosci", D0, "drukowanie_uwag", C('T'),
            "data_transakcji", D0, "pomijany_rotacja", C('N'), "usun_splaty", "true");
        // An existing document returns 1; id -1 returns -1.
        Assert.Equal("1|-1", Sp(fa) + "|" + Sp(-1));
        // The receivable is matched by contractor and document number. It gets the same due date
        // and payment method, and its paid amount goes from 4 to 0.00.
        Assert.Equal("2.50|3|2030-01-31|3|0.00", Soap.Sql("select concat_ws('|', skonto, d.sposob_plat_id, w.termin_platnosci, w.sposob_plat_id, zaplacono) " +
            $"from dokument d join wierzytelnosc w using (kontr_id, nr_dokumentu) where dok_id = {fa}"));
    }

    [Fact]
    public void WzHeaderEditsKeepWhatTheirVariantDoesNotCarry()
    {
        var d = Dok("WZ");
        var pr = V("ZapiszPriorytet", "kolejnosc", 1, "nazwa", d.P, "opis", "");
        // Wz puts the shared header fields in front of the fields specific to each method.
        string Wz(string m, params object[] p) => V(m, new object[] { "dokmag_id", d.D, "uwagi", "U", "drukowanie_uwag", C('T'), "uzyt_id", 5,
            "zbiorcze_wydanie", C('N') }.Concat(p).ToArray());
        // concat_ws skips nulls, so a route that is not set, odbior_osobisty 'N' (made null by
        // nullif) and a missing wydanie row all drop out of the string.
        string Stan() => Soap.Sql($"select concat_ws('|', uwagi, komisowa, specjalna, priorytet_id, trasa_odbior, nullif(odbior_osobisty, 'N'), (select status from wydanie where dokmag_id = {d.D})) " +
            $"from dokument_magazynowy where dokmag_id = {d.D}");
        Assert.Equal("true", Wz("EdytujDokumentWZ", "czy_wz_komisowa", "T", "priorytetId", pr));
        // Remarks are U, komisowa is T, specjalna is N, and the priority is set.
        Assert.Equal($"U|T|N|{pr}", Stan());
        Assert.Equal("true", Wz("EdytujDokumentMagazynowyWKoszyku", "specjalna", "true", "trasaOdbior", "R1"));
        N("UstawStatusMagazynowyWz", "dokmagId", d.D, "status", 2); N("UstawNajblizszaDostawe", "kontrahentId", d.K, "dokumentMagazynowyId", d.D, "odbiorOsobisty", "true");
        // After the basket edit, specjalna is T, the route is R1 and priorytet_id is empty. The
        // two N calls leave odbior_osobisty and the wydanie status out of the result.
        Assert.Equal("U|T|T|R1", Stan());
        Soap.Sql($"update dokument_magazynowy set status = 'A' where dokmag_id = {d.D}");
        // Once the status is 'A', the same edit is refused with false.
        Assert.Equal("false", Wz("EdytujDokumentWZ"));
    }

    [Fact]
    public void WzPrioritiesStayUniqueAndThoseInUseCannotBeRemoved()
    {
        var d = Dok("WZ");
        string Zapisz(int k, string n) => V("ZapiszPriorytet", "kolejnosc", k, "nazwa", d.P + n, "opis", "");
        // Priority a has order 2 and priority b has order 1.
        string a = Zapisz(2, "A"), b = Zapisz(1, "B");
        string Zmien(string n) => V("AktualizujPriorytetWz", "priorytetId", b, "kolejnosc", 3, "nazwa", d.P + n, "opis", "");
        // Saving a name that already exists returns -1. Renaming b to a's name gives false;
        // renaming it to a new name gives true.
        Assert.Equal("-1|false|true", Zapisz(3, "A") + "|" + Zmien("A") + "|" + Zmien("C"));
        // Only this test's priorities are kept; A comes before the renamed C.
        Assert.Equal(new[] { d.P + "A", d.P + "C" }, Call("ZwrocPriorytetyWz").Elements().Select(e => e.Element(XName.Get("Nazwa", Ns)).Value).Where(n => n.StartsWith(d.P)));
        // The document now uses priority a, which decides the results below.
        Call("AktualizujPrioryrtetIdWz", "dokmagId", d.D, "priorytetId", a);
        object[] q = { "dokmagId", d.D, "priorytetId", b, "kolejnosc", 3, "nazwa", d.P + "N", "opis", "" };
        // All four methods receive one shared parameter set through N. The expected results are
        // empty, -1, false and false.
        Assert.Equal("|-1|false|false", string.Join("|", new[] { "AktualizujPrioryrtetIdWz", "ZapiszPriorytet", "AktualizujPriorytetWz", "UsunPriorytetWz" }.Select(m => N(m, q))));
        string Uzywany(string id) => V("SprawdzCzyPriorytetUzywany", "priorytetId", id);
        Assert.Equal("true|false", Uzywany(a) + "|" + Uzywany(b));
        // Deleting a, which is in use, is refused; deleting b, which is unused, succeeds.
        Assert.Equal("false|true", V("UsunPriorytetWz", "priorytetId", a) + "|" + V("UsunPriorytetWz", "priorytetId", b));
    }
}

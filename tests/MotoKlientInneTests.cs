/*
 * Covers the remaining WSMotoKlient methods: daily turnover updates, the logistic minimum, prefix
 * and contest turnover reports, printed documents, payment import, the sync queue log and
 * diagnostic echoes. Each test makes its own contractors, articles and documents through Kontr,
 * Art and Dok. It then calls the service with the credential XML that Kontr returns. Checks read
 * reply elements found by local name, or the tables the call wrote.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class MotoKlientInneTests
{
    const string Service = "WSMotoKlient", Ns = "http://selrotro.example/";

    static XElement Call(string method, string body = "") => Soap.Call(Service, Ns, method, body);
    /// <summary>
    /// Result takes the first child element of what Soap.Respond returns.
    /// </summary>
    static XElement Result(string method, string body) => Soap.Respond(Service, Ns, method, body).Elements().First();
    /// <summary>
    /// V matches on local name only, so namespaces don't matter. First throws when the element is
    /// missing.
    /// </summary>
    static string V(XElement e, string name) => e.Descendants().First(d => d.Name.LocalName == name).Value;
    /// <summary>
    /// Vs gives one '|'-joined string of the named children for each item element, in document
    /// order.
    /// </summary>
    static string[] Vs(XElement e, string item, params string[] cols) => e.Descendants().Where(d => d.Name.LocalName == item).Select(i => string.Join("|", cols.Select(c => V(i, c)))).ToArray();
    /// <summary>
    /// Replacing "fiks&gt;" and "motonet&gt;" renames both the opening and closing tags to the
    /// capitalised forms used inside authRequest.
    /// </summary>
    static string Auth(string a) => X("authRequest", a.Replace("fiks>", "Fiks>").Replace("motonet>", "Motonet>"));

    static (string k, string auth) Kontr()
    {
        string f = Soap.Unique("F"), m = Soap.Unique("M");
        return (Sql($"insert into kontrahent (skrot, fiks, nr_motonet, pobieranie_faktur) values ('{Soap.Unique("MK")}', '{f}', '{m}', 'T') returning kontr_id"), X("fiks", f, "motonet", m));
    }
    static string Art(string pref = "MK") => Sql($"insert into artykul (prefiks, indeks, nazwa) values ('{pref}', '{Soap.Unique("I")}', 'Art') returning art_id");
    /// <summary>
    /// One statement inserts the document and its lines through CTEs. data is a SQL expression, so
    /// callers pass current_date or a quoted date. lines is a VALUES list of (article, quantity,
    /// price).
    /// </summary>
    static string Dok(string k, string data, string lines, string typ = "FA") =>
        Sql($"with d as (insert into dokument (kontr_id, data, typ, nr_dokumentu) values ({k}, {data}, '{typ}', '{Soap.Unique("D")}') returning dok_id), " +
           $"p as (insert into dokument_pozycja (dok_id, art_id, ilosc, cena) select dok_id, l.* from d, (values {lines}) l) select dok_id from d");

    [Fact]
    public void BiDailyUpdateStoresTheDaysTurnover()
    {
        var (k, auth) = Kontr();
        string a = Art();
        // 2 × 10 + 1 × 5 gives 25.00 net over 3 units.
        Dok(k, "current_date", $"({a}, 2, 10), ({a}, 1, 5)");
        Call("BusinesssInteligenceDailyUpdate", auth);
        Assert.Equal("25.00|3.000", Sql($"select netto || '|' || ilosc from obroty_dzien where kontr_id = {k} and data = current_date"));
        // Assert.Throws requires exactly Exception, not a subclass, when the contractor is
        // unknown.
        Assert.Throws<Exception>(() => Call("BusinesssInteligenceDailyUpdate", X("fiks", "nie", "motonet", "ma")));
    }

    [Fact]
    public void LogisticMinimumComparesOpenReservations()
    {
        var (k, auth) = Kontr();
        string a = Art();
        Sql($"insert into minimum_logistyczne (kontr_id, nr, wartosc, data_utworzenia) values ({k}, 0, 500, now() - interval '1 day')");
        // Two RZ reservations of one unit at 100 and 150 make 250, compared against the minimum of
        // 500.
        foreach (var c in new[] { 100, 150 })
            Sql($"with d as (insert into dokument_magazynowy (rodzaj, kontr_id) values ('RZ', {k}) returning dokmag_id) insert into dokmag_pozycja (dokmag_id, art_id, ilosc, cena) select dokmag_id, {a}, 1, {c} from d");
        var r = Call("ZwrocKwoteMinimalna", auth);
        Assert.Equal("Ok|500.00|250.00000", $"{V(r, "status")}|{V(r, "KwotaMinimalnaKlienta")}|{V(r, "KwotaRezerwacji")}");
        // Unknown credentials answer with status NotFound rather than a fault.
        Assert.Equal("NotFound", V(Call("ZwrocKwoteMinimalna", X("fiks", "nie", "motonet", "ma")), "status"));
    }

    [Fact]
    public void ProfiPowerReportsTurnoverPerUserPeriodAndPrefix()
    {
        string p1 = Soap.Unique("P"), p2 = Soap.Unique("P"), a1 = Art(p1), a2 = Art(p2), k1 = Kontr().k, k2 = Kontr().k;
        // k1's June lines are 2 × 10 under p1 and 1 × 5 under p2. k2 has 3 × 1 in June and 9 × 1
        // in July, both under p1.
        Dok(k1, "'2031-06-05'", $"({a1}, 2, 10), ({a2}, 1, 5)");
        Dok(k2, "'2031-06-05'", $"({a1}, 3, 1)");
        Dok(k2, "'2031-07-05'", $"({a1}, 9, 1)");
        string U(string k) => X("ProfiPowerUsers", X("ContractorId", k, "StartDate", "2031-06-01", "EndDate", "2031-06-30"));
        var r = Call("GetProfiPowerReport", Soap.Array("profiPowerPrefiks", p1) + $"<profiPowerUsers>{U(k1)}{U(k2)}</profiPowerUsers>");
        // Only p1 is requested and only June counts, so k1 reports 20.00 and k2 reports 3.00.
        Assert.Equal(new[] { $"{k1}|{p1}|20.00", $"{k2}|{p1}|3.00" }, Vs(r, "ProfiPowerValue", "ContractorId", "Prefix", "NetValue"));
    }

    [Fact]
    public void ContestSummaryAddsMarksPerContractor()
    {
        string a = Art(), k1 = Kontr().k, k2 = Kontr().k, c = Sql("insert into konkurs (nazwa, data_od, data_do) values ('K', '2031-01-01', '2031-12-31') returning konkurs_id");
        // Each line of each document becomes a mark carrying its quantity and quantity × price.
        foreach (var d in new[] { Dok(k1, "'2031-07-02'", $"({a}, 2, 10)"), Dok(k1, "'2031-07-03'", $"({a}, 1, 4)"), Dok(k2, "'2031-07-04'", $"({a}, 5, 1)"), Dok(k2, "'2031-09-01'", $"({a}, 7, 1)") })
            Sql($"insert into konkurs_znacznik (konkurs_id, poz_id, ilosc, wartosc) select {c}, poz_id, ilosc, ilosc * cena from dokument_pozycja where dok_id = {d}");
        var r = Call("GetContestSummary", X("contestId", c, "dateTimePeriod", X("startDate", "2031-07-01", "endDate", "2031-07-31")) + "<prefixes/>");
        // July gives k1 2 + 1 units worth 20 + 4, and k2 5 units worth 5. The September document
        // falls outside the period.
        Assert.Equal(new[] { $"{k1}|3.000|24.00", $"{k2}|5.000|5.00" }, Vs(r, "ContrahentSummaryValue", "ContractorId", "Quantity", "Value"));
    }

    [Fact]
    public void PrintedDocumentsAreReadFromStoredSales()
    {
        var (k, auth) = Kontr();
        string a = Art(), req = $"<authRequest>{auth.Replace("fiks>", "Fiks>").Replace("motonet>", "Motonet>")}</authRequest>";
        string d1 = Dok(k, "'2031-08-02'", $"({a}, 2, 10), ({a}, 1, 3)"), d2 = Dok(k, "'2031-08-09'", $"({a}, 1, 7)");
        // A PG document in the same month must not appear among the FA headers.
        Dok(k, "'2031-08-03'", $"({a}, 1, 1)", "PG");
        // d1 is 2 × 10 + 1 × 3 = 23 net and d2 is 7.
        Assert.Equal(new[] { $"{d1}|23.00000", $"{d2}|7.00000" }, Vs(Result("GetDocumentsHeaders", req + X("type", "FA", "month", 8, "year", 2031)), "DocumentHeader", "Id", "NetValue"));
        var doc = Result("GetDocumentByID", req + X("id", d1));
        Assert.Equal(new[] { "2.000|10.00", "1.000|3.00" }, Vs(doc, "DocumentPosition", "Quantity", "Price"));
        // An unknown id yields an empty result element.
        Assert.Empty(Result("GetDocumentByID", req + X("id", -1)).Elements());
    }

    [Fact]
    public void ImportedPaymentsRaiseReceivables()
    {
        var (k, a) = Kontr();
        string n1 = Soap.Unique("W"), n2 = Soap.Unique("W");
        Sql($"insert into wierzytelnosc (kontr_id, nr_dokumentu, kwota, termin_platnosci) values ({k}, '{n1}', 100, current_date), ({k}, '{n2}', 50, current_date)");
        string P(string n, int kwota) => X("Payment", X("DocumentNumber", n, "Amount", kwota, "Date", "2031-05-05"));
        // Payments match receivables by document number. The one for "brak" matches none and is
        // returned in the reply.
        var r = Call("ImportPayments", Auth(a) + "<payments>" + P(n1, 40) + P(n2, 50) + P("brak", 1) + "</payments>");
        Assert.Equal(new[] { "brak" }, Soap.Strings(r.Elements().First()));
        // Ordering by the boolean nr_dokumentu = n2 puts n1 first, giving 40.00 then 50.00. These
        // are followed by the count of the two payment rows marked as imported.
        Assert.Equal("40.00|50.00|2", Sql($"select string_agg(zaplacono::text, '|' order by nr_dokumentu = '{n2}') || '|' || (select count(*) from splata s join wierzytelnosc w using (wierz_id) where w.kontr_id = {k} and s.import = 'T') from wierzytelnosc where kontr_id = {k}"));
    }

    [Fact]
    public void OptiSyncLogMarksQueueRows()
    {
        string q1 = Sql("insert into optima_kolejka (rodzaj, obiekt_id) values ('K', 1) returning id"), q2 = Sql("insert into optima_kolejka (rodzaj, obiekt_id) values ('K', 2) returning id");
        string L(string id, bool ok, string msg) => V(Call("ImportLog", Auth(Kontr().auth) + X("log", X("Id", id, "Success", ok.ToString().ToLower(), "Message", msg))), "Success");
        // Id -1 matches no queue row, so the call answers false.
        Assert.Equal("true|true|false", string.Join("|", L(q1, true, ""), L(q2, false, "Brak NIP"), L("-1", true, "")));
        // A success leaves status T with an empty error text; a failure stores B and the message.
        Assert.Equal("T||B|Brak NIP", Sql($"select string_agg(status || '|' || blad, '|' order by id) from optima_kolejka where id in ({q1}, {q2})"));
        // An empty authRequest makes the call fail.
        Assert.ThrowsAny<Exception>(() => Call("ImportLog", "<authRequest/>" + X("log", X("Id", q1))));
    }

    [Fact]
    public void DiagnosticsAnswer()
    {
        // ZwrocString and Test echo their argument, and CzyDziala answers true.
        Assert.Equal("abc|xyz|true", $"{Call("ZwrocString", X("s", "abc")).Value}|{Call("Test", X("s", "xyz")).Value}|{Call("CzyDziala").Value}");
        Assert.Equal("pbws", Soap.Strings(Call("TestWS"))[0]);
    }
}

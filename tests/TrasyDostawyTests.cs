/*
 * Tests the delivery-route service: routes, delivery slots, a contractor's route and slot
 * assignments, per-route contractor codes, and templates grouping routes with their slots. Helpers
 * insert bare routes, slots and contractors through SQL. Each test reads its results back through
 * the service listings and through direct queries filtered by its own ids.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class TrasyDostawyTests
{
    const string Service = "WSTrasyDostawy", Ns = "http://selrotro.example/";

    static XElement Wynik(string method, string body = "") => Soap.Call(Service, Ns, method, body);
    static string Call(string method, string body = "") => Wynik(method, body).Value;
    /// <summary>
    /// Returns the child value in the service namespace, or null when the child is absent.
    /// </summary>
    static string V(XElement e, string n) => e.Element(XName.Get(n, Ns))?.Value;
    static string Trasa() => Sql($"insert into trasa (symbol, nazwa) values ('{Soap.Unique("TR")}', 'T') returning tr_id");
    static string Slot(string g) => Sql($"insert into dostawa (nazwa, godzina, dzien) values ('S', '{g}', 1) returning dost_id");
    static string Kontr() => Sql($"insert into kontrahent (skrot) values ('{Soap.Unique("TD")}') returning kontr_id");
    /// <summary>
    /// The comment is c plus the slot id, so listings show which assignment a row belongs to.
    /// </summary>
    static string Przypisz(object k, object t, object d) => Call("ZapiszDostaweKontrahenta", X("kontr_id", k, "tr_id", t, "dost_id", d, "komentarz", "c" + d));

    [Fact]
    public void RoutesAreSavedEditedListedAndDeleted()
    {
        string s1 = Soap.Unique("TR"), s2 = Soap.Unique("TR");
        string Zapisz(string s, string p) => Call("ZapiszTrasa", X("symbol", s, "nazwa", "N" + s, "opis", "o", "priorytet", p, "przewoznik", "DPD"));
        // A blank priority is accepted, but saving symbol s1 a second time returns false.
        Assert.Equal("true true false", $"{Zapisz(s1, "5")} {Zapisz(s2, "")} {Zapisz(s1, "1")}");
        string T(string s) => Sql($"select tr_id from trasa where symbol = '{s}'");
        string t1 = T(s1), t2 = T(s2);
        Assert.Equal("true", Call("EdytujTrasa", X("idTrasa", t2, "symbol", s2, "nazwa", "B", "opis", "o", "priorytet", "3", "przewoznik", "DHL")));
        var r = Soap.Rows(Wynik("ZwrocTabeleTrasa")).Where(w => w["tr_id"] == t1 || w["tr_id"] == t2).Select(w => $"{w["nazwa"]}|{w["priorytet"]}|{w["przewoznik"]}");
        // After the edit, t2 lists as B|3|DHL, and t1 is unchanged with priority 5.
        Assert.Equal(new[] { "B|3|DHL", $"N{s1}|5|DPD" }, r);
        Assert.Equal("1", Call("UsunTrase", X("tr_id", t2)));
        // UsunTrase answered 1, and only t1 remains.
        Assert.Equal(t1, Sql($"select string_agg(tr_id::text, ',') from trasa where tr_id in ({t1}, {t2})"));
    }

    [Fact]
    public void DeliverySlotsAreSavedEditedListedAndDeleted()
    {
        string s1 = Soap.Unique("DS"), s2 = Soap.Unique("DS");
        string Zapisz(string s, int dzien) => Call("ZapiszDostawa", X("nazwa", "N" + s, "godzina", "09:30", "dzien", dzien, "opis", "o", "rodzaj", 68, "symbol", s));
        // ZapiszDostawa answers with the new slot's id, which is used below as d1 and d2.
        string d1 = Zapisz(s1, 1), d2 = Zapisz(s2, 0);
        // A repeated symbol answers 0 instead of an id, and editing d2 returns true.
        Assert.Equal("0 true", $"{Zapisz(s1, 2)} {Call("EdytujDostawa", X("idDostawa", d2, "nazwa", "B", "godzina", "14:15", "dzien", 5, "opis", "x", "rodzaj", 80, "symbol", s2))}");
        var r = Soap.Rows(Wynik("ZwrocTabelaDostawa")).Where(w => w["dost_id"] == d1 || w["dost_id"] == d2).Select(w => $"{w["nazwa"]}|{w["godzina"]}|{w["dzien"]}|{w["rodzaj"]}");
        // The numeric rodzaj sent on saving is listed back as a letter, and d2 shows the edited
        // hour and day 5.
        Assert.Equal(new[] { $"N{s1}|09:30|1|D", "B|14:15|5|P" }, r);
        Assert.Equal("1", Call("UsunDostawe", X("dost_id", d1)));
        Assert.Equal(d2, Sql($"select string_agg(dost_id::text, ',') from dostawa where dost_id in ({d1}, {d2})"));
    }

    [Fact]
    public void CustomerDeliveriesAreAssignedChangedListedAndRemoved()
    {
        string k = Kontr(), t1 = Trasa(), t2 = Trasa(), d1 = Slot("07:00"), d2 = Slot("12:00");
        // The same contractor and slot cannot be assigned twice, even on another route, so the
        // third call with t2 and d1 returns false.
        Assert.Equal("true true false", $"{Przypisz(k, t1, d1)} {Przypisz(k, t1, d2)} {Przypisz(k, t2, d1)}");
        // Updating by contractor and slot moves d2 to route t2 and replaces its comment with p.
        Assert.Equal("true", Call("AktualizujDostaweKontrahenta", X("kontr_id", k, "tr_id", t2, "dost_id", d2, "komentarz", "p")));
        var r = Soap.Rows(Wynik("ZwrocDostawyKontrahenta", X("kontr_id", k))).Select(w => $"{w["tr_id"]}|{w["dost_id"]}|{w["kontrdost_specadd"]}");
        Assert.Equal(new[] { $"{t1}|{d1}|c{d1}", $"{t2}|{d2}|p" }, r);
        Assert.Equal("true", Call("UsunDostaweKontrahenta", X("kontr_id", k, "dost_id", d1)));
        Assert.Equal(d2, Sql($"select string_agg(dost_id::text, ',') from kontrahent_dostawa where kontr_id = {k}"));
    }

    [Fact]
    public void CustomerCodesPerRouteAreSavedAndLoaded()
    {
        string k = Kontr(), t = Trasa();
        // Each entry is route|contractor|code, and the code may be blank.
        string Kody(params string[] l) => Call("AktualizujTrasaKodKontrahenci", Soap.Array("lista", l) + X("uzytId", 7));
        Assert.Equal("true", Kody($"{t}|{k}|B2", $"{t}|{Kontr()}|A1", $"{t}|{Kontr()}|"));
        // Codes come back sorted, and the blank one is left out.
        Assert.Equal(new[] { "A1", "B2" }, Soap.Strings(Wynik("ZaladujKontrahentowDlaTrasy", X("tr_id", t))));
        Assert.Equal("false", Kody($"{t}|{k}|Z9", $"{t}|-1|Q"));
        // The list containing contractor -1 returns false, and k keeps B2 from user 7 rather than
        // Z9.
        Assert.Equal("B2|7", Sql($"select kod || '|' || uzyt_id from trasa_kod where tr_id = {t} and kontr_id = {k}"));
    }

    [Fact]
    public void RepositoryListsCustomerDeliveryRoutes()
    {
        string k = Kontr(), t = Trasa(), d1 = Slot("06:45"), d2 = Slot("18:00");
        Przypisz(k, t, d1); Przypisz(k, t, d2);
        var r = Wynik("GetContractorDeliveryRoutes", X("contractorId", k)).Elements().Select(e => $"{V(e, "RouteId")}|{V(e, "DeliveryId")}");
        // Both slots appear as route|slot pairs, d1 first and then d2.
        Assert.Equal(new[] { $"{t}|{d1}", $"{t}|{d2}" }, r);
    }

    [Fact]
    public void RouteWithDeliveriesTemplatesAreAddedListedAndTrimmed()
    {
        string t1 = Trasa(), t2 = Trasa(), d1 = Slot("08:00"), d2 = Slot("09:00"), n = Soap.Unique("SZ");
        // Builds one route entry whose slot ids form a list of int elements.
        string R(object t, params object[] d) => $"<TemplateRouteDBO><RouteId>{t}</RouteId><DeliveryIds>{string.Concat(d.Select(i => $"<int>{i}</int>"))}</DeliveryIds></TemplateRouteDBO>";
        Wynik("AddRouteWithDeliveriesTemplate", $"<templates><RouteWithDeliveriesTemplateDBO><Name>{n}</Name><Routes>{R(t1, d1, d2)}{R(t2, d2)}</Routes></RouteWithDeliveriesTemplateDBO></templates>");
        string s = Sql($"select szablon_id from szablon_trasy where nazwa = '{n}'");
        // Picks the template with id s and writes each route as its leaf values, route id first
        // and then slot ids, with routes separated by ';'.
        string Stan() => string.Join(";", Wynik("GetAllRouteWithDeliveriesTemplates").Elements().Where(e => V(e, "Id") == s)
            .Descendants(XName.Get("TemplateRouteDBO", Ns)).Select(r => string.Join(",", r.Descendants().Where(x => !x.HasElements).Select(x => x.Value))));
        Assert.Equal($"{t1},{d1},{d2};{t2},{d2}", Stan());
        // Deleting t2 a second time leaves the template as it was after the first deletion.
        for (int i = 0; i < 2; i++) Wynik("DeleteRouteFromTemplate", X("routeId", t2, "templateId", s));
        Assert.Equal($"{t1},{d1},{d2}", Stan());
        Wynik("DeleteRouteWithDeliveriesTemplate", X("templateIds", $"<int>{s}</int>"));
        // The deleted template no longer appears, so Stan is empty.
        Assert.Equal("", Stan());
    }
}

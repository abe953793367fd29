using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class TrasyDostawyTests
{
    const string Service = "WSTrasyDostawy", Ns = "http://selrotro.example/";

    static XElement Wynik(string method, string body = "") => Soap.Call(Service, Ns, method, body);
    static string Call(string method, string body = "") => Wynik(method, body).Value;
    static string X(params object[] p) => string.Concat(p.Chunk(2).Select(c => $"<{c[0]}>{c[1]}</{c[0]}>"));
    static string Id(string sql) => Soap.Sql(sql);
    static string Trasa() => Id($"insert into trasa (symbol, nazwa) values ('{Soap.Unique("TR")}', 'T') returning tr_id");
    static string Slot(string g) => Id($"insert into dostawa (nazwa, godzina, dzien) values ('S', '{g}', 1) returning dost_id");
    static string Kontr() => Id($"insert into kontrahent (skrot) values ('{Soap.Unique("TD")}') returning kontr_id");
    static string Przypisz(object k, object t, object d) => Call("ZapiszDostaweKontrahenta", X("kontr_id", k, "tr_id", t, "dost_id", d, "komentarz", "c" + d));

    [Fact]
    public void RoutesAreSavedEditedListedAndDeleted()
    {
        string s1 = Soap.Unique("TR"), s2 = Soap.Unique("TR");
        string Zapisz(string s, string p) => Call("ZapiszTrasa", X("symbol", s, "nazwa", "N" + s, "opis", "o", "priorytet", p, "przewoznik", "DPD"));
        Assert.Equal("true true false", $"{Zapisz(s1, "5")} {Zapisz(s2, "")} {Zapisz(s1, "1")}");
        string t1 = Id($"select tr_id from trasa where symbol = '{s1}'"), t2 = Id($"select tr_id from trasa where symbol = '{s2}'");
        Assert.Equal("true", Call("EdytujTrasa", X("idTrasa", t2, "symbol", s2, "nazwa", "B", "opis", "o", "priorytet", "3", "przewoznik", "DHL")));
        var r = Soap.Rows(Wynik("ZwrocTabeleTrasa")).Where(w => w["tr_id"] == t1 || w["tr_id"] == t2).Select(w => $"{w["nazwa"]}|{w["priorytet"]}|{w["przewoznik"]}");
        Assert.Equal(new[] { "B|3|DHL", $"N{s1}|5|DPD" }, r);
        Assert.Contains(Soap.Rows(Wynik("ZwrocSlownikTras")), w => w["tr_id"] == t1 && w["tr_sign"] == s1);
        Przypisz(Kontr(), t1, Slot("08:00"));
        Assert.Equal("0 1", $"{Call("UsunTrase", X("tr_id", t1))} {Call("UsunTrase", X("tr_id", t2))}");
        Assert.Equal("1", Id($"select count(*) from trasa where tr_id in ({t1}, {t2})"));
    }

    [Fact]
    public void DeliverySlotsAreSavedEditedListedAndDeleted()
    {
        string s1 = Soap.Unique("DS"), s2 = Soap.Unique("DS");
        string Zapisz(string s, int dzien) => Call("ZapiszDostawa", X("nazwa", "N" + s, "godzina", "09:30", "dzien", dzien, "opis", "o", "rodzaj", 68, "symbol", s));
        string d1 = Zapisz(s1, 1), d2 = Zapisz(s2, 0);
        Assert.Equal("0", Zapisz(s1, 2));
        Assert.Equal("true", Call("EdytujDostawa", X("idDostawa", d2, "nazwa", "B", "godzina", "14:15", "dzien", 5, "opis", "x", "rodzaj", 80, "symbol", s2)));
        var r = Soap.Rows(Wynik("ZwrocTabelaDostawa")).Where(w => w["dost_id"] == d1 || w["dost_id"] == d2).Select(w => $"{w["nazwa"]}|{w["godzina"]}|{w["dzien"]}|{w["rodzaj"]}");
        Assert.Equal(new[] { $"N{s1}|09:30|1|D", "B|14:15|5|P" }, r);
        Assert.Contains(Soap.Rows(Wynik("ZwrocSlownikDostaw")), w => w["dost_id"] == d2 && w["dost_name"] == "B");
        Assert.Equal("1 0", $"{Call("UsunDostawe", X("dost_id", d1))} {Call("UsunDostawe", X("dost_id", d1))}");
        Assert.Equal(d2, Id($"select string_agg(dost_id::text, ',') from dostawa where dost_id in ({d1}, {d2})"));
    }

    [Fact]
    public void CustomerDeliveriesAreAssignedChangedListedAndRemoved()
    {
        string k = Kontr(), t1 = Trasa(), t2 = Trasa(), d1 = Slot("07:00"), d2 = Slot("12:00");
        Assert.Equal("true true false false", $"{Przypisz(k, t1, d1)} {Przypisz(k, t1, d2)} {Przypisz(k, t2, d1)} {Przypisz(k, -1, Slot("13:00"))}");
        Assert.Equal("true", Call("AktualizujDostaweKontrahenta", X("kontr_id", k, "tr_id", t2, "dost_id", d2, "komentarz", "pilne")));
        var r = Soap.Rows(Wynik("ZwrocDostawyKontrahenta", X("kontr_id", k))).Select(w => $"{w["tr_id"]}|{w["dost_id"]}|{w["kontrdost_specadd"]}");
        Assert.Equal(new[] { $"{t1}|{d1}|c{d1}", $"{t2}|{d2}|pilne" }, r);
        Assert.Equal(d2, Soap.Rows(Wynik("ZwrocDostawyKontrahentowDlaTrasy", X("trId", t2))).Single()["dost_id"]);
        var dto = Wynik("ZwrocTrasyKontrahenta", X("kontrahentId", k)).Elements().Select(e => $"{e.Element(XName.Get("RouteId", Ns))?.Value}|{e.Element(XName.Get("Hour", Ns))?.Value}");
        Assert.Equal(new[] { $"{t1}|07:00", $"{t2}|12:00" }, dto);
        string Usun() => Call("UsunDostaweKontrahenta", X("kontr_id", k, "dost_id", d1));
        Assert.Equal("true false", $"{Usun()} {Usun()}");
        Assert.Equal(d2, Id($"select string_agg(dost_id::text, ',') from kontrahent_dostawa where kontr_id = {k}"));
    }

    [Fact]
    public void CustomerCodesPerRouteAreSavedAndLoaded()
    {
        string k1 = Kontr(), k2 = Kontr(), k3 = Kontr(), t = Trasa(), d = Slot("10:00");
        foreach (var k in new[] { k1, k2, k3 }) Przypisz(k, t, d);
        string Kody(params string[] l) => Call("AktualizujTrasaKodKontrahenci", Soap.Array("lista", l) + X("uzytId", 7));
        Assert.Equal("true true", $"{Kody($"{t}|{k1}|B2", $"{t}|{k2}|A1", $"{t}|{k3}|C3")} {Kody($"{t}|{k3}|")}");
        Assert.Equal(new[] { "A1", "B2" }, Soap.Strings(Wynik("ZaladujKontrahentowDlaTrasy", X("tr_id", t))));
        Assert.Equal(new[] { "A1", "B2" }, Soap.Strings(Wynik("ZaladujKontrahentowDlaDostawy", X("dost_id", d))));
        Assert.Equal("false", Kody($"{t}|{k1}|Z9", $"{t}|-1|Q"));
        Assert.Equal("B2|7", Id($"select kod || '|' || uzyt_id from trasa_kod where tr_id = {t} and kontr_id = {k1}"));
    }

    [Fact]
    public void RepositoryListsRoutesDeliveriesAndCustomerRoutes()
    {
        string k = Kontr(), t = Trasa(), d1 = Slot("06:45"), d2 = Slot("18:00");
        Przypisz(k, t, d1);
        Przypisz(k, t, d2);
        string V(XElement e, string n) => e.Element(XName.Get(n, Ns))?.Value;
        Assert.Contains(Wynik("GetAllRoutes").Elements(), e => V(e, "Id") == t && V(e, "Name") == "T");
        Assert.Contains(Wynik("GetAllDeliveries").Elements(), e => V(e, "Id") == d1 && V(e, "Hour") == "06:45" && V(e, "Day") == "1");
        var r = Wynik("GetContractorDeliveryRoutes", X("contractorId", k)).Elements().Select(e => $"{V(e, "RouteId")}|{V(e, "DeliveryId")}");
        Assert.Equal(new[] { $"{t}|{d1}", $"{t}|{d2}" }, r);
        Assert.Equal(2, Wynik("GetDeliveryRoutes").Elements().Count(e => V(e, "ContractorId") == k));
        Assert.Empty(Wynik("GetContractorDeliveryRoutes", X("contractorId", -1)).Elements());
    }

    [Fact]
    public void RouteWithDeliveriesTemplatesAreAddedListedAndTrimmed()
    {
        string t1 = Trasa(), t2 = Trasa(), d1 = Slot("08:00"), d2 = Slot("09:00"), n = Soap.Unique("SZ");
        string R(object t, params object[] d) => $"<TemplateRouteDBO><RouteId>{t}</RouteId><DeliveryIds>{string.Concat(d.Select(i => $"<int>{i}</int>"))}</DeliveryIds></TemplateRouteDBO>";
        Wynik("AddRouteWithDeliveriesTemplate", $"<templates><RouteWithDeliveriesTemplateDBO><Name>{n}</Name><Routes>{R(t1, d1, d2)}{R(t2, d2)}</Routes></RouteWithDeliveriesTemplateDBO></templates>");
        string s = Id($"select szablon_id from szablon_trasy where nazwa = '{n}'");
        string Stan() => string.Join(";", Wynik("GetAllRouteWithDeliveriesTemplates").Elements().Where(e => e.Element(XName.Get("Id", Ns)).Value == s)
            .Descendants(XName.Get("TemplateRouteDBO", Ns)).Select(r => string.Join(",", r.Descendants().Where(x => !x.HasElements).Select(x => x.Value))));
        Assert.Equal($"{t1},{d1},{d2};{t2},{d2}", Stan());
        Wynik("DeleteDeliveryFromTemplate", X("deliveryId", d1, "routeId", t1, "templateId", s));
        Wynik("DeleteRouteFromTemplate", X("routeId", t2, "templateId", s));
        Wynik("DeleteRouteFromTemplate", X("routeId", t2, "templateId", s));
        Assert.Equal($"{t1},{d2}", Stan());
        Wynik("DeleteRouteWithDeliveriesTemplate", $"<templateIds><int>{s}</int></templateIds>");
        Assert.Equal("", Stan());
    }
}

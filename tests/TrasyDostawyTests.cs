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
}

using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

/// <summary>WSRaport: WZ and routes, regenerations, orders, discounts, blocked contractors, MotoProfit, permissions, GTU/MPP.</summary>
public class RaportInneTests
{
    const string Service = "WSRaport", Ns = "http://parts-service.example/";

    static XElement Call(string method, string body = "", string cookie = "") => Soap.Call(Service, Ns, method, body, cookie);
    static string[] Rows(string method, string body, string key, string id, params string[] cols) =>
        Soap.Rows(Call(method, body)).Where(r => r[key] == id).Select(r => string.Join("|", cols.Select(c => r.GetValueOrDefault(c)))).ToArray();
    static string Id(string sql) => Soap.Sql(sql);
    static string Kontr(string cols = "", string vals = "") => Id($"insert into kontrahent (skrot, fiks{cols}) values ('{Soap.Unique("RC")}', '{Soap.Unique("F")}'{vals}) returning kontr_id");
    static string Art(string cols = "", string vals = "") => Id($"insert into artykul (prefiks, indeks, nazwa{cols}) values ('RC', '{Soap.Unique("I")}', 'N'{vals}) returning art_id");
    static string Dok(string rodzaj, object k, string cols = "", string vals = "") => Id($"insert into dokument_magazynowy (rodzaj, numer, data, kontr_id{cols}) values ('{rodzaj}', 'N{k}', '2031-03-05', {k}{vals}) returning dokmag_id");
    static string Poz(object d, object a, string ilosc, string cena) => Id($"insert into dokmag_pozycja (dokmag_id, art_id, ilosc, cena) values ({d}, {a}, {ilosc}, {cena}) returning pozmag_id");
    const string Okres = "<DataOd>2031-03-01</DataOd><DataDo>2031-03-31</DataDo>";

    [Fact]
    public void GoodsIssuesAreReportedByRoute()
    {
        string k = Kontr(), a = Art(), t = Id($"insert into trasa (symbol) values ('{Soap.Unique("T")}') returning tr_id");
        string w1 = Dok("WZ", k, ", tr_id", ", " + t), w2 = Dok("WZ", k, ", tr_id", ", " + t), wzd = Dok("WZD", k);
        Poz(w1, a, "2", "10"); string p2 = Poz(w2, a, "1", "5.5");
        string s = Id($"insert into dokument (kontr_id) values ({k}) returning dok_id");
        Id($"insert into dokument_pozycja (dok_id, art_id, ilosc, pozmag_id) values ({s}, {a}, 1, {p2}); update dokument_magazynowy set doksp_id = {s} where dokmag_id = {w2}");
        Id($"with x as (insert into dokument_kasowy (rodzaj) values ('P') returning dok_id) insert into dokument_kasowy_pozycja (dok_id, poz_nr, wartosc, doksp_id) select dok_id, 1, 4, {s} from x");
        Id($"insert into dokmag_pozycja_usunieta (pozmag_id, dokmag_id, art_id, ilosc, cena, zeskanowano, powod) values (-{wzd}, {wzd}, {a}, 3, 2, 0, 'zle')");
        var r = Rows("RaportDokumentyWgTras", Okres + $"<nrFilii/><nrTrasy>{t}</nrTrasy><nrSposobPlatnosci>0</nrSposobPlatnosci><czyDolaczDokumentyKasowe>true</czyDolaczDokumentyKasowe><czPodzialNaUzytkownikow>false</czPodzialNaUzytkownikow>", "tr_id", t, "liczba_wz", "wartosc", "kasa");
        Assert.Equal(new[] { "2|25.50000|4.00" }, r);
        var wz = Call("ZwrocDokumentyWzWgTras", $"<query><DateFrom>2031-03-01</DateFrom><DateTo>2031-03-31</DateTo><RouteIds><int>{t}</int></RouteIds></query>").Elements().Select(e => e.Elements().First(c => c.Name.LocalName == "Value").Value);
        Assert.Equal(new[] { "20.00000", "5.50000" }, wz);
        Assert.Equal(new[] { $"{w1}|2.000" }, Rows("ZwrocWzPozycjeRaport", $"<dataOd>2031-03-01</dataOd><dataDo>2031-03-31</dataDo><obs_id>0</obs_id><docelowo>0</docelowo><tylko_nierozliczone>true</tylko_nierozliczone><kontrId>{k}</kontrId><wg_fiks>true</wg_fiks><filia_id>0</filia_id>", "kontr_id", k, "dokmag_id", "ilosc"));
        Assert.Contains($"-{wzd}|{wzd}|N{k}|", string.Join(";", Soap.Strings(Call("ZwrocSkasowaneOdpietePozycjeWzd", "<dataOd>2000-01-01</dataOd><dataDo>2099-01-01</dataDo>"))));
        Assert.Null(Call("ZwrocDokumentyWzWgTras", "<query/>", null));
    }
}

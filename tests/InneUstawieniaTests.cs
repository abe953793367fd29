using System;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class InneUstawieniaTests
{
    const string Service = "WSInneInne1", Ns = "http://erp-vendor.example/";
    static XElement C(string m, string b = "") => Soap.Call(Service, Ns, m, b);
    static string V(string m, string b = "") => C(m, b)?.Value;
    static string Q(string s) => Soap.Sql(s);

    [Fact]
    public void Ustawienia()
    {
        string k = Soap.Unique("Inne_");
        C("ZapiszWartoscUstawienia", $"<pole>{k}</pole><wartosc>a</wartosc>");
        Assert.Equal("a", V("OdczytajWartoscUstawienia", $"<pole>{k.ToUpper()}</pole>"));
        Assert.Equal("", V("OdczytajWartoscUstawienia", "<pole>brak_takiego</pole>"));
        Assert.Contains("pbws", V("ZwrocPolaczenie"));
        Assert.True(Math.Abs((DateTime.Parse(V("ZwrocAktualnaDate")) - DateTime.Now).TotalMinutes) < 5);
        Q("insert into system_operacyjny values ('127.0.0.1', 'Win 11') on conflict do nothing");
        Assert.Equal("127.0.0.1Win 11", V("CheckIfUserInTableOperationSystem"));
    }

    [Fact]
    public void Diagnostyka()
    {
        string n = Soap.Unique("D/"), g = Soap.Unique("G");
        Q($"insert into dokument (nr_dokumentu) values ('{n}'); insert into kontrahent (skrot, zgoda_rodo) values ('{g}', 'T')");
        Assert.Contains(C("TestDokumentowBezPozycji").Elements(), e => e.Value.Contains(n));
        C("OdswiezWidokiRODO");
        Assert.Equal("1", Q($"select count(*) from rodo_opt_in where skrot = '{g}'"));
        C("ZapiszBlad", $"<funkcja>{g}</funkcja><opis>o</opis><message>m</message><stackTrace>s</stackTrace>");
        Assert.Equal("m", Q($"select komunikat from log_bledow where funkcja = '{g}'"));
        string p = Q($"with z as (insert into zamowienie (guid) values ('{g}') returning zam_id), a as (insert into artykul (prefiks, indeks) values ('IN', '{g}') returning art_id) " +
            $"insert into zamowienie_pozycja (zam_id, art_id) select zam_id, art_id from z, a returning poz_id; insert into ws_log (metoda, guid) values ('Zamow1', '{g}'), ('Zamow2', '{g}')");
        Assert.Equal(new[] { "Zamow1", "Zamow2" }, Soap.Strings(C("ZwrocLogZamowieniaPozycji", $"<poz_id>{p}</poz_id>")).Select(s => s.Split('|')[1]));
    }

    [Fact]
    public void SposobyPlatnosci()
    {
        string n = Soap.Unique("SP"), b = "<zadluzajacy>true</zadluzajacy><posrednik>false</posrednik><odroczenie>7</odroczenie><kasa>true</kasa><wydruk_eko>false</wydruk_eko>" +
            "<faktura>true</faktura><paragon>false</paragon><rozliczenia>R</rozliczenia><korekta_fa>true</korekta_fa><korekta_pg>false</korekta_pg><natychmiast>true</natychmiast>";
        C("ZapiszNowySposobPlatnosci", $"<nazwa>{n}</nazwa>{b}");
        C("ZapiszNowySposobPlatnosci", $"<nazwa>{n}b</nazwa>{b}");
        int id = int.Parse(Q($"select sposob_plat_id from sposob_platnosci where nazwa = '{n}'"));
        C("EdytujSposobPlatnosci", $"<nr_sposobu_platnosci>{id}</nr_sposobu_platnosci><nazwa>{n}c</nazwa>{b.Replace("7", "9")}");
        C("UstawPlatnoscGotowka", $"<nr_sposobu_platnosci>{id}</nr_sposobu_platnosci>");
        C("UstawPlatnoscPolcard", $"<nr_sposobu_platnosci>{id + 1}</nr_sposobu_platnosci>");
        string S(int i) => Q($"select nazwa||dni||zadluzajacy||natychmiast||gotowka||karta_platnicza from sposob_platnosci where sposob_plat_id = {i}");
        Assert.Equal((n + "c9truetrueTN", n + "b7truetrueNT"), (S(id), S(id + 1)));
    }

    [Fact]
    public void Loga()
    {
        foreach (var (z, w, l) in new[] { ("ZapiszLogoFirmy", "ZwrocLogoFirmy", "AQID"), ("ZapiszLogoWydrukow", "ZwrocLogoWydrukow", "BAU="), ("ZapiszLogoKrd", "ZwrocLogoKrd", "Bgc=") })
        {
            Assert.Equal("true", V(z, $"<logo>{l}</logo>"));
            Assert.Equal(l, V(w));
            Assert.Equal("false", V(z));
        }
    }
}

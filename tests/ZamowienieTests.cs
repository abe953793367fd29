using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class ZamowienieTests
{
    const string Service = "WSZamowienie", Ns = "http://services.example/";

    static XElement Call(string method, params object[] p) => Soap.Call(Service, Ns, method, string.Concat(p.Chunk(2).Select(c => $"<{c[0]}>{c[1]}</{c[0]}>")));
    static string Id(string sql) => Soap.Sql(sql);
    static string Art() => Id($"insert into artykul (prefiks, indeks) values ('{Soap.Unique("ZA")}', 'X') returning art_id");
    static string Kontr() => Id($"insert into kontrahent (skrot) values ('{Soap.Unique("ZA")}') returning kontr_id");
    static string Filia() => Id($"insert into filia (skrot) values ('{Soap.Unique("F")}') returning filia_id");
    static string Zam(object f, object k, string spec = "N") => Id($"insert into zamowienie (filia_id, kontr_id, specjalne, nr_zamowienia) values ({f}, {k}, '{spec}', '{Soap.Unique("Z")}') returning zam_id");
    static string Poz(object z, object a, object ilosc, object potw) => Id($"insert into zamowienie_pozycja (zam_id, art_id, ilosc, ilosc_potw, nr_magazynu, cena) values ({z}, {a}, {ilosc}, {potw}, 1, 2) returning poz_id");

    [Fact]
    public void OrdersAreBrowsed()
    {
        string f = Filia(), k = Kontr(), a = Art(), z1 = Zam(f, k), z2 = Zam(f, k, "T");
        Poz(z1, a, 3, 0); Poz(z1, Art(), 1, 0); Poz(z2, a, 5, 0);
        string[] Lista(object spec, string sort, int od, int dO) => Soap.Strings(Call("ZwrocListeZamowien", "status", 0, "filia_id", f, "iSpecjalne", spec,
            "kierunekSortGora", "false", "kolumnaSort", sort, "wskaznikOd", od, "wskaznikDo", dO, "zamId", 0)).Select(w => w.Split('|')[0]).ToArray();
        Assert.Equal(new[] { z2, z1 }, Lista("true", "zam_id; drop table x", 0, 0));
        Assert.Equal(new[] { z2 }, Lista("true", "data", 1, 2));
        Assert.Equal(new[] { z1 }, Lista("false", "skrot", 0, 5));
        Assert.Equal("1", Call("ZwrocIloscZamowien", "status", (int)'0', "filiaId", f, "iSpecjalne", "false").Value);
        string nr = Id($"select nr_zamowienia from zamowienie where zam_id = {z2}");
        Assert.Equal(new[] { z2, nr }, Soap.Strings(Call("ZwrocZamowienie", "Zam_id", 0, "numer", nr))[..2]);
        Assert.Equal(2, Soap.Rows(Call("ZwrocPozycjeZamowienia", "zam_id", z1)).Length);
        Assert.Equal(new[] { z1, z2 }, Soap.Rows(Call("ZwrocHistorieZamownienArtykulu", "art_id", a)).Select(r => r["zam_id"]).Order());
    }

    [Fact]
    public void OrderHeaderIsSavedAndChanged()
    {
        string f = Filia(), k = Kontr(), k2 = Kontr();
        XElement Zapisz(string guid) => Soap.Respond(Service, Ns, "ZapiszZamowienie", $"<dostawca>{k}</dostawca><dataUtworzenia>2024-05-01T10:00:00</dataUtworzenia>" +
            $"<uzyt_id>1</uzyt_id><guid>{guid}</guid><status>0</status><filia_id>{f}</filia_id><specjalne>false</specjalne><kontridzam>0</kontridzam>");
        XElement r1 = Zapisz("g1"), r2 = Zapisz("g2");
        string z = r1.Elements().First().Value, numer = r1.Elements().Last().Value;
        Assert.StartsWith("ZAM/", numer);
        Assert.NotEqual(numer, r2.Elements().Last().Value);
        Call("AktualizujStatusZamowienia", "Zam_id", z, "status", 2, "data", "2024-05-02T00:00:00");
        Call("AktualizujDostawceZamowienia", "zam_id", z, "kontr_id", k2);
        Call("AktualizujKontrZam", "zam_id", z, "kontr_id_zam", k);
        Call("AktualizujStatusZamowienieSpecjalne", "zam_id", z, "spec", "true");
        Assert.Equal("true", Call("ZapiszUwagiZamowienia", "zamId", z, "uwagi", "log").Value);
        Assert.Equal($"{numer}|2|2024-05-02|{k2}|{k}|T|log|g1", Id($"select concat_ws('|', nr_zamowienia, status, data_statusu::date, kontr_id, kontr_id_zam, specjalne, uwagi, guid) from zamowienie where zam_id = {z}"));
        Assert.Equal("false", Call("UsunZamowienie", "Zam_id", z, "nr_magazynu", 1, "filia_id", 0).Value);
        Assert.Equal("true", Call("UsunZamowienie", "Zam_id", z, "nr_magazynu", 1, "filia_id", f).Value);
        Assert.Equal("0", Id($"select count(*) from zamowienie where zam_id = {z}"));
    }

    [Fact]
    public void OrderLinesAreEditedAndTheUnrealisedPartRemoved()
    {
        string f = Filia(), k = Kontr(), a = Art(), b = Art(), z = Zam(f, k);
        foreach (var art in new[] { a, b })
            Assert.Equal("true", Call("ZapiszPozycjeZamowienia", "art_id", art, "nr_magazynu", 1, "zam_id", z, "ilosc", 4, "cena", "2.5", "status", 0, "zrodlo", "R", "uzyt_id", 1, "uwagi", "u", "uzyt_id_rzo", 0).Value);
        string pa = Id($"select poz_id from zamowienie_pozycja where zam_id = {z} and art_id = {a}"), pb = Id($"select poz_id from zamowienie_pozycja where zam_id = {z} and art_id = {b}");
        object[] Edycja(object status) => new object[] { "Art_id", a, "Nr_magazynu", 1, "Poz_id", pa, "Zam_id", z, "ilosc_zam", 6, "ilosc_potw", 2, "status_old", status, "uwagi", "e" };
        string Usun(object zam) => Call("UsunPozycjeZamowienia", "Art_id", a, "Nr_magazynu", 1, "Poz_id", pa, "Zam_id", zam, "ilosc", 2, "cena", 1).Value;
        Assert.Equal("false", Call("EdytujPozycjeZamowienia", Edycja(9)).Value);
        Assert.Equal("true", Call("EdytujPozycjeZamowienia", Edycja(0)).Value);
        Call("AktualizujStatusPozycji", "poz_id", pa, "art_id", a, "na_magazynu", 1, "status", 3);
        Call("EdytujZamowionePozycje", "Poz_id", pb, "Art_id", b, "nr_magazynu", 1, "zam_id", z, "CenaZakupu", 7, "IloscZamowiona", 1, "IloscZamawiana", 5, "Status", 1, "IloscZamowionaMP", 2, "uwagi", "z");
        Call("ZapiszZastepnikArtykulNaPozycji", "art_id", a, "poz_id", pb);
        Assert.Equal($"6.000|2.000|2.50|3|0|e;5.000|0.000|7.00|1|2|z|{a}", Id("select string_agg(concat_ws('|', ilosc, ilosc_potw, cena, status, ilosc_mp, uwagi, art_id_zast), ';' " +
            $"order by poz_id) from zamowienie_pozycja where zam_id = {z}"));
        Assert.Equal("true", Call("UsunNiezrealizowanaCzescZamownienia", "zam_id", z, "nowe_zam", "true", "nr_magazynu", 1, "uzyt_id", 1).Value);
        Assert.Equal($"{a}:2.000", Id($"select string_agg(art_id || ':' || ilosc, ',') from zamowienie_pozycja where zam_id = {z}"));
        Assert.Equal($"{a}:4.000,{b}:5.000", Id($"select string_agg(art_id || ':' || ilosc, ',' order by art_id) from zamowienie_pozycja p join zamowienie n using (zam_id) where n.kontr_id = {k} and zam_id <> {z}"));
        Assert.Equal(("false", "true"), (Usun(0), Usun(z)));
    }

    [Fact]
    public void OrdersAreLockedForEditing()
    {
        string f = Filia(), k = Kontr(), z1 = Zam(f, k), z2 = Zam(f, k), l1 = Soap.Unique("u"), l2 = Soap.Unique("u");
        string u1 = Id($"insert into uzytkownik (login) values ('{l1}') returning uzyt_id"), u2 = Id($"insert into uzytkownik (login) values ('{l2}') returning uzyt_id");
        string Zablokuj(object z, object u) => Call("ZablokujZamowienieDoEdycji", "zam_id", z, "uzyt_id", u).Value;
        Assert.Equal(("", "", ""), (Zablokuj(z1, u1), Zablokuj(z2, u2), Zablokuj(z1, u1)));
        Assert.Equal((l1, l2), (Zablokuj(z1, u2), Zablokuj(z2, u1)));
        Call("OdblokujZamowienieDoEdycji", "zam_id", z1, "uzyt_id", u1, "zaloguj", "true");
        Call("OdblokujZamowienieDoEdycji", "zam_id", z2, "uzyt_id", u2, "zaloguj", "false");
        Assert.Equal(("", ""), (Zablokuj(z1, u2), Zablokuj(z2, u1)));
        Assert.Equal($"{u1}", Id($"select string_agg(zwolnil::text, ',') from blokada_dokumentu_hist where rodzaj = 'ZAM' and dok_id in ({z1}, {z2})"));
    }
}

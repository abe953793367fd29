/*
 * Tests the customer order methods of WSZamowienie: listing, saving and changing order headers,
 * editing lines and removing the unrealised part, and locking orders for editing. Orders,
 * contractors, articles and users are inserted with SQL, and the results are checked by reading
 * the tables back.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class ZamowienieTests
{
    const string Service = "WSZamowienie", Ns = "http://services.example/";

    static XElement Call(string method, params object[] p) => Soap.Call(Service, Ns, method, X(p));
    static string Art() => Sql($"insert into artykul (prefiks, indeks) values ('{Soap.Unique("ZA")}', 'X') returning art_id");
    static string Kontr() => Sql($"insert into kontrahent (skrot) values ('{Soap.Unique("ZA")}') returning kontr_id");
    static string Filia() => Sql($"insert into filia (skrot) values ('{Soap.Unique("F")}') returning filia_id");
    /// <summary>
    /// Creates an order with a unique number; spec fills specjalne and defaults to N.
    /// </summary>
    static string Zam(object f, object k, string spec = "N") => Sql($"insert into zamowienie (filia_id, kontr_id, specjalne, nr_zamowienia) values ({f}, {k}, '{spec}', '{Soap.Unique("Z")}') returning zam_id");

    [Fact]
    public void OrdersAreListedSortedOnlyByKnownColumns()
    {
        string f = Filia(), k = Kontr(), z1 = Zam(f, k), z2 = Zam(f, k, "T");
        // The sort column is not a known column, yet the list still comes back, with the newer
        // order first. Each row is |-separated, with the id first.
        var r = Soap.Strings(Call("ZwrocListeZamowien", "status", 0, "filia_id", f, "iSpecjalne", "true", "kierunekSortGora", "false",
            "kolumnaSort", "zam_id; drop table x", "wskaznikOd", 0, "wskaznikDo", 0, "zamId", 0)).Select(w => w.Split('|')[0]);
        Assert.Equal(new[] { z2, z1 }, r);
        Assert.Equal("-1", Soap.Call(Service, Ns, "ZwrocIloscZamowien", X("status", 0, "filiaId", f, "iSpecjalne", "true"), null).Value);
    }

    [Fact]
    public void OrderHeaderIsSavedAndChanged()
    {
        string f = Filia(), k = Kontr();
        // The two saves differ only in guid. The answer holds the new zam_id first and the order
        // number last.
        XElement Zapisz(string guid) => Soap.Respond(Service, Ns, "ZapiszZamowienie", $"<dostawca>{k}</dostawca><dataUtworzenia>2024-05-01T10:00:00</dataUtworzenia>" +
            $"<uzyt_id>1</uzyt_id><guid>{guid}</guid><status>0</status><filia_id>{f}</filia_id><specjalne>false</specjalne><kontridzam>0</kontridzam>");
        XElement r1 = Zapisz("g1"), r2 = Zapisz("g2");
        string z = r1.Elements().First().Value, numer = r1.Elements().Last().Value;
        // Each save receives its own number.
        Assert.NotEqual(numer, r2.Elements().Last().Value);
        Call("AktualizujStatusZamowienia", "Zam_id", z, "status", 2, "data", "2024-05-02T00:00:00");
        // The status and its date are stored, while the number, contractor and guid stay
        // unchanged.
        Assert.Equal($"{numer}|2|2024-05-02|{k}|g1", Sql($"select concat_ws('|', nr_zamowienia, status, data_statusu::date, kontr_id, guid) from zamowienie where zam_id = {z}"));
        string Usun(object filia) => Call("UsunZamowienie", "Zam_id", z, "nr_magazynu", 1, "filia_id", filia).Value;
        // Deleting with branch 0 is refused; deleting with the order's own branch succeeds and
        // removes the row.
        Assert.Equal("false true", $"{Usun(0)} {Usun(f)}");
        Assert.Equal("0", Sql($"select count(*) from zamowienie where zam_id = {z}"));
    }

    [Fact]
    public void OrderLinesAreEditedAndTheUnrealisedPartRemoved()
    {
        string f = Filia(), k = Kontr(), a = Art(), b = Art(), z = Zam(f, k);
        foreach (var art in new[] { a, b })
            Assert.Equal("true", Call("ZapiszPozycjeZamowienia", "art_id", art, "nr_magazynu", 1, "zam_id", z, "ilosc", 4, "cena", "2.5", "status", 0, "zrodlo", "R", "uzyt_id", 1, "uwagi", "u", "uzyt_id_rzo", 0).Value);
        string p = Sql($"select min(poz_id) from zamowienie_pozycja where zam_id = {z}");
        string Edytuj(object status) => Call("EdytujPozycjeZamowienia", "Art_id", a, "Nr_magazynu", 1, "Poz_id", p, "Zam_id", z, "ilosc_zam", 6, "ilosc_potw", 2, "status_old", status, "uwagi", "e").Value;
        // Editing with status_old 9 is refused; with 0 it succeeds and changes the remarks to e.
        Assert.Equal("false true", $"{Edytuj(9)} {Edytuj(0)}");
        Assert.Equal("true", Call("UsunNiezrealizowanaCzescZamownienia", "zam_id", z, "nowe_zam", "true", "nr_magazynu", 1, "uzyt_id", 1).Value);
        // Article a was ordered 6 with 2 confirmed, so 2 of a remain and 4 of a appear next to b's
        // 4. The join covers every order of the contractor, including any order created with
        // nowe_zam true.
        Assert.Equal($"{a}:2.000:e,{a}:4.000:e,{b}:4.000:u", Sql("select string_agg(concat_ws(':', art_id, ilosc, p.uwagi), ',' order by zam_id, art_id) " +
            $"from zamowienie_pozycja p join zamowienie n using (zam_id) where n.kontr_id = {k}"));
    }

    [Fact]
    public void OrdersAreLockedForEditing()
    {
        string f = Filia(), k = Kontr(), z1 = Zam(f, k), z2 = Zam(f, k), l1 = Soap.Unique("u");
        string U(string l) => Sql($"insert into uzytkownik (login) values ('{l}') returning uzyt_id");
        string u1 = U(l1), u2 = U(Soap.Unique("u"));
        string Zablokuj(object z, object u) => Call("ZablokujZamowienieDoEdycji", "zam_id", z, "uzyt_id", u).Value;
        // Locking z1 and then z2 as u1 both answer empty, but u2 locking z1 gets u1's login back.
        Assert.Equal(("", "", l1), (Zablokuj(z1, u1), Zablokuj(z2, u1), Zablokuj(z1, u2)));
        Call("OdblokujZamowienieDoEdycji", "zam_id", z1, "uzyt_id", u1, "zaloguj", "true");
        // Once u1 has unlocked z1, u2 can lock it.
        Assert.Equal("", Zablokuj(z1, u2));
        // The lock history records a single release, made by u1.
        Assert.Equal(u1, Sql($"select string_agg(zwolnil::text, ',') from blokada_dokumentu_hist where rodzaj = 'ZAM' and dok_id in ({z1}, {z2})"));
    }
}

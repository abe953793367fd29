/*
 * Drives the sales service's reservation calls against the database. Each test inserts its own
 * contractor, warehouse and articles with SQL and calls the service through the Call, V and L
 * wrappers. It then checks both the replies and the rows left in stan_magazynowy, dokmag_pozycja
 * and pozycja_oczekujaca.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class SprzedazRezerwacjeTests
{
    const string Service = "WSSprzedaz", Ns = "http://erp-service.example/";

    static XElement Call(string method, string body) => Soap.Call(Service, Ns, method, body);
    static string V(string method, params object[] p) => Call(method, X(p)).Value;
    static string[] L(string method, params object[] p) => Soap.Strings(Call(method, X(p)));
    static string Kontr() => Sql($"insert into kontrahent (skrot) values ('{Soap.Unique("RZ")}') returning kontr_id");
    static string Mag() => Sql("insert into magazyn (nazwa) values ('RZ') returning nr_mag");
    /// <summary>
    /// One statement adds the article and its stock row: CTE a yields the new art_id, s copies it
    /// into stan_magazynowy with the given stock, and art_id is returned.
    /// </summary>
    static string Art(object mag, int stan) => Sql($"with a as (insert into artykul (prefiks, indeks) values ('{Soap.Unique("RZ")}', 'X') returning art_id), " +
        $"s as (insert into stan_magazynowy (art_id, nr_mag, stan) select art_id, {mag}, {stan} from a) select art_id from a");
    static string Rz(object kontr, object mag) => V("UtworzNowaRezerwacje", "kontr_id", kontr, "nr_magazynu", mag);
    /// <summary>
    /// One brak value fills both sprzedaz_utracona and rezerwacja_oczekujaca. An empty reply list
    /// becomes "", which is how a refused reservation shows.
    /// </summary>
    static string Rez(object rz, object art, object ilosc, string brak = "false", int docelowo = 70) => L("RezerwacjaArtykuluNaMagazynie", "art_id", art, "ilosc", ilosc,
        "sprzedaz_utracona", brak, "rezerwacja_oczekujaca", brak, "cena", 10, "rez_id", rz, "docelowo", docelowo, "uzupelniaj_do_sprzedaznej", "true").FirstOrDefault() ?? "";
    static string Rezerwacje(params string[] art) => Sql($"select string_agg(stan_rezerwacji::text, ',' order by art_id) from stan_magazynowy where art_id in ({string.Join(",", art)})");

    [Fact]
    public void ArticlesAreReservedOnAReservation()
    {
        string m = Mag(), k = Kontr(), a = Art(m, 5), b = Art(m, 5), rz = Rz(k, m);
        Rez(rz, a, 3); Rez(rz, b, 2);
        // Reservation id 0 is refused and leaves a at 3. Reservations read 3.000,2.000, and the
        // two positions on rz hold the same quantities.
        Assert.Equal(("", "3.000,2.000 3.000,2.000"), (Rez(0, a, 3), Rezerwacje(a, b) + " " + Sql($"select string_agg(ilosc::text, ',' order by art_id) from dokmag_pozycja where dokmag_id = {rz}")));
    }

    [Fact]
    public void KitsReserveTheirComponentsAsFarAsTheyLast()
    {
        string m = Mag(), c1 = Art(m, 5), c2 = Art(m, 10), kit = Art(m, 0), rz = Rz(Kontr(), m);
        Sql($"insert into zestaw values ({kit}, {c1}, 2), ({kit}, {c2}, 1)");
        // Each kit takes 2 of c1 and 1 of c2. Three kits would need 6 of c1 but only 5 exist, so 2
        // kits are reserved.
        var poz = L("RezerwacjaZestawuNaMagazynie", "art_id", kit, "ilosc", 3, "cena", 50, "rez_id", rz).Single().Split('|');
        // poz[0] is the position id. The components then hold 4.000 and 2.000, while the kit
        // itself, with stock 0, reserves nothing.
        Assert.Equal("2.000|2|1 4.000,2.000,0.000", string.Join("|", poz[1..]) + " " + Rezerwacje(c1, c2, kit));
        string Usun() => V("UsunPozycjeZestawZRezerwacji", "zest_id", kit, "poz_id", poz[0], "rez_id", rz);
        // The first removal returns true and frees every component. Removing the same position
        // again returns false.
        Assert.Equal("true false 0.000,0.000,0.000", $"{Usun()} {Usun()} {Rezerwacje(c1, c2, kit)}");
    }

    [Fact]
    public void ReservationsAreCreatedAndListed()
    {
        string m = Mag(), k = Kontr(), rz1 = Rz(k, m), rz2 = Rz(k, m);
        Assert.Equal("-1", Rz(-5, m));
        Assert.Equal(new[] { rz1, rz2 }, Soap.Rows(Call("ZaladujListeRZ", X("kontr_id", k, "nr_magazynu", m))).Select(r => r["dokmag_id"]));
    }

    [Fact]
    public void PendingItemsComeFromOrders()
    {
        string k = Kontr(), a = Art(Mag(), 0), b = Art(Mag(), 0);
        // Each list entry is art|ilosc|cena, and the price may be left out.
        string Rzo(params object[] lista) => Call("UtworzRZO_Z_Zamowienia", Soap.Array("lista", lista) + X("kontr_id", k, "filia_id", 1)).Value;
        Assert.Equal("true false", $"{Rzo($"{a}|2|15", $"{b}|1")} {Rzo("-1|1")}");
        // Only the good entries become pending items, and b, sent without a price, is stored at
        // 0.00. The entry for article -1 makes its call return false.
        Assert.Equal("1.000:0.00 2.000:15.00 RZO/", Sql("select string_agg(ilosc || ':' || cena, ' ' order by cena) || ' ' || min(left(d.numer, 4)) " +
            $"from pozycja_oczekujaca o join dokument_magazynowy d using (dokmag_id) where o.kontr_id = {k}"));
    }
}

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
    static string X(params object[] p) => string.Concat(p.Chunk(2).Select(c => $"<{c[0]}>{c[1]}</{c[0]}>"));
    static string Ints(string name, params object[] i) => $"<{name}>{string.Concat(i.Select(x => $"<int>{x}</int>"))}</{name}>";
    static string Sql(string sql) => Soap.Sql(sql);
    static string Kontr() => Sql($"insert into kontrahent (skrot) values ('{Soap.Unique("RZ")}') returning kontr_id");
    static string Mag() => Sql("insert into magazyn (nazwa) values ('RZ') returning nr_mag");
    static string Art(object mag, int stan) => Sql($"with a as (insert into artykul (prefiks, indeks) values ('{Soap.Unique("RZ")}', 'X') returning art_id), " +
        $"s as (insert into stan_magazynowy (art_id, nr_mag, stan) select art_id, {mag}, {stan} from a) select art_id from a");
    static string Rz(object kontr, object mag) => V("UtworzNowaRezerwacje", "kontr_id", kontr, "nr_magazynu", mag);
    static string Rez(object rz, object art, object ilosc, string brak = "false", int docelowo = 70) => L("RezerwacjaArtykuluNaMagazynie", "art_id", art, "ilosc", ilosc,
        "sprzedaz_utracona", brak, "rezerwacja_oczekujaca", brak, "cena", 10, "rez_id", rz, "docelowo", docelowo, "uzupelniaj_do_sprzedaznej", "true").FirstOrDefault() ?? "";
    static string Rezerwacje(params string[] art) => Sql($"select string_agg(stan_rezerwacji::text, ',' order by art_id) from stan_magazynowy where art_id in ({string.Join(",", art)})");

    [Fact]
    public void ArticlesAreReservedChangedRemovedAndPutInTheBasket()
    {
        string m = Mag(), k = Kontr(), a = Art(m, 5), rz = Rz(k, m), r1 = Rez(rz, a, 3), p1 = r1.Split('|')[0], r2 = Rez(rz, a, 4, "true"), p2 = r2.Split('|')[0];
        Assert.Equal($"{p1}|3.000|3|0 {p2}|2.000|2.000|2.000 ", $"{r1} {r2} {Rez(0, a, 3)}");
        Assert.Equal("5.000 2.000 2.000", Sql($"select concat_ws(' ', (select stan_rezerwacji from stan_magazynowy where art_id = {a}), " +
            $"(select sum(ilosc) from pozycja_oczekujaca where art_id = {a}), (select sum(ilosc) from utracona_sprzedaz where art_id = {a}))"));
        Assert.Equal($"{p1}|1.000|-2|0", L("AktualizujRezerwacjeArtykuluNaMagazynie", "art_id", a, "poz_id", p1, "ilosc_przed", 3, "ilosc_po", 1, "rez_id", rz).Single());
        Assert.Equal("true", Call("UsunRezerwacjeArtykuluNaMagazynie", Soap.Array("lista_artykulow", p2 + "|")).Value);
        var kosz = Soap.Respond(Service, Ns, "ImportujArtykulDoKoszyka", X("prefiks", Sql($"select prefiks from artykul where art_id = {a}"), "indeks", "X", "ilosc", 2,
            "cena", 7, "kontr_id", k, "nr_magazynu", m, "uzupelniajDoIlosciSprzedaznej", "true")).Elements().Last().Value;
        Assert.Equal("T 3.000", Sql($"select koszyk || ' ' || {Rezerwacje(a)} from dokument_magazynowy where dokmag_id = {kosz}"));
    }

    [Fact]
    public void KitsReserveTheirComponentsAsFarAsTheyLast()
    {
        string m = Mag(), c1 = Art(m, 5), c2 = Art(m, 10), kit = Art(m, 0), rz = Rz(Kontr(), m);
        Sql($"insert into zestaw values ({kit}, {c1}, 2), ({kit}, {c2}, 1)");
        var poz = L("RezerwacjaZestawuNaMagazynie", "art_id", kit, "ilosc", 3, "cena", 50, "rez_id", rz).Single().Split('|');
        Assert.Equal("2.000|2|1 4.000,2.000,0.000", string.Join("|", poz[1..]) + " " + Rezerwacje(c1, c2, kit));
        Assert.Equal($"{poz[0]}|1.000|-1|0 2.000,1.000,0.000", L("AktualizujRezerwacjeZestawuNaMagazynie", "zest_id", kit, "poz_id", poz[0], "ilosc_przed", 2,
            "ilosc_po", 1, "rez_id", rz).Single() + " " + Rezerwacje(c1, c2, kit));
        string Usun() => V("UsunPozycjeZestawZRezerwacji", "zest_id", kit, "poz_id", poz[0], "rez_id", rz);
        Assert.Equal("true false 0.000,0.000,0.000", $"{Usun()} {Usun()} {Rezerwacje(c1, c2, kit)}");
    }

    [Fact]
    public void ReservationsAreCreatedMovedSplitIntoWzsClosedAndCancelled()
    {
        string m = Mag(), k = Kontr(), a = Art(m, 9), b = Art(m, 9), rz1 = Rz(k, m), rz2 = Rz(k, m), pusta = Rz(k, m);
        Rez(rz1, a, 2); Rez(rz2, b, 3, docelowo: 80);
        string kosz = V("UtworzNowaRezerwacjeWKoszyku", "kontr_id", k, "nr_magazynu", m, "trasa", "Trasa A");
        Assert.Equal("-1 Trasa A true", $"{Rz(-5, m)} {V("ZwrocTraseRezerwacji", "rezerwacjaId", kosz)} {V("OznaczRezerwacjaWyslanaMailem", "dokmag_id", rz2)}");
        Assert.Equal("true", Call("PrzeniesRZNaRZ", Ints("lista_rez_id", rz1) + X("rez_id_docel", rz2)).Value);
        Soap.Respond(Service, Ns, "UsunRZ_JezeliPusta", X("rez_id", pusta));
        Assert.Equal(new[] { rz2, kosz }, Soap.Rows(Call("ZaladujListeRZ", X("kontr_id", k, "nr_magazynu", m))).Select(r => r["dokmag_id"]));
        Assert.Equal(2, Soap.Rows(Call("ZaladujPozycjeRZ", X("dokmag_id", rz2))).Length);
        var wz = L("RozdzielRezerwacje", "rez_id", rz2).Select(w => w.Split('|')[2]).OrderBy(d => d);
        Assert.Equal("F P 0.000,0.000 Z", $"{string.Join(" ", wz)} {Rezerwacje(a, b)} {Sql($"select status from dokument_magazynowy where dokmag_id = {rz2}")}");
        string Zamknij() => V("ZamknijRezerwacjeInternetowa", "dokmag_id", kosz);
        string Skasuj(object rz) => V("SkasujRezerwacje", "dokmag_id", rz);
        var nie = Zamknij() + Sql($"update dokument_magazynowy set external_id = 'www' where dokmag_id = {kosz}");
        var skasowana = Rz(k, m);
        Assert.Equal("false true false true 0 1", $"{nie} {Zamknij()} {Skasuj(kosz)} {Skasuj(skasowana)} " +
            Sql($"select count(*) from dokument_magazynowy where dokmag_id in ({rz1}, {pusta})") + " " + Sql($"select count(*) from dokmag_skasowany where dokmag_id = {skasowana}"));
    }

    [Fact]
    public void PendingItemsComeFromOrdersAreCheckedAndAnnotatedAndLostSalesListed()
    {
        var fm = Sql($"with f as (insert into filia (skrot) values ('{Soap.Unique("RZ")}') returning filia_id), m as (insert into magazyn (filia_id, glowny) " +
            "select filia_id, 'T' from f returning filia_id, nr_mag) select filia_id || ' ' || nr_mag from m").Split(' ');
        string k = Kontr(), a = Art(fm[1], 0), b = Art(fm[1], 0);
        string Rzo(params object[] lista) => Call("UtworzRZO_Z_Zamowienia", Soap.Array("lista", lista) + X("kontr_id", k, "filia_id", fm[0])).Value;
        string Analizuj() => V("AnalizujStatusOczekujacych", "filia_id", fm[0]);
        Assert.Equal("true false", $"{Rzo($"{a}|2|15", $"{b}|1")} {Rzo("-1|1")}");
        Assert.Equal("true false false", $"{V("SprawdzOczekujace", "kontr_id", k, "art_id", a)} {V("SprawdzOczekujace", "kontr_id", k, "art_id", 0)} {Analizuj()}");
        Sql($"update stan_magazynowy set stan = 2 where art_id = {a}");
        var poz = Sql($"select string_agg(poz_id::text, ',') from pozycja_oczekujaca where kontr_id = {k}").Split(',');
        Assert.Equal("true true", $"{Analizuj()} {Call("PrzypiszUwagiDoOczekujacych", Ints("lista_pozid", poz) + X("uwagi", "pilne", "specjalna", "true")).Value}");
        Assert.Equal("T15.00pilneT N0.00pilneT RZO/", Sql("select string_agg(dostepna || cena || o.uwagi || o.specjalna, ' ' order by poz_id) || ' ' || min(left(d.numer, 4)) " +
            $"from pozycja_oczekujaca o join dokument_magazynowy d using (dokmag_id) where o.kontr_id = {k}"));
        Sql($"insert into utracona_sprzedaz (art_id, ilosc, kontr_id) values ({a}, 3, {k})");
        Assert.Equal("3.000", Soap.Rows(Call("ZwrocSprzedazUtracona", X("artId", a))).Single()["ilosc"]);
    }
}

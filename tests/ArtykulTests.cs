using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class ArtykulTests
{
    const string Service = "WSArtykul", Ns = "http://services.example/";
    static readonly string I = ((int)'I').ToString(), O = ((int)'O').ToString(), B = ((int)'B').ToString(), T = ((int)'T').ToString(), Q = ((int)'?').ToString();

    static XElement Call(string method, string body = "") => Soap.Call(Service, Ns, method, body);
    static string Value(string method, string body = "") => Call(method, body).Value;

    /// <summary>A prefix in the prefix dictionary (factor 1).</summary>
    static string Prefiks() => Soap.Sql($"insert into prefiks (prefiks) values ('{Soap.Unique("A")}') returning prefiks");

    /// <summary>ZapiszArtykul with the positional fields (nazwa, nr_jm, nr_stawki, cena_zbytu, …); returns (status, art_id).</summary>
    static (string status, int id) Zapisz(string prefInd, int kontr = 0, decimal cenaSpec = 0, int uzyt = 0, params object[] pola)
    {
        var odpowiedz = Soap.Respond(Service, Ns, "ZapiszArtykul", Soap.Array("ListaInsert", pola) + $"<prefiks_indeks>{prefInd}</prefiks_indeks><cena_Spec>{cenaSpec}</cena_Spec>" +
            $"<cena_spec_dataod>2020-01-01</cena_spec_dataod><cena_spec_datado>2099-12-31</cena_spec_datado><kontr_id>{kontr}</kontr_id><uzyt_id>{uzyt}</uzyt_id><art_id>0</art_id>");
        return (odpowiedz.Elements().First().Value, int.Parse(odpowiedz.Elements().Last().Value));
    }

    static int Nowy(string prefInd, params object[] pola)
    {
        var (status, id) = Zapisz(prefInd, 0, 0, 0, pola);
        Assert.Equal(I, status);
        return id;
    }

    [Fact]
    public void ListsPageFilterAndCheckArticles()
    {
        var p = Prefiks();
        var (a, b, c) = (Nowy(p + ".A1", "Filtr oleju", 1, 1, "10"), Nowy(p + ".B2", "Filtr powietrza"), Nowy(p + ".C3", "Pompa wody"));
        Soap.Sql($"insert into stan_magazynowy values ({a}, 1, 5)");
        string Strona(string wartosc, int id, string fts = "", string niezerowe = "false") => string.Join(",", Soap.Strings(Call("ZwrocArtykuly", $"<art_id>{id}</art_id>" +
            $"<kontrId>0</kontrId><ujemny_rabat>78</ujemny_rabat><sort>indeks</sort><wartosc_sort>{wartosc}</wartosc_sort><Tylko_aktywny>true</Tylko_aktywny><rozmiar>2</rozmiar><waluta>1</waluta>" +
            $"<waluta_domyslna>1</waluta_domyslna><nrMag>1</nrMag><zaladujCene>true</zaladujCene><tylko_niezerowe>{niezerowe}</tylko_niezerowe><zwrocStanMP>false</zwrocStanMP><prefiks>{p}</prefiks>" +
            $"<ostatnia>false</ostatnia><filtr>filtr</filtr><kierunek>true</kierunek><FTS_filtr>{fts}</FTS_filtr><tryb>Wszystkie</tryb><nowoscIleDniOdZalozenia>1</nowoscIleDniOdZalozenia>"))
            .Select(w => w.Split('|')[2]));
        Assert.Equal("A1,B2|B2||A1", string.Join("|", Strona("", 0), Strona("A1", a), Strona("", 0, "powietrza oleju"), Strona("", 0, "", "true")));
        Assert.Equal($"{a}|{p}|A1|Filtr oleju|szt|23|10.00|5.000||T", Soap.Strings(Call("ZwrocArtykulySzukaj", $"<kontrId>0</kontrId><filtr>{p}.a</filtr><ujemny_rabat>78</ujemny_rabat>" +
            "<pole_sort>nazwa</pole_sort><tylko_aktywne>true</tylko_aktywne><waluta>1</waluta><waluta_domyslna>1</waluta_domyslna><nrMag>1</nrMag><zaladujCeny>true</zaladujCeny><tryb>0</tryb>" +
            "<zwrocStanMP>false</zwrocStanMP><tylko_niezerowe>false</tylko_niezerowe>")).Single());
        Assert.Equal($"{a}|{p}|A1|Filtr oleju|5.000,{b}|{p}|B2|Filtr powietrza|0,{c}|{p}|C3|Pompa wody|0",
            string.Join(",", Soap.Strings(Call("ZaladujArtykulyStany", $"<prefiks>{p}</prefiks><tylko_reg>false</tylko_reg><nr_magazynu>1</nr_magazynu>"))));
        Assert.Equal(new[] { b, a }, Soap.Strings(Call("ZwrocDaneArtykulu", Soap.Array("lista", p + ".B2", p + ".A1", p + ".ZZ"))).Select(w => int.Parse(w.Split('|')[0])));
        Assert.Equal($"{c}|{p}|C3|Pompa wody", Soap.Strings(Call("GetArticlesShortInfo", $"<artIds><int>{c}</int><int>-1</int></artIds>")).Single());
        Assert.Equal(p + ".ZZ", Soap.Strings(Call("WeryfikujListeArtykulow", Soap.Array("lista", p + ".A1", p + ".ZZ"))).Single());
    }

    [Fact]
    public void LooksUpOneArticleByIdBarcodeSymbolOrPrefixIndex()
    {
        var p = Prefiks();
        string Sql(string sql) => Soap.Sql(sql.Replace("UNQ", Soap.Unique("")));
        var uzyt = int.Parse(Sql("insert into uzytkownik (login, imie, nazwisko) values ('UNQ', 'Anna', 'Nowak') returning uzyt_id"));
        var (kontr, mag, kod) = (Sql("insert into kontrahent (skrot) values ('UNQ') returning kontr_id"), Sql("insert into magazyn (nazwa) values ('Hala') returning nr_mag"), Soap.Unique("59"));
        var a = Zapisz(p + ".X1", 0, 0, uzyt, "Sprzeglo", 1, 1, "100", 1, "60").id;
        var b = Nowy(p + ".X2", "Tarcza");
        Sql($"insert into stan_magazynowy values ({a}, {mag}, 3); insert into kod_kreskowy values ('{kod}', {b}, 'EAN'); insert into artykul_dostawca values ({b}, {kontr}, 'S{kod}')");
        var opcje = $"<kontrId>0</kontrId><waluta>1</waluta><zaladujCeny>true</zaladujCeny><nrMag>{mag}</nrMag><zwrocStanMP>false</zwrocStanMP>";
        var pi = $"<prefiks>{p}</prefiks><indeks>X1</indeks>";
        Assert.Equal($"{a}|{p}|X1|Sprzeglo|szt|23|100.00|3.000||T", Value("ZwrocArtykul", $"<idArt>{a}</idArt>" + opcje));
        Assert.StartsWith($"{b}|{p}|X2|Tarcza|", Value("ZwrocArtykulPrefInd", $"<prefiks_indeks>{p}.X2</prefiks_indeks>" + opcje));
        Assert.Equal("Sprzeglo", Soap.Rows(Call("ZwrocArtykulID", $"<idArt>{a}</idArt>")).Single()["nazwa"]);
        Assert.Equal($"{a}", Soap.Rows(Call("ZwrocWierszArtykulu", pi)).Single()["art_id"]);
        Assert.Equal($"{b}|{p}|X2|Tarcza", Value("DajArtykul", $"<id_artykulu>{b}</id_artykulu>"));
        Assert.Equal($"{b}", Call("ZwrocArtykulKodKreskowy", $"<kod>{kod}</kod>").Element(XName.Get("Id", Ns)).Value);
        Assert.Equal("X2", Call("ZwrocArtykulNaPodstawieSymbolu", $"<symbol>S{kod}</symbol><kontrID>{kontr}</kontrID>").Element(XName.Get("Index", Ns)).Value);
        Assert.Equal("Tarcza", Call("ZwrocArtykulNaPodstawiePrefiksuIndeksu", $"<prefiks_index>{p}.X2</prefiks_index>").Element(XName.Get("Name", Ns)).Value);
        Assert.Equal("60.00|3.000", string.Join("|", Call("ZwrocArtykulDlaMarzy", $"<prefiks_indeks>{p}.X1</prefiks_indeks><nrMag>0</nrMag>").Elements()
            .Where(e => e.Name.LocalName is "PurchasePrice" or "Stock").Select(e => e.Value)));
        Assert.Equal(new[] { $"{mag}|Hala|3.000" }, Soap.Strings(Call("ZwrocDaneMagazynowe", $"<idArt>{a}</idArt>")));
        Assert.Equal($"S{kod}", Value("ZwrocSymbol", $"<idKontr>{kontr}</idKontr><idArt>{b}</idArt>"));
        Assert.Equal(new[] { a, a, a, b, -1 }.Select(i => $"{i}"), new[] { Value("ZwrocArtykulIdMBIZ", pi), Value("ZwrocArtIdPrefiksIndeks", pi), Value("GetArticleId",
            $"<prefix>{p}</prefix><index>X1</index>"), Value("ZwrocArtIdKodKreskowy", $"<kodKreskowy>{kod}</kodKreskowy>"), Value("ZwrocArtIdKodKreskowy", "<kodKreskowy>brak</kodKreskowy>") });
        Assert.Equal("Sprzeglo", Value("GetArticleName", $"<prefix>{p}</prefix><index>X1</index>"));
        Assert.Equal(new[] { $"{b}", "Tarcza" }, Soap.Strings(Call("PobierzFiltrArtykuluPoKodzieKreskowym", $"<typ>EAN</typ><kod>{kod}</kod><kolumna>nazwa</kolumna>")));
        Assert.Equal("Anna Nowak", Value("ZwrocArtykulUtworzyl", $"<art_id>{a}</art_id>"));
    }

    [Fact]
    public void SavesUpdatesAndDeletesArticles()
    {
        var p = Prefiks();
        var kontr = int.Parse(Soap.Sql($"insert into kontrahent (skrot) values ('{Soap.Unique("K")}') returning kontr_id"));
        var (status, a) = Zapisz(p + ".M1", kontr, 45.5m, 0, "Olej", 1, 1, "50");
        Assert.Equal(I, status);
        var b = Nowy(p + ".M2", "Filtr");
        Assert.Equal((O, a), Zapisz(p + ".M1"));
        Assert.Equal(B, Zapisz("NIE" + p + ".M1").status);
        Assert.Equal(Q, Zapisz(p + ".M3", 0, 0, 0, "Zly", "x").status);
        Assert.Equal("45.50|T", Soap.Sql($"select c.cena || '|' || a.nowy from cena_specjalna c join artykul a using (art_id) where art_id = {a}"));
        string Aktualizuj(int id, string prefInd, int wersja, params object[] pola) => Value("AktualizujArtykul", Soap.Array("ListaUpdate", pola) + $"<prefiks_indeks>{prefInd}</prefiks_indeks>" +
            $"<sprawdzPrefInd>{(prefInd != "").ToString().ToLower()}</sprawdzPrefInd><art_id>{id}</art_id><cena_Spec>0</cena_Spec><cena_spec_dataod>2020-01-01</cena_spec_dataod>" +
            $"<cena_spec_datado>2099-12-31</cena_spec_datado><kontr_id>{kontr}</kontr_id><record_update>{wersja}</record_update><uzyt_id>0</uzyt_id><cena_spec_przedZmiana>45.5</cena_spec_przedZmiana>");
        Assert.Equal(T, Aktualizuj(a, p + ".M9", 0, "Olej 5W30", 1, 1, "55,5"));
        Assert.Equal(Q, Aktualizuj(a, "", 0, "Stara wersja"));
        Assert.Equal(O, Aktualizuj(b, p + ".M9", 0));
        Assert.Equal($"{p}|M9|Olej 5W30|55.50|1|0", Soap.Sql($"select prefiks || '|' || indeks || '|' || nazwa || '|' || cena_zbytu || '|' || record_update || '|' || " +
            $"(select count(*) from cena_specjalna where art_id = {a}) from artykul where art_id = {a}"));
        var ids = $"<art_id><int>{a}</int><int>{b}</int></art_id>";
        Assert.Equal("true|true|true", string.Join("|", Value("AktualizujTaryfeCelna", ids + "<taryfa>8421</taryfa>"), Value("AktualizujKodKraju", ids + "<kod>DE</kod>"),
            Value("ZapiszCeneZbytu", Soap.Array("listaCenZbytu", $"{a}|12.5|2", $"{b}|7|") + "<uzyt_id>0</uzyt_id>")));
        Assert.Equal("8421 DE 12.50 2,8421 DE 7.00 1", Soap.Sql($"select string_agg(concat_ws(' ', taryfa_celna, kod_kraju, cena_zbytu, nr_waluty_zbytu), ',' order by art_id) from artykul where art_id in ({a}, {b})"));
        Soap.Sql($"insert into stan_magazynowy values ({a}, 1, 2)");
        Assert.Equal("true|false|false|true", string.Join("|", new[] { a, b }.Select(i => Value("SprawdzRuchNaArtykule", $"<art_id>{i}</art_id>"))
            .Concat(new[] { a, b }.Select(i => Value("UsunArtykul", $"<art_id>{i}</art_id>")))));
    }
}

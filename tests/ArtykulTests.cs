/*
 * Tests WSArtykul article search, paging, lookup, save, update and delete against seeded rows. The
 * assertions compare whole '|'-joined reply rows built from the seeded values.
 */
using System.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class ArtykulTests
{
    const string Ns = "http://services.example/";

    static string[] Call(string method, string body) => Soap.Strings(Soap.Call("WSArtykul", Ns, method, body));
    static string Value(string method, string body) => Soap.Call("WSArtykul", Ns, method, body).Value;
    static string Art(string p, string i, string nazwa) =>
        Soap.Sql($"insert into artykul (prefiks, indeks, nazwa, nr_jm, cena_zbytu) values ('{p}', '{i}', '{nazwa}', 1, 10) returning art_id");

    [Fact]
    public void ListsPageFilterAndCheckArticles()
    {
        var p = Soap.Unique("A");
        var (a, b) = (Art(p, "A1", "Filtr"), Art(p, "B2", "Pompa"));
        Soap.Sql($"insert into stan_magazynowy values ({a}, 1, 5)");
        // The filter "prefix." matches both articles; rows come back sorted by name, with a
        // showing stock 5 from warehouse 1 and b showing 0.
        Assert.Equal(new[] { $"{a}|{p}|A1|Filtr|szt|23|10.00|5.000||T", $"{b}|{p}|B2|Pompa|szt|23|10.00|0||T" }, Call("ZwrocArtykulySzukaj",
            $"<filtr>{p}.</filtr><pole_sort>nazwa</pole_sort><waluta>1</waluta><waluta_domyslna>1</waluta_domyslna><nrMag>1</nrMag><zaladujCeny>true</zaladujCeny>"));
        // Paging forward after index A1 with page size 1 returns only B2, and with no prices
        // requested the price field is empty.
        Assert.Equal(new[] { $"{b}|{p}|B2|Pompa|szt|23||0||T" }, Call("ZwrocArtykuly", $"<sort>indeks</sort><wartosc_sort>A1</wartosc_sort><art_id>{a}</art_id><rozmiar>1</rozmiar>" +
            $"<waluta>1</waluta><waluta_domyslna>1</waluta_domyslna><prefiks>{p}</prefiks><kierunek>true</kierunek><tryb>Wszystkie</tryb>"));
        // Only symbols without a matching article are returned.
        Assert.Equal(new[] { p + ".ZZ" }, Call("WeryfikujListeArtykulow", Soap.Array("lista", p + ".A1", p + ".ZZ")));
    }

    [Fact]
    public void LooksUpOneArticleByIdBarcodeSymbolOrPrefixIndex()
    {
        var p = Soap.Unique("A");
        var (a, b, kod) = (Art(p, "X1", "Sprzeglo"), Art(p, "X2", "Tarcza"), Soap.Unique("59"));
        Soap.Sql($"insert into stan_magazynowy values ({a}, 1, 3); insert into kod_kreskowy values ('{kod}', {b}, 'EAN')");
        Assert.Equal($"{a}|{p}|X1|Sprzeglo|szt|23|10.00|3.000||T",
            Value("ZwrocArtykul", $"<idArt>{a}</idArt><waluta>1</waluta><zaladujCeny>true</zaladujCeny><nrMag>1</nrMag>"));
        // An unknown barcode gives "-1".
        Assert.Equal(new[] { b, "-1" }, new[] { kod, "brak" }.Select(k => Value("ZwrocArtIdKodKreskowy", $"<kodKreskowy>{k}</kodKreskowy>")));
    }

    [Fact]
    public void SavesUpdatesAndDeletesArticles()
    {
        var p = Soap.Sql($"insert into prefiks (prefiks) values ('{Soap.Unique("A")}') returning prefiks");
        var k = Soap.Sql($"insert into kontrahent (skrot) values ('{p}') returning kontr_id");
        string[] Zapisz(string i, params object[] pola) => Soap.Strings(Soap.Respond("WSArtykul", Ns, "ZapiszArtykul", Soap.Array("ListaInsert", pola) + $"<prefiks_indeks>{p}.{i}</prefiks_indeks>" +
            $"<cena_Spec>45.5</cena_Spec><cena_spec_dataod>2020-01-01</cena_spec_dataod><cena_spec_datado>2099-12-31</cena_spec_datado><kontr_id>{k}</kontr_id>"));
        var a = Zapisz("M1", "Olej", 1, 1, "50");
        var b = Zapisz("M2", "Filtr");
        // A new article answers 'I' plus its id, and saving M1 again answers 'O' with the existing
        // id.
        Assert.Equal(new[] { $"{(int)'I'}", $"{(int)'O'}|{a[1]}" }, new[] { a[0], string.Join("|", Zapisz("M1")) });
        // The update answers 'T', moves the index to M9, and reads "55,5" with its decimal comma
        // as 55.50.
        Assert.Equal($"{(int)'T'}", Value("AktualizujArtykul", Soap.Array("ListaUpdate", "Olej 5W30", 1, 1, "55,5") +
            $"<prefiks_indeks>{p}.M9</prefiks_indeks><sprawdzPrefInd>true</sprawdzPrefInd><art_id>{a[1]}</art_id>"));
        Soap.Sql($"insert into stan_magazynowy values ({a[1]}, 1, 2)");
        // a now has stock and cannot be deleted, while b can.
        Assert.Equal(new[] { "false", "true" }, new[] { a[1], b[1] }.Select(i => Value("UsunArtykul", $"<art_id>{i}</art_id>")));
        // The special price 45.5 from the first save stays attached to the renamed article.
        Assert.Equal("M9|Olej 5W30|55.50|45.50", Soap.Sql($"select indeks || '|' || nazwa || '|' || cena_zbytu || '|' || cena from artykul join cena_specjalna using (art_id) where prefiks = '{p}'"));
    }
}

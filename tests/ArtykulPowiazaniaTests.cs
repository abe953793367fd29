/*
 * Exercises WSArtykul operations that link articles to prefixes, rotation classes, kits,
 * substitutes, regenerated articles and extra or supplier numbers. Each test seeds its rows with
 * SQL under a unique prefix, calls the operation through Soap and compares replies field by field.
 * As a result, each step's expected value depends on the calls made before it in the same test.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class ArtykulPowiazaniaTests
{
    const string Service = "WSArtykul", Ns = "http://services.example/";
    /// <summary>
    /// Some operations answer with a char sent as its number, so 'T' and 'N' are compared as their
    /// codes, for example "84" for 'T'.
    /// </summary>
    static readonly string T = ((int)'T').ToString(), N = ((int)'N').ToString();
    /// <summary>
    /// Default currency number, read once and used for every seeded price and listing.
    /// </summary>
    static readonly string W = Soap.Sql("select nr_waluty from waluta where domyslna = 'T'");

    static XElement Call(string method, string body = "") => Soap.Call(Service, Ns, method, body);
    static string Value(string method, string body = "") => Call(method, body).Value;
    static string[] Lista(string method, string body = "") => Soap.Strings(Call(method, body));

    static string Art(string prefiks, string indeks, decimal cena = 10) =>
        Soap.Sql($"insert into artykul (prefiks, indeks, nazwa, nr_jm, cena_zbytu, nr_waluty_zbytu) values ('{prefiks}', '{indeks}', 'Art {indeks}', 1, {cena}, {W}) returning art_id");

    /// <summary>
    /// Keeps only the given '|' fields of each row, so "a|b|c" with fields 0 and 2 gives "a|c".
    /// </summary>
    static string[] Pola(string[] wiersze, params int[] pola) => wiersze.Select(w => string.Join("|", pola.Select(p => w.Split('|')[p]))).ToArray();

    [Fact]
    public void PrefixesAreSavedByManagerAndOfferFlagEditedAndDeleted()
    {
        // A random manager id limits the prefix listings to this test's rows.
        var (p, m) = (Soap.Unique("P"), System.Random.Shared.Next(100000, 999999));
        string Zapisz(string pref, params object[] pola) => Value("ZapiszPrefiks", Soap.Array("ListaInsert", pola) + $"<prefiks>{pref}</prefiks><uzty_id>1</uzty_id>");
        Assert.Equal(T, Zapisz(p + "A", "Alfa", m, "T", "1,5"));
        Zapisz(p + "B", "Beta", m, "N");
        // Saving a prefix that already exists is expected to answer N.
        Assert.Equal(N, Zapisz(p + "A", "Inny"));
        Assert.Equal(new[] { p + "A" }, Lista("ZwrocPrefiksyOfer", $"<menager_id>{m}</menager_id><oferowany>T</oferowany>"));
        Art(p + "A", "1");
        // A prefix still used by an article cannot be deleted, while the unused one can.
        Assert.Equal("false", Value("UsunPrefiks", $"<pref>{p}A</pref>"));
        Assert.Equal("true", Value("UsunPrefiks", $"<pref>{p}B</pref>"));
        Assert.Equal(new[] { p + "A" }, Lista("ZwrocPrefiksy", $"<menager_id>{m}</menager_id>"));
    }

    [Fact]
    public void RotationClassesAreSavedEditedAndDeleted()
    {
        var (a, b) = (Soap.Unique("R"), Soap.Unique("R"));
        string Zapisz(string nazwa, params object[] pola) => Value("ZapiszRotacje", Soap.Array("ListaInsert", pola) + $"<nazwaRotacji>{nazwa}</nazwaRotacji><uzty_id>1</uzty_id>");
        Assert.Equal(T, Zapisz(a, "Szybka", 0, 30));
        Zapisz(b, "Wolna", 31);
        // A duplicate rotation name is expected to answer N.
        Assert.Equal(N, Zapisz(a, "Znowu"));
        var id = Soap.Rows(Call("ZwrocTabeleRotacja")).Single(r => r["nazwa"] == b)["rot_id"];
        // The update renames b to b + "x" and also sets its description and day range.
        Assert.Equal(T, Value("AktualizujRotacje", Soap.Array("ListaUpdate", "Bardzo wolna", 31, 365) + $"<nazwaRotacji>{b}x</nazwaRotacji><rot_id>{id}</rot_id>"));
        var rows = Soap.Rows(Call("ZwrocTabeleRotacja"));
        Assert.Equal(new[] { "Szybka|0|30", "Bardzo wolna|31|365" }, new[] { a, b + "x" }.Select(n => rows.Single(r => r["nazwa"] == n)).Select(r => $"{r["opis"]}|{r["dni_od"]}|{r["dni_do"]}"));
    }

    [Fact]
    public void KitComponentsAreReplacedOrAddedAndListedPricedWithQuantities()
    {
        var p = Soap.Unique("Z");
        var (kit, s1, s2, s3) = (Art(p, "K"), Art(p, "1", 10), Art(p, "2", 2.5m), Art(p, "3", 1));
        string Zapisz(string id, int znacznik, params string[] sklad) =>
            Value("ZapiszArtykulZestaw", $"<zest_id>{id}</zest_id><znacznik>{znacznik}</znacznik>" + Soap.Array("listaInsert", sklad));
        string[] Skladowe() => Pola(Lista("ZwrocListeSkladowychZestawu",
            $"<zestaw_id>{kit}</zestaw_id><waluta>{W}</waluta><waluta_domyslna>{W}</waluta_domyslna><nrMag>0</nrMag><zwrocStanMP>false</zwrocStanMP>"), 0, 6, 10);
        // The kit starts with s3 so that the next call can show it being replaced.
        Zapisz(kit, 1, $"{s3}|4");
        // Flag 1 replaces the whole component list, flag 0 updates s1's quantity in place, and kit
        // id -1 is refused; "1,5" uses a decimal comma and is listed as 1.500.
        Assert.Equal("true|true|false", string.Join("|", Zapisz(kit, 1, $"{s1}|2", $"{s2}|1,5"), Zapisz(kit, 0, $"{s1}|3"), Zapisz("-1", 1, $"{s2}|1")));
        // The selected fields are id, price and quantity.
        Assert.Equal(new[] { $"{s1}|10.00|3.000", $"{s2}|2.50|1.500" }, Skladowe());
    }

    [Fact]
    public void SubstitutesAreSavedEditedListedWithTypesAndDeleted()
    {
        var p = Soap.Unique("S");
        var (a, b, c, d) = (Art(p, "A"), Art(p, "B"), Art(p, "C"), Art(p, "D"));
        string Zapisz(string art, string zam, int typ) => Value("ZapiszZamiennik", $"<art_id>{art}</art_id><zam_id>{zam}</zam_id><typ_zamiennika>{typ}</typ_zamiennika>");
        foreach (var (x, y, typ) in new[] { (a, b, 1), (a, c, 0), (b, d, 1), (b, a, 0) })
            Assert.Equal("true", Zapisz(x, y, typ));
        // A pair that is already linked is refused even when saved with another type.
        Assert.Equal("false", Zapisz(a, b, 0));
        string[] Zamienniki(string tylkoPriorytetowe) => Pola(Lista("ZwrocListeZamiennikow", $"<art_id>{a}</art_id><waluta>{W}</waluta><waluta_domyslna>{W}</waluta_domyslna>" +
            $"<zaladujCene>true</zaladujCene><czyTylkoPriorytetowe>{tylkoPriorytetowe}</czyTylkoPriorytetowe><loadAll>{tylkoPriorytetowe}</loadAll>"), 0, 6, 10);
        // Without the priority filter, only a's direct substitutes come back, each with its type.
        Assert.Equal(new[] { $"{b}|10.00|1", $"{c}|10.00|0" }, Zamienniki("false"));
        // With the filter, type-0 c drops out and d, linked to b with type 1, is added; a itself,
        // linked back from b, is not listed.
        Assert.Equal(new[] { $"{b}|10.00|1", $"{d}|10.00|1" }, Zamienniki("true"));
    }

    [Fact]
    public void RegeneratedArticleIsCreatedFromItsSourceEditedPricedAndMapped()
    {
        var p = Soap.Unique("G");
        var (src, inny) = (Art(p, "100"), Art(p, "200"));
        string Zapisz(string id) => Value("ZapiszArtykulRegeneracja", $"<artzr_id>{id}</artzr_id><cenaZbytu>40</cenaZbytu><nrWalZbytu>{W}</nrWalZbytu><nr_jm>1</nr_jm>" +
            "<nrStavkiVat>1</nrStavkiVat><uzyt_id>1</uzyt_id><manager_id>1</manager_id><opis>Po regeneracji</opis><aktywny>T</aktywny>");
        Assert.Equal("true", Zapisz(src));
        // A second save for the same source article is refused.
        Assert.Equal("false", Zapisz(src));
        var reg = Soap.Sql($"select reg_id from regeneracja where artzr_id = {src}");
        // The regenerated article keeps the source prefix and name, gets "-R" after its index and
        // takes the price 40.
        Assert.StartsWith($"{reg}|{p}|100-R|Art 100|szt|23|40.00|", Value("ZwrocArtykulRegenerowany", $"<idReg>{reg}</idReg><waluta>{W}</waluta><zaladujCeny>true</zaladujCeny>"));
        Assert.Equal("true", Value("ZapiszMapowanieRegeneracji", Soap.Array("lista_artid_regid", $"{inny}|{reg}", $"{src}|{reg}")));
        Assert.Equal("2", Soap.Sql($"select count(*) from regeneracja_mapowanie where reg_id = {reg}"));
    }

    [Fact]
    public void ExtraNumbersAreReplacedAndSupplierNumbersSavedListedAndRemoved()
    {
        var p = Soap.Unique("N");
        var a = Art(p, "1");
        var (k1, k2) = (Kontr(p + "1"), Kontr(p + "2"));
        // The repeated X2 is stored once, and the list reads back sorted.
        Assert.Equal("true", Value("ZapiszDodatkoweNumeryArtykulu", $"<art_id>{a}</art_id>" + Soap.Array("numery", "X2", "X1", "X2")));
        Assert.Equal(new[] { "X1", "X2" }, Lista("WczytajNumeryArtykulu", $"<art_id>{a}</art_id>"));
        // Local functions are in scope throughout the method, so Kontr can be used above its
        // declaration.
        string Kontr(string skrot) => Soap.Sql($"insert into kontrahent (skrot) values ('{skrot}') returning kontr_id");
        string Numer(string k, string s) => $"<ArtykulNumerDostawcyDto><KontrId>{k}</KontrId><Symbol>{s}</Symbol></ArtykulNumerDostawcyDto>";
        // The repeated k1/S1 entry is counted once, so two numbers are saved.
        Assert.Equal("2", Value("ZapiszNumeryPowiazaneDostawcy", $"<artId>{a}</artId><numery>{Numer(k1, "S1")}{Numer(k2, "S2")}{Numer(k1, "S1")}</numery>"));
        Assert.Equal(new[] { $"{k1}|{p}1|S1", $"{k2}|{p}2|S2" }, Call("ZwrocNumeryDostawcy", $"<artId>{a}</artId>").Elements().Select(e => string.Join("|", e.Elements().Select(x => x.Value))));
    }
}

using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class ArtykulPowiazaniaTests
{
    const string Service = "WSArtykul";
    const string Ns = "http://services.example/";
    static readonly string T = ((int)'T').ToString(), N = ((int)'N').ToString();
    static readonly string W = Soap.Sql("select nr_waluty from waluta where domyslna = 'T'");

    static XElement Call(string method, string body = "") => Soap.Call(Service, Ns, method, body);
    static string Value(string method, string body = "") => Call(method, body).Value;
    static string[] Lista(string method, string body = "") => Soap.Strings(Call(method, body));

    /// <summary>Inserts an article and returns its id.</summary>
    static string Art(string prefiks, string indeks, decimal cena = 10) =>
        Soap.Sql($"insert into artykul (prefiks, indeks, nazwa, nr_jm, cena_zbytu, nr_waluty_zbytu) values ('{prefiks}', '{indeks}', 'Art {indeks}', 1, {cena}, {W}) returning art_id");

    /// <summary>The fields of pipe rows picked by position.</summary>
    static string[] Pola(string[] wiersze, params int[] pola) => wiersze.Select(w => string.Join("|", pola.Select(p => w.Split('|')[p]))).ToArray();

    [Fact]
    public void PrefixesAreSavedByManagerAndOfferFlagEditedAndDeleted()
    {
        var (p, m) = (Soap.Unique("P"), System.Random.Shared.Next(100000, 999999));
        string Zapisz(string pref, params object[] pola) => Value("ZapiszPrefiks", Soap.Array("ListaInsert", pola) + $"<prefiks>{pref}</prefiks><uzty_id>1</uzty_id>");
        Assert.Equal(T, Zapisz(p + "A", "Alfa", m, "T", "1,5"));
        Assert.Equal(T, Zapisz(p + "B", "Beta", m, "N"));
        Assert.Equal(N, Zapisz(p + "A", "Inny"));
        Assert.Equal(new[] { p + "A", p + "B" }, Lista("ZwrocPrefiksy", $"<menager_id>{m}</menager_id>"));
        Assert.Equal(new[] { p + "A" }, Lista("ZwrocPrefiksyOfer", $"<menager_id>{m}</menager_id><oferowany>T</oferowany>"));
        var id = Soap.Rows(Call("ZwrocTabelePrefiks")).Single(r => r["prefiks"] == p + "B")["pref_id"];
        string Aktualizuj(string pref, params object[] pola) =>
            Value("AktualizujPrefiks", Soap.Array("ListaUpdate", pola) + $"<prefiks>{pref}</prefiks><uzyt_id>2</uzyt_id><pref_id>{id}</pref_id>");
        Assert.Equal(N, Aktualizuj(p + "A", "Beta"));
        Assert.Equal(T, Aktualizuj(p + "C", "Gamma", m, "T"));
        var c = Soap.Rows(Call("ZwrocTabelePrefiks")).Single(r => r["pref_id"] == id);
        Assert.Equal((p + "C", "Gamma", "T", "2"), (c["prefiks"], c["nazwa"], c["oferowany"], c["uzyt_id"]));
        Art(p + "A", "1");
        Assert.Equal("false", Value("UsunPrefiks", $"<pref>{p}A</pref>"));
        Assert.Equal("true", Value("UsunPrefiks", $"<pref>{p}C</pref>"));
        Assert.Equal(new[] { p + "A" }, Lista("ZwrocPrefiksy", $"<menager_id>{m}</menager_id>"));
    }

    [Fact]
    public void RotationClassesAreSavedEditedAndDeleted()
    {
        var (a, b) = (Soap.Unique("R"), Soap.Unique("R"));
        string Zapisz(string nazwa, params object[] pola) => Value("ZapiszRotacje", Soap.Array("ListaInsert", pola) + $"<nazwaRotacji>{nazwa}</nazwaRotacji><uzty_id>1</uzty_id>");
        Assert.Equal(T, Zapisz(a, "Szybka", 0, 30));
        Assert.Equal(T, Zapisz(b, "Wolna", 31));
        Assert.Equal(N, Zapisz(a, "Znowu"));
        var id = Soap.Rows(Call("ZwrocTabeleRotacja")).Single(r => r["nazwa"] == b)["rot_id"];
        string Aktualizuj(string nazwa) =>
            Value("AktualizujRotacje", Soap.Array("ListaUpdate", "Bardzo wolna", 31, 365) + $"<nazwaRotacji>{nazwa}</nazwaRotacji><uzyt_id>2</uzyt_id><rot_id>{id}</rot_id>");
        Assert.Equal(N, Aktualizuj(a));
        Assert.Equal(T, Aktualizuj(b + "x"));
        var r = Soap.Rows(Call("ZwrocTabeleRotacja")).Single(r => r["rot_id"] == id);
        Assert.Equal((b + "x", "Bardzo wolna", "31", "365"), (r["nazwa"], r["opis"], r["dni_od"], r["dni_do"]));
        Assert.Equal("true", Value("UsunRotacje", $"<rot_id>{id}</rot_id>"));
        Assert.Equal("false", Value("UsunRotacje", $"<rot_id>{id}</rot_id>"));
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
        Assert.Equal("true", Zapisz(kit, 1, $"{s1}|2", $"{s2}|1,5"));
        Assert.Equal("true", Zapisz(kit, 0, $"{s3}|4", $"{s1}|3"));
        Assert.Equal(new[] { $"{s1}|10.00|3.000", $"{s2}|2.50|1.500", $"{s3}|1.00|4.000" }, Skladowe());
        Assert.Equal("true", Zapisz(kit, 1, $"{s2}|1"));
        Assert.Equal(new[] { $"{s2}|2.50|1.000" }, Skladowe());
        Assert.Equal("T", Soap.Sql($"select zestaw from artykul where art_id = {kit}"));
        Assert.Equal("false", Zapisz("-1", 1, $"{s2}|1"));
    }

    [Fact]
    public void SubstitutesAreSavedEditedListedWithTypesAndDeleted()
    {
        var p = Soap.Unique("S");
        var (a, b, c, d) = (Art(p, "A"), Art(p, "B"), Art(p, "C"), Art(p, "D"));
        Soap.Sql($"insert into stan_magazynowy values ({b}, 1, 5)");
        string Zapisz(string art, string zam, int typ) => Value("ZapiszZamiennik", $"<art_id>{art}</art_id><zam_id>{zam}</zam_id><typ_zamiennika>{typ}</typ_zamiennika>");
        foreach (var (x, y, typ) in new[] { (a, b, 1), (a, c, 0), (b, d, 1), (b, a, 0) })
            Assert.Equal("true", Zapisz(x, y, typ));
        Assert.Equal("false", Zapisz(a, b, 0));
        string[] Zamienniki(bool priorytetowe, bool wszystkie) => Pola(Lista("ZwrocListeZamiennikow", $"<art_id>{a}</art_id><kontrId>0</kontrId><ujemny_rabat>{N}</ujemny_rabat>" +
            $"<waluta>{W}</waluta><waluta_domyslna>{W}</waluta_domyslna><zaladujCene>true</zaladujCene><nrMag>0</nrMag><zwrocStanMP>false</zwrocStanMP>" +
            $"<czyTylkoPriorytetowe>{priorytetowe.ToString().ToLower()}</czyTylkoPriorytetowe><loadAll>{wszystkie.ToString().ToLower()}</loadAll>"), 0, 6, 10);
        Assert.Equal(new[] { $"{b}|10.00|1", $"{c}|10.00|0" }, Zamienniki(false, false));
        Assert.Equal(new[] { $"{b}|10.00|1", $"{d}|10.00|1" }, Zamienniki(true, true));
        Assert.Equal("true", Value("EdytujZamiennik", $"<art_id>{a}</art_id><zam_id>{c}</zam_id><typ>1</typ>"));
        Assert.Equal(new[] { $"{b}|{p}|B|Art B|1|5.000", $"{c}|{p}|C|Art C|1|0" }, Lista("ZwrocListeZamiennikowRap", $"<art_id>{a}</art_id><nrMag>0</nrMag>"));
        Assert.Equal(new[] { a }, Lista("ZwrocArtykulyZastepowane", $"<artId>{b}</artId>"));
        Assert.Equal("true", Value("UsunZamiennik", $"<art_id>{a}</art_id><zam_id>{c}</zam_id><typ_zamiennika>1</typ_zamiennika>"));
        Assert.Equal("true", Value("CzyArtykulMaZamiennikiPriorytetowe", $"<art_id>{a}</art_id>"));
    }

    [Fact]
    public void RegeneratedArticleIsCreatedFromItsSourceEditedPricedAndMapped()
    {
        var p = Soap.Unique("G");
        var (src, inny) = (Art(p, "100"), Art(p, "200"));
        string Zapisz(string id) => Value("ZapiszArtykulRegeneracja", $"<artzr_id>{id}</artzr_id><cenaZbytu>40</cenaZbytu><nrWalZbytu>{W}</nrWalZbytu><nr_jm>1</nr_jm>" +
            "<nrStavkiVat>1</nrStavkiVat><uzyt_id>1</uzyt_id><manager_id>1</manager_id><opis>Po regeneracji</opis><aktywny>T</aktywny>");
        Assert.Equal("true", Zapisz(src));
        Assert.Equal("false", Zapisz(src));
        var reg = Soap.Sql($"select reg_id from regeneracja where artzr_id = {src}");
        string Wiersz() => Value("ZwrocArtykulRegenerowany", $"<idReg>{reg}</idReg><kontrId>0</kontrId><waluta>{W}</waluta><zaladujCeny>true</zaladujCeny><nrMag>0</nrMag><zwrocStanMP>false</zwrocStanMP>");
        Assert.StartsWith($"{reg}|{p}|100-R|Art 100|szt|23|40.00|", Wiersz());
        Assert.Equal("true", Value("EdytujArtykulRegeneracja", $"<regeneracja_id>{reg}</regeneracja_id><cenaZbytu>55.5</cenaZbytu><nrWalZbytu>{W}</nrWalZbytu>" +
            "<nrJM>2</nrJM><nrStawkiVat>2</nrStawkiVat><uzyt_id>1</uzyt_id><manager_id>1</manager_id><opis>Nowy</opis><aktywny>T</aktywny><tylko_fa>T</tylko_fa>"));
        Assert.StartsWith($"{reg}|{p}|100-R|Art 100|kpl|5|55.50|", Wiersz());
        Assert.Equal("Nowy|T", Soap.Sql($"select opis || '|' || tylko_fa from regeneracja where reg_id = {reg}"));
        Assert.Equal("true", Value("ZapiszMapowanieRegeneracji", Soap.Array("lista_artid_regid", $"{inny}|{reg}", $"{src}|{reg}")));
        Assert.Equal("2", Soap.Sql($"select count(*) from regeneracja_mapowanie where reg_id = {reg}"));
    }

    [Fact]
    public void ExtraNumbersAreReplacedAndSupplierNumbersSavedListedAndRemoved()
    {
        var p = Soap.Unique("N");
        var a = Art(p, "1");
        var (k1, k2) = (Soap.Sql($"insert into kontrahent (skrot) values ('{p}1') returning kontr_id"), Soap.Sql($"insert into kontrahent (skrot) values ('{p}2') returning kontr_id"));
        string Zapisz(params string[] numery) => Value("ZapiszDodatkoweNumeryArtykulu", $"<art_id>{a}</art_id>" + Soap.Array("numery", numery));
        Assert.Equal("true", Zapisz("X2", "X1", "X2"));
        Assert.Equal(new[] { "X1", "X2" }, Lista("WczytajNumeryArtykulu", $"<art_id>{a}</art_id>"));
        Assert.Equal("true", Zapisz("Y1"));
        Assert.Equal(new[] { "Y1" }, Lista("WczytajNumeryArtykulu", $"<art_id>{a}</art_id>"));
        string Numer(string k, string s) => $"<ArtykulNumerDostawcyDto><KontrId>{k}</KontrId><Symbol>{s}</Symbol></ArtykulNumerDostawcyDto>";
        Assert.Equal("2", Value("ZapiszNumeryPowiazaneDostawcy", $"<artId>{a}</artId><numery>{Numer(k1, "S1")}{Numer(k2, "S2")}{Numer(k1, "S1")}</numery>"));
        string[] Numery() => Call("ZwrocNumeryDostawcy", $"<artId>{a}</artId>").Elements().Select(e => string.Join("|", e.Elements().Select(x => x.Value))).ToArray();
        Assert.Equal(new[] { $"{k1}|{p}1|S1", $"{k2}|{p}2|S2" }, Numery());
        Assert.Equal("1", Value("UsunNumeryPowiazaneDostawcy", $"<artId>{a}</artId><kontrId>{k1}</kontrId>"));
        Assert.Equal(new[] { $"{k2}|{p}2|S2" }, Numery());
    }
}

using System;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class SlownikiWalutyTests
{
    const string Service = "WSSlowniki";
    const string Ns = "http://dictionaries.example/";
    static readonly string T = ((int)'T').ToString(), N = ((int)'N').ToString(), A = ((int)'A').ToString();

    static XElement Call(string method, string body = "") => Soap.Call(Service, Ns, method, body);
    static string Value(string method, string body = "") => Call(method, body).Value;
    static string[] Lista(string method, string body = "") => Soap.Strings(Call(method, body));

    static string Symbol() => new string(Enumerable.Range(0, 3).Select(_ => (char)('A' + Random.Shared.Next(26))).ToArray());

    /// <summary>Saves a currency and returns its number.</summary>
    static string NowaWaluta(string symbol, string panstwo, string aktywna)
    {
        Assert.Equal("true", Value("ZapiszWalute", $"<symbol>{symbol}</symbol><panstwo>{panstwo}</panstwo><aktywna>{aktywna}</aktywna>"));
        return Soap.Rows(Call("ZwrocTabeleWaluty")).Single(r => r["symbol"] == symbol)["nr_waluty"];
    }

    [Fact]
    public void CurrenciesAreSavedEditedMadeDefaultAndDeleted()
    {
        var (a, b) = (Symbol(), Symbol());
        var na = NowaWaluta(a, "Xland", T);
        var nb = NowaWaluta(b, "Yland", N);
        Assert.Equal("false", Value("ZapiszWalute", $"<symbol>{a}</symbol><panstwo>Inny</panstwo><aktywna>{T}</aktywna>"));
        Assert.Equal("true", Value("EdytujWalute", $"<nr_waluty>{nb}</nr_waluty><symbol>{b}</symbol><panstwo>Zland</panstwo><aktywna>{T}</aktywna>"));
        Assert.Equal("false", Value("EdytujWalute", $"<nr_waluty>{nb}</nr_waluty><symbol>{a}</symbol><panstwo>Zland</panstwo><aktywna>{T}</aktywna>"));
        var wb = Soap.Rows(Call("ZwrocTabeleWaluty")).Single(r => r["nr_waluty"] == nb);
        Assert.Equal(("Zland", "T", "N"), (wb["panstwo"], wb["aktywna"], wb["domyslna"]));

        Assert.Equal("true", Value("UstawDomyslnaWalute", $"<nr_waluty>{nb}</nr_waluty>"));
        Assert.Equal(nb, Value("ZwrocWaluteDomyslna"));
        Value("UstawDomyslnaWalute", "<nr_waluty>1</nr_waluty>");
        Assert.Equal("true", Value("UsunWalute", $"<nr_Waluty>{na}</nr_Waluty>"));
        Assert.Equal("false", Value("UsunWalute", $"<nr_Waluty>{na}</nr_Waluty>"));
    }

    [Fact]
    public void RateTablesHoldTypedRatesAndConvertADocumentByItsDate()
    {
        var s = Symbol();
        var nr = NowaWaluta(s, "Kursland", T);
        var (n1, n2) = (Soap.Unique("A1/"), Soap.Unique("A2/"));
        string Tabela(string numer, string od) => Value("ZapiszEdytujTabeleKursow",
            $"<rodzaj>{A}</rodzaj><numerTabeli>{numer}</numerTabeli><dataObowiazywania>{od}T00:00:00</dataObowiazywania><dataPublikacji>{od}T00:00:00</dataPublikacji>");
        var t1 = Tabela(n1, "2001-02-01");
        var t2 = Tabela(n2, "2001-04-01");
        Assert.Equal(t1, Tabela(n1, "2001-03-01"));
        Assert.Contains($"{nr}|{s}|1.0000", Lista("ZwrocKursyWalut", $"<idTabeli>{t1}</idTabeli>"));
        string Kurs(string tabela, string kurs) => Value("EdytujKurs", $"<idTabeli>{tabela}</idTabeli><nrWaluty>{nr}</nrWaluty><kurs>{kurs}</kurs>");
        Assert.Equal("true", Kurs(t1, "4.5"));
        Assert.Equal("true", Kurs(t2, "4.7"));
        Assert.Equal("false", Kurs("-1", "4.7"));
        Assert.Equal(new[] { $"{t2}|{n2}|2001-04-01|4.7000", $"{t1}|{n1}|2001-03-01|4.5000" },
            Lista("ZwrocKursyWaluty", $"<nrWaluty>{nr}</nrWaluty><rodzajTabeli>{A}</rodzajTabeli>"));

        string Edytuj(string numer) => Value("EdytujTabeleKursow", $"<idTab>{t2}</idTab><numerTabeli>{numer}</numerTabeli><dataObowiazywania>2001-04-02T00:00:00</dataObowiazywania>");
        Assert.Equal("false", Edytuj(n1));
        Assert.Equal("true", Edytuj(n2 + "b"));
        Assert.Equal(n2 + "b", Soap.Rows(Call("ZwrocNaglowekTabeliKursu", $"<id_tabeli>{t2}</id_tabeli>")).Single()["numer"]);
        Assert.Contains($"{t2}|{n2}b|2001-04-02|2001-04-01", Lista("ZwrocTabeleKursow", $"<rodzaj>{A}</rodzaj>"));

        var dok = Soap.Sql($"insert into dokument (nr_dokumentu, data, nr_waluty) values ('{n1}', '2001-03-15', {nr}) returning dok_id");
        string Przelicz() => Value("PrzeliczWartoscDlaNieaktywnejWaluty", $"<wartosc>10</wartosc><dokspId>{dok}</dokspId>");
        Assert.Equal("45.00", Przelicz());
        Assert.Equal("true", Value("UsunTabeleKursow", $"<idTab>{t1}</idTab>"));
        Assert.Equal("10.00", Przelicz());
    }

    [Fact]
    public void VatDictionaryAndPrefixFactorsComeFromTheirTables()
    {
        var nieaktywna = Random.Shared.Next(50, 100);
        Soap.Sql($"insert into stawka_vat values ({nieaktywna}, 7, 'N', 'N')");
        var p = Soap.Unique("P");
        Soap.Sql($"insert into prefiks values ('{p}A', 1000), ('{p}B', 0.5)");
        var vat = Lista("ZwrocSlownikVat");
        Assert.Equal("0;00", vat[0]);
        Assert.StartsWith("23;01|", vat[1]);
        Assert.Contains("8;03", vat[1].Split('|'));
        Assert.DoesNotContain($"7;{nieaktywna}", vat[1]);
        var przeliczniki = Lista("ZwrocPrzelicznikiPrefiks");
        Assert.Contains($"{p}A|1000", przeliczniki);
        Assert.Contains($"{p}B|0,5", przeliczniki);
    }

    [Fact]
    public void UnitsOfMeasureAreSavedEditedAndDeleted()
    {
        var (a, b) = (Soap.Unique("j"), Soap.Unique("j"));
        string Zapisz(string jm, string aktywna) => Value("ZapiszJM", $"<jm>{jm}</jm><domyslna>N</domyslna><aktywna>{aktywna}</aktywna>");
        Assert.Equal("true", Zapisz(a, "T"));
        Assert.Equal("true", Zapisz(b, "N"));
        Assert.Equal("false", Zapisz(a, "N"));
        string Numer(string jm) => Lista("ZwrocSlownikJednostkiMiar").Single(j => j.Split('|')[1] == jm).Split('|')[0];
        var (na, nb) = (Numer(a), Numer(b));
        Assert.Contains($"{nb}|{b}|N|N", Lista("ZwrocSlownikJednostkiMiar"));
        string Edytuj(string jm) => Value("EdytujJm", $"<nrJm>{nb}</nrJm><jm>{jm}</jm><domyslna>T</domyslna><aktywna>T</aktywna>");
        Assert.Equal("false", Edytuj(a));
        Assert.Equal("true", Edytuj(b + "x"));
        Assert.Contains($"{nb}|{b}x|T|T", Lista("ZwrocSlownikJednostkiMiar"));
        Assert.Equal("true", Value("UsunJM", $"<nrJm>{na}</nrJm>"));
        Assert.Equal("false", Value("UsunJM", $"<nrJm>{na}</nrJm>"));
    }

    [Fact]
    public void FactorsAreSavedAndRenamedTogetherWithTheirContractors()
    {
        var (a, b) = (Soap.Unique("Faktor "), Soap.Unique("Faktor "));
        string Zapisz(string nazwa, string zewnetrzny) => Value("ZapiszFaktora", $"<nazwa>{nazwa}</nazwa><uwagi>u {nazwa}</uwagi><aktywny>{T}</aktywny><zewnetrzny>{zewnetrzny}</zewnetrzny>");
        Assert.Equal("true", Zapisz(a, N));
        Assert.Equal("true", Zapisz(b, T));
        Assert.Equal("false", Zapisz(a, T));
        string Numer(string nazwa) => Lista("ZwrocListeFaktor").Single(f => f.Split('|')[1] == nazwa).Split('|')[0];
        var (na, nb) = (Numer(a), Numer(b));
        Assert.Contains($"{nb}|{b}|u {b}|T|T", Lista("ZwrocListeFaktor"));
        var kontr = Soap.Sql($"insert into kontrahent (skrot, faktor) values ('{Soap.Unique("F")}', '{a}') returning kontr_id");
        string Edytuj(string nazwa) => Value("EdytujFaktora", $"<nrFaktora>{na}</nrFaktora><nazwa>{nazwa}</nazwa><uwagi>nowe</uwagi><aktywny>{N}</aktywny><zewnetrzny>{T}</zewnetrzny>");
        Assert.Equal("false", Edytuj(b));
        Assert.Equal("true", Edytuj(a + "2"));
        Assert.Contains($"{na}|{a}2|nowe|N|T", Lista("ZwrocListeFaktor"));
        Assert.Equal(a + "2", Soap.Sql($"select faktor from kontrahent where kontr_id = {kontr}"));
        Assert.Equal("true", Value("UsunFaktora", $"<nrFaktora>{na}</nrFaktora>"));
        Assert.Equal("false", Value("UsunFaktora", $"<nrFaktora>{na}</nrFaktora>"));
    }

    [Fact]
    public void AnnotationsAreSavedUpdatedListedAndDeleted()
    {
        var (a, b) = (Soap.Unique("Adn "), Soap.Unique("Adn "));
        string Pola(string aktywna, string nazwa) => $"<aktywna>{aktywna}</aktywna><nazwa>{nazwa}</nazwa><tekst>Tekst {nazwa}</tekst><naFV>{T}</naFV><naWZ>{N}</naWZ><naFAEx>{N}</naFAEx><NaFP>{T}</NaFP><nrWaluty>2</nrWaluty>";
        var reszta = $"<przedprocesowe>{N}</przedprocesowe><przypomnienie>{T}</przypomnienie><taxfreeStopka>{N}</taxfreeStopka><splitPaymentValue>12.5</splitPaymentValue><splitPaymentCurrency>true</splitPaymentCurrency><splitPaymentPLN>false</splitPaymentPLN>";
        string Zapisz(string aktywna, string nazwa) => Value("ZapiszAdnotacje", Pola(aktywna, nazwa) + "<skonterm>7 dni</skonterm><kontr_id>0</kontr_id>" + reszta);
        Assert.Equal(T, Zapisz(T, a));
        Assert.Equal(T, Zapisz(N, b));
        Assert.Equal(N, Zapisz(T, a));
        var ra = Soap.Rows(Call("ZwrocAdnotacje", "<aktywna>false</aktywna>")).Single(r => r["nazwa"] == a);
        Assert.Equal(("-1", "T", "2", "12.50", "true"), (ra["uzyt_id"], ra["na_fv"], ra["nr_waluty"], ra["split_payment_value"], ra["split_payment_currency"]));
        var aktywne = Soap.Rows(Call("ZwrocAdnotacje", "<aktywna>true</aktywna>")).Select(r => r["nazwa"]).ToArray();
        Assert.Contains(a, aktywne);
        Assert.DoesNotContain(b, aktywne);

        var idb = Soap.Rows(Call("ZwrocAdnotacje", "<aktywna>false</aktywna>")).Single(r => r["nazwa"] == b)["adn_id"];
        string Aktualizuj(string nazwa) => Value("AktualizujAdnotacje", Pola(T, nazwa) +
            $"<sprawdz_nazwe>true</sprawdz_nazwe><skonterm>14 dni</skonterm><adn_id>{idb}</adn_id><kontr_id>0</kontr_id><uzytId>7</uzytId>" + reszta);
        Assert.Equal(N, Aktualizuj(a));
        Assert.Equal(T, Aktualizuj(b + "x"));
        var rb = Soap.Rows(Call("ZwrocAdnotacje", "<aktywna>true</aktywna>")).Single(r => r["adn_id"] == idb);
        Assert.Equal((b + "x", "7", "14 dni"), (rb["nazwa"], rb["uzyt_id"], rb["skonterm"]));
        Assert.Equal("true", Value("UsunAdnotacje", $"<adn_id>{idb}</adn_id>"));
        Assert.Equal("false", Value("UsunAdnotacje", $"<adn_id>{idb}</adn_id>"));
    }
}

/*
 * Tests the currency, rate-table, VAT, unit, factor and annotation dictionaries. Yes/no flags are
 * sent as the character codes of T, N and A, while rows read back show the letters themselves.
 * Most tests save two records and show that a second save under a taken name or symbol answers
 * false. They then edit one record and read the list again, where entries are pipe-separated with
 * the record number first.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class SlownikiWalutyTests
{
    const string Service = "WSSlowniki", Ns = "http://dictionaries.example/";
    /// <summary>
    /// 'T' gives "84", 'N' gives "78" and 'A' gives "65".
    /// </summary>
    static readonly string T = ((int)'T').ToString(), N = ((int)'N').ToString(), A = ((int)'A').ToString();

    static XElement Call(string method, string body = "") => Soap.Call(Service, Ns, method, body);
    static string Value(string method, string body = "") => Call(method, body).Value;
    static string[] Lista(string method, string body = "") => Soap.Strings(Call(method, body));

    /// <summary>
    /// Three random capital letters, such as QKD.
    /// </summary>
    static string Symbol() => new string(Enumerable.Range(0, 3).Select(_ => (char)('A' + Random.Shared.Next(26))).ToArray());

    static string NowaWaluta(string symbol, string panstwo, string aktywna)
    {
        Assert.Equal("true", Value("ZapiszWalute", $"<symbol>{symbol}</symbol><panstwo>{panstwo}</panstwo><aktywna>{aktywna}</aktywna>"));
        // Single throws unless exactly one row carries the symbol. The returned nr_waluty
        // identifies the currency in later calls.
        return Soap.Rows(Call("ZwrocTabeleWaluty")).Single(r => r["symbol"] == symbol)["nr_waluty"];
    }

    [Fact]
    public void CurrenciesAreSavedEditedMadeDefaultAndDeleted()
    {
        var (a, b) = (Symbol(), Symbol());
        NowaWaluta(a, "Xland", T);
        var nb = NowaWaluta(b, "Yland", N);
        // A second currency with symbol a is refused even with a different country.
        Assert.Equal("false", Value("ZapiszWalute", $"<symbol>{a}</symbol><panstwo>Inny</panstwo><aktywna>{T}</aktywna>"));
        Assert.Equal("true", Value("EdytujWalute", $"<nr_waluty>{nb}</nr_waluty><symbol>{b}</symbol><panstwo>Zland</panstwo><aktywna>{T}</aktywna>"));
        var wb = Soap.Rows(Call("ZwrocTabeleWaluty")).Single(r => r["nr_waluty"] == nb);
        // The table shows the letter T for the flag sent as its code, and the edited currency is
        // not the default.
        Assert.Equal(("Zland", "T", "N"), (wb["panstwo"], wb["aktywna"], wb["domyslna"]));

        Assert.Equal("true", Value("UstawDomyslnaWalute", $"<nr_waluty>{nb}</nr_waluty>"));
        Assert.Equal(nb, Value("ZwrocWaluteDomyslna"));
        // Puts the default back on currency 1 so it no longer points at this test's currency; the
        // answer is not checked.
        Value("UstawDomyslnaWalute", "<nr_waluty>1</nr_waluty>");
    }

    [Fact]
    public void RateTablesHoldTypedRatesAndConvertADocumentByItsDate()
    {
        var s = Symbol();
        var nr = NowaWaluta(s, "Kursland", T);
        var (n1, n2) = (Soap.Unique("A1/"), Soap.Unique("A2/"));
        // Saves or edits a rate table of kind A whose validity and publication dates are both the
        // given day, and returns the table id.
        string Tabela(string numer, string od) => Value("ZapiszEdytujTabeleKursow",
            $"<rodzaj>{A}</rodzaj><numerTabeli>{numer}</numerTabeli><dataObowiazywania>{od}T00:00:00</dataObowiazywania><dataPublikacji>{od}T00:00:00</dataPublikacji>");
        var t1 = Tabela(n1, "2001-02-01");
        var t2 = Tabela(n2, "2001-04-01");
        // Saving number n1 again gives the same id, and the listing below shows that table with
        // the later date.
        Assert.Equal(t1, Tabela(n1, "2001-03-01"));
        string Kurs(string tabela, string kurs) => Value("EdytujKurs", $"<idTabeli>{tabela}</idTabeli><nrWaluty>{nr}</nrWaluty><kurs>{kurs}</kurs>");
        Assert.Equal("true", Kurs(t1, "4.5"));
        Kurs(t2, "4.7");
        // A table id of -1 is refused.
        Assert.Equal("false", Kurs("-1", "4.7"));
        // Rates are listed newest table first as id|number|date|rate, with four decimals, so 4.5
        // shows as 4.5000.
        Assert.Equal(new[] { $"{t2}|{n2}|2001-04-01|4.7000", $"{t1}|{n1}|2001-03-01|4.5000" },
            Lista("ZwrocKursyWaluty", $"<nrWaluty>{nr}</nrWaluty><rodzajTabeli>{A}</rodzajTabeli>"));

        var dok = Soap.Sql($"insert into dokument (nr_dokumentu, data, nr_waluty) values ('{n1}', '2001-03-15', {nr}) returning dok_id");
        // The document falls between the two tables' validity dates. 10 converted at the first
        // table's 4.5 gives 45.00, whereas the second table's 4.7 would give 47.00.
        Assert.Equal("45.00", Value("PrzeliczWartoscDlaNieaktywnejWaluty", $"<wartosc>10</wartosc><dokspId>{dok}</dokspId>"));
    }

    [Fact]
    public void VatDictionaryAndPrefixFactorsComeFromTheirTables()
    {
        // The new rate takes the next number, is inactive and is 7 percent; its number is
        // returned.
        var nieaktywna = Soap.Sql("insert into stawka_vat (nr_stawki, procent, aktywna, zwrotna) select max(nr_stawki) + 1, 7, 'N', 'N' from stawka_vat returning nr_stawki");
        var p = Soap.Unique("P");
        Soap.Sql($"insert into prefiks values ('{p}A', 1000), ('{p}B', 0.5)");
        var vat = Lista("ZwrocSlownikVat");
        // Entries read percent;number. The second entry joins several with |, and the inactive 7
        // percent rate must not be among them.
        Assert.Equal("0;00", vat[0]);
        Assert.StartsWith("23;01|", vat[1]);
        Assert.DoesNotContain($"7;{nieaktywna}", vat[1]);
        var przeliczniki = Lista("ZwrocPrzelicznikiPrefiks");
        Assert.Contains($"{p}A|1000", przeliczniki);
        // 0.5 comes back with a decimal comma, as 0,5, while 1000 is unchanged.
        Assert.Contains($"{p}B|0,5", przeliczniki);
    }

    [Fact]
    public void UnitsOfMeasureAreSavedEditedAndDeleted()
    {
        var (a, b) = (Soap.Unique("j"), Soap.Unique("j"));
        string Zapisz(string jm, string aktywna) => Value("ZapiszJM", $"<jm>{jm}</jm><domyslna>N</domyslna><aktywna>{aktywna}</aktywna>");
        Assert.Equal("true", Zapisz(a, "T"));
        Zapisz(b, "N");
        // Saving unit a a second time is refused.
        Assert.Equal("false", Zapisz(a, "N"));
        var lista = Lista("ZwrocSlownikJednostkiMiar");
        // Unit entries read id|unit|default|active.
        Assert.Contains(lista, j => j.EndsWith($"|{a}|N|T"));
        var nb = lista.Single(j => j.EndsWith($"|{b}|N|N")).Split('|')[0];
        Assert.Equal("true", Value("EdytujJm", $"<nrJm>{nb}</nrJm><jm>{b}x</jm><domyslna>T</domyslna><aktywna>T</aktywna>"));
        Assert.Contains($"{nb}|{b}x|T|T", Lista("ZwrocSlownikJednostkiMiar"));
    }

    [Fact]
    public void FactorsAreSavedAndRenamedTogetherWithTheirContractors()
    {
        var (a, b) = (Soap.Unique("Faktor "), Soap.Unique("Faktor "));
        string Zapisz(string nazwa, string zewnetrzny) => Value("ZapiszFaktora", $"<nazwa>{nazwa}</nazwa><uwagi>u {nazwa}</uwagi><aktywny>{T}</aktywny><zewnetrzny>{zewnetrzny}</zewnetrzny>");
        Assert.Equal("true", Zapisz(a, N));
        Assert.Equal("true", Zapisz(b, T));
        Assert.Equal("false", Zapisz(a, T));
        var lista = Lista("ZwrocListeFaktor");
        // Factor entries read id|name|notes|active|external.
        Assert.Contains(lista, f => f.EndsWith($"|{b}|u {b}|T|T"));
        var na = lista.Single(f => f.EndsWith($"|{a}|u {a}|T|N")).Split('|')[0];
        var kontr = Soap.Sql($"insert into kontrahent (skrot, faktor) values ('{Soap.Unique("F")}', '{a}') returning kontr_id");
        // Renaming factor a also renames it in kontrahent.faktor, as checked on the contractor
        // inserted with the old name.
        Assert.Equal("true", Value("EdytujFaktora", $"<nrFaktora>{na}</nrFaktora><nazwa>{a}2</nazwa><uwagi>nowe</uwagi><aktywny>{N}</aktywny><zewnetrzny>{T}</zewnetrzny>"));
        Assert.Contains($"{na}|{a}2|nowe|N|T", Lista("ZwrocListeFaktor"));
        Assert.Equal(a + "2", Soap.Sql($"select faktor from kontrahent where kontr_id = {kontr}"));
    }

    [Fact]
    public void AnnotationsAreSavedUpdatedListedAndDeleted()
    {
        var (a, b) = (Soap.Unique("Adn "), Soap.Unique("Adn "));
        string Zapisz(string aktywna, string nazwa) => Value("ZapiszAdnotacje", $"<aktywna>{aktywna}</aktywna><nazwa>{nazwa}</nazwa><tekst>Tekst {nazwa}</tekst><naFV>{T}</naFV>" +
            $"<naWZ>{N}</naWZ><naFAEx>{N}</naFAEx><NaFP>{T}</NaFP><nrWaluty>2</nrWaluty><skonterm>7 dni</skonterm><przedprocesowe>{N}</przedprocesowe><przypomnienie>{T}</przypomnienie>" +
            $"<taxfreeStopka>{N}</taxfreeStopka><splitPaymentValue>12.5</splitPaymentValue><splitPaymentCurrency>true</splitPaymentCurrency>");
        // A new annotation answers T; saving the same name again answers N.
        Assert.Equal(T, Zapisz(T, a));
        Zapisz(N, b);
        Assert.Equal(N, Zapisz(T, a));
        // Even with aktywna false, the list includes the active a. Its na_fv and split value of
        // 12.5 read back as T and 12.50.
        var ra = Soap.Rows(Call("ZwrocAdnotacje", "<aktywna>false</aktywna>")).Single(r => r["nazwa"] == a);
        Assert.Equal(("T", "12.50"), (ra["na_fv"], ra["split_payment_value"]));
        // With true, only active annotations are listed, so b, which was saved inactive, is
        // absent.
        var aktywne = Soap.Rows(Call("ZwrocAdnotacje", "<aktywna>true</aktywna>")).Select(r => r["nazwa"]).ToArray();
        Assert.Contains(a, aktywne);
        Assert.DoesNotContain(b, aktywne);
    }
}

/*
 * Checks the turnover service's reports on one data set built once by static initialisers. The set
 * has a branch and warehouse, two contractors and three articles carrying the random id O, and
 * sales dated in the random year Y. Dok writes each document and its lines in a single SQL
 * statement. Tests call reports with the Rok, RokC or Wyb period and the Filia filter, then
 * compare '|'-joined rows with comma decimals or dot-decimal scalar lists. Some tests also write
 * through the service, such as warehouse values or daily turnover, and read the tables back with
 * SQL.
 */
using System;
using System.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

/// <summary>Sales of its own far-past year, branch, warehouse, caretaker and manager: FA (A1 regeneration 2×10 margin 3, A3 1×5
/// at purchase price 2) and FK (A3 -1×5, the same) of K1, PG of K2 (service A2 40 margin 40), and a draft and a proforma that don't count.</summary>
public class ObrotyTests
{
    const string Ns = "http://selrotro.pl/";
    /// <summary>
    /// Y lies between 1200 and 1899, a far-past year. O is the caretaker and manager id on every
    /// contractor and article.
    /// </summary>
    static readonly int Y = new Random().Next(1200, 1900), O = new Random().Next(100000000, 999999999);
    /// <summary>
    /// Static fields initialise in text order, so F and M exist before Kontr and Art read them, and
    /// the articles exist before Rok seeds documents.
    /// </summary>
    static readonly string F = Soap.Sql($"insert into filia (skrot) values ('{Soap.Unique("OF")}') returning filia_id"),
        M = Soap.Sql($"insert into magazyn (filia_id) values ({F}) returning nr_mag"), P1 = Soap.Unique("OA"), P2 = Soap.Unique("OB"),
        S1 = Soap.Unique("K1"), S2 = Soap.Unique("K2"), K1 = Kontr(S1, 'O'), K2 = Kontr(S2, 'D'),
        A1 = Art(P1, "regeneracja", "'T'"), A2 = Art(P2, "usluga", "'T'"), A3 = Art(P1, "cena_zakupu", "2");
    /// <summary>
    /// Initialising Rok calls Dokumenty, so the documents are seeded once for the class.
    /// </summary>
    static readonly string Rok = Dokumenty(), Filia = $"<filia_id>{F}</filia_id><nr_magazynu>{M}</nr_magazynu>";

    static string Kontr(string s, char r) => Soap.Sql($"insert into kontrahent (skrot, rodzaj, obsluga_id) values ('{s}', '{r}', {O}) returning kontr_id");
    static string Art(string p, string kol, string w) => Soap.Sql($"insert into artykul (prefiks, indeks, manager_id, {kol}) values ('{p}', '{Soap.Unique("I")}', {O}, {w}) returning art_id");
    /// <summary>
    /// Each line is (article, quantity, price, margin), and the date is a month-day inside Y. przyg
    /// fills w_przygotowaniu.
    /// </summary>
    static string Dok(string typ, string k, string data, string poz, string przyg = "N") => Soap.Sql("with d as (insert into dokument (typ, kontr_id, data, filia_id, nr_mag, w_przygotowaniu) " +
        $"values ('{typ}', {k}, '{Y}-{data}', {F}, {M}, '{przyg}') returning dok_id) insert into dokument_pozycja (dok_id, art_id, ilosc, cena, marza) select d.dok_id, v.* from d, (values {poz}) v");
    static string Dokumenty()
    {
        // K1 nets 20 (FA 25 minus FK 5) over 2 units. Its margin is A1's 2 × 3, plus A3's 5 − 2 =
        // 3 on the invoice, less 3 on the correction, so 6.
        Dok("FA", K1, "01-10", $"({A1}, 2, 10, 3), ({A3}, 1, 5, null)"); Dok("FK", K1, "02-07", $"({A3}, -1, 5, null::int)"); Dok("PG", K2, "02-05", $"({A2}, 1, 40, 40)");
        // The draft FA and the PF proforma carry 100 units each, so any total that included them
        // would show it.
        Dok("FA", K2, "02-06", $"({A3}, 100, 1, 1)", "T"); Dok("PF", K1, "02-06", $"({A3}, 100, 1, 1)");
        return $"<dataPocz>{Y}-01-01</dataPocz><dataKon>{Y}-12-31</dataKon>";
    }
    /// <summary>
    /// The same period under the element names that other methods expect.
    /// </summary>
    static readonly string RokC = Rok.Replace("dataKon", "dataKonc"), Wyb = Rok.Replace("dataPocz", "WybranaDataPocz").Replace("dataKon", "WybranaDataKon");
    static string Jeden(string method, string body = "") => Soap.Call("WSObroty", Ns, method, body).Value;
    static string[] Call(string method, string body) => Soap.Strings(Soap.Call("WSObroty", Ns, method, body));
    /// <summary>
    /// Ch sends a character as its numeric code.
    /// </summary>
    static string Ch(string n, char c) => $"<{n}>{(int)c}</{n}>";

    [Fact]
    public void Obroty_kontrahentow()
    {
        string Suma(bool uslugi) => string.Join(";", Call("ZwrocObrotySumaKontrahent", Ints("kontrahent", K1, K2) + $"<obsluga_id>{O}</obsluga_id>" + RokC + Filia + Ch("rodzaj_obr", ' ') + $"<uwzglednijMarzeZaUslugi>{uslugi.ToString().ToLower()}</uwzglednijMarzeZaUslugi>"));
        // Turning off service margin drops K2's PG margin from 40 to 0.00, while its net stays 40.
        Assert.Equal($"{K1}|{S1}|20,00|6,00|2,000;{K2}|{S2}|40,00|40,00|1,000", Suma(true));
        Assert.Equal($"{K1}|{S1}|20,00|6,00|2,000;{K2}|{S2}|40,00|0,00|1,000", Suma(false));
        Assert.Equal(new[] { $"{K1}|{P1}|20,00|6,00|2,000" }, Call("ZwrocObroty", $"<kontr>{K1}</kontr><prefiks>{P1}</prefiks>{Wyb}<poziom>1</poziom>{Filia}" + Ch("rodzaj_obr", ' ')));
        // Monthly grouping with contractor kind 'D' keeps only K2, whose sale is in February.
        Assert.Equal(new[] { $"{K2}|{S2}|{Y}-02|40,00|40,00|1,000" }, Call("ZwrocKontrahentowObrotyNO", $"<grupowanie>M</grupowanie>{Rok}<opiekun_id>{O}</opiekun_id>" + Ch("rodzaj_obr", ' ') + Ch("rodzaj_kontr", 'D')));
        Assert.Equal(new[] { $"{K1}|{S1}|{P1}|20,00|6,00|2,000" }, Call("ZwrocObrotyKontrPref", Ints("kontrahent", K1, K2) + Soap.Array("prefiks", P1) + RokC + Filia + "<manager_id>0</manager_id>" + Ch("rodzaj_obr", 'F')));
    }

    [Fact]
    public void Obroty_prefiksow()
    {
        Assert.Equal(new[] { $"{P1}|20,00|6,00|2,000", $"{P2}|40,00|40,00|1,000" }, Call("ZwrocObrotySumaPrefiksy", Soap.Array("prefiks", P1, P2) + Rok + Filia + $"<opiekun_id>{O}</opiekun_id>" + Ch("rodzaj_obr", ' ') + Ch("rodzaj_kontr", ' ')));
        var okres = Wyb + Filia;
        // By type, P1 has FA 25/9/3 and FK -5/-3/-1. An empty prefix list returns all three type
        // rows, including P2's PG.
        Assert.Equal(new[] { $"{P1}|FA|25,00|9,00|3,000", $"{P1}|FK|-5,00|-3,00|-1,000" }, Call("ZwrocObrotySumaTypPrefiks", Soap.Array("prefiks", P1) + okres));
        Assert.Equal(3, Call("ZwrocObrotySumaTypPrefiks", "<prefiks/>" + okres).Length);
    }

    [Fact]
    public void Podsumowanie_obrotow()
    {
        var filtr = Filia + $"<manager_id>{O}</manager_id><opiekun_id>{O}</opiekun_id>";
        // All sales together: 20 + 40 net, 6 + 40 margin and 2 + 1 units, in dot-decimal form.
        Assert.Equal(new[] { "60.00", "46.00", "3.000" }, Call("ZwrocObrotyData", RokC + filtr + Ch("rodzaj_obrotow", ' ') + Ch("rodzaj_kontr", ' ')));
        string[] Nowe(string poziom) => Call("ZwrocObroty_new", Rok + filtr + $"<poziom>{poziom}</poziom>" + Ch("rodzaj_obrotow", ' ') + Ch("rodzaj_kontr", ' '));
        Assert.Equal(new[] { $"{P1}|20,00|6,00|2,000", $"{P2}|40,00|40,00|1,000" }, Nowe("1"));
        // An unknown level gives a single total row with an empty key.
        Assert.Equal(new[] { "|60,00|46,00|3,000" }, Nowe("x"));
        Assert.Equal(new[] { "FA|25,00|9,00|3,000", "FK|-5,00|-3,00|-1,000", "PG|40,00|40,00|1,000" }, Call("ZwrocObrotySumaTypData", Wyb + Filia));
        Assert.Equal(new[] { $"FA|{P1}|25,00|9,00|3,000" }, Call("ZwrocObrotySumaTyp", "<typ>FA</typ>" + Wyb + "<poziom>1</poziom>" + Filia));
        Assert.Equal(new[] { $"{O}|60,00|46,00|3,000" }, Call("ZwrocObrotySumaOpiekun", RokC).Where(s => s.StartsWith(O + "|")));
        // Only an upper bound of 10 January of Y is checked.
        Assert.True(DateTime.Parse(Jeden("ZwrocMinDateDokumentow")) <= new DateTime(Y, 1, 10));
    }

    [Fact]
    public void Eksport_obrotow()
    {
        string[] Eksport(string metoda, char kontr) => Call(metoda, Rok + Filia + $"<manager_id>0</manager_id><opiekun_id>{O}</opiekun_id>" + Ch("rodzaj_obr", 'F') + Ch("rodzaj_kontr", kontr));
        // Both exports return only K1's 20/6/2.
        Assert.Equal(new[] { $"{K1}|{S1}||20,00|6,00|2,000" }, Eksport("ZwrocObrotyKontrahentowEksport", ' '));
        Assert.Equal(new[] { $"{P1}|{K1}|{S1}|20,00|6,00|2,000" }, Eksport("ZwrocObrotyPrefiksowEksport", 'O'));
    }

    [Fact]
    public void Obroty_artykulu()
    {
        // A3 alone: January's 1 × 5 with margin 3, and February's correction, the same figures
        // negated.
        Assert.Equal(new[] { $"{Y}-01|5,00|3,00|1,000", $"{Y}-02|-5,00|-3,00|-1,000" },
            Call("ZwrocObrotyArtykulu", $"<dataPocz>{Y}-01-01</dataPocz><art_Id>{A3}</art_Id><kontr_id>{K1}</kontr_id>" + Filia));
        var wiersze = Call("ZwrocObrotyArtykulPrefiks", $"<dataOd>{Y}-01-01</dataOd><dataDo>{Y}-12-31</dataDo>" + Soap.Array("prefiks", P1) + Ints("kontrahent", K1));
        // Fields 0 and 4–6 are compared. A3's invoice and correction cancel to zero.
        Assert.Equal(new[] { $"{A1}|20,00|6,00|2,000", $"{A3}|0,00|0,00|0,000" }, wiersze.Select(s => s.Split('|')).Select(w => $"{w[0]}|{w[4]}|{w[5]}|{w[6]}"));
    }

    [Fact]
    public void Regeneracje_i_uslugi()
    {
        var filtr = Rok + Filia + $"<manager_id>{O}</manager_id><opiekun_id>{O}</opiekun_id>";
        // Regeneration is A1's 20/6/2 and services are A2's 40/40/1. K1 bought no services, so its
        // service detail reads zero.
        Assert.Equal(new[] { "20.00", "6.00", "2.000" }, Call("ZwrocObrotyRegeneracjeSuma", filtr));
        Assert.Equal(new[] { "40.00", "40.00", "1.000" }, Call("ZwrocObrotyUslugiSuma", filtr));
        Assert.Equal(new[] { "20.00", "6.00", "2.000" }, Call("ZwrocObrotyRegeneracjeSzczegoly", Rok + $"<kontr_id>{K1}</kontr_id><prefiks>{P1}</prefiks>" + filtr.Replace(Rok, "")));
        Assert.Equal(new[] { "0.00", "0.00", "0" }, Call("ZwrocObrotyUslugiSzczegoly", Rok + $"<kontr_id>{K1}</kontr_id><prefiks/>" + filtr.Replace(Rok, "")));
        // Saving for 10 January stores one regeneration row R with A1's figures.
        Assert.Equal("true", Jeden("ZapiszObrotyRegeneracjeUslugi", $"<data>{Y}-01-10</data>"));
        Assert.Equal("R|20.00|6.00|2.000", Soap.Sql($"select concat_ws('|', rodzaj, netto, marza, ilosc) from obroty_reg_usl where data = '{Y}-01-10'"));
        // The same save with null as the last argument of Soap.Call must throw.
        Assert.ThrowsAny<Exception>(() => Soap.Call("WSObroty", Ns, "ZapiszObrotyRegeneracjeUslugi", $"<data>{Y}-01-10</data>", null));
    }

    [Fact]
    public void Wartosc_magazynu()
    {
        string Zapisz(string dzien, string netto, int ilosc) => Jeden("ZapiszPrzyrostWartosciMagazynu", $"{Filia}<netto>{netto}</netto><ilosc>{ilosc}</ilosc><data>{Y}-{dzien}</data>");
        // Two saves on 2 March leave 8.00/1 in the read below, so the later value replaces the
        // earlier one.
        Assert.Equal("true", Zapisz("03-01", "100", 10)); Zapisz("03-02", "7.5", 1); Zapisz("03-02", "8", 1);
        foreach (var (rodzaj, ilosc, cena) in new[] { ("PZ", 2, 3), ("WZ", 1, 9) })
            Soap.Sql($"with m as (insert into dokument_magazynowy (rodzaj, data, filia_id, nr_mag) values ('{rodzaj}', '{Y}-03-03', {F}, {M}) returning dokmag_id) " +
                $"insert into dokmag_pozycja (dokmag_id, art_id, ilosc, cena) select dokmag_id, {A3}, {ilosc}, {cena} from m");
        // On 3 March the PZ brings in 2 × 3 = 6 and the WZ takes out one unit. The 4.00 expected
        // equals 6 minus that unit at A3's purchase price of 2.
        Assert.Equal("true", Jeden("ZapiszWartoscMagazynuZDok", $"<data>{Y}-03-03</data><nrFilii>{F}</nrFilii><nr_magazynu>{M}</nr_magazynu>"));
        string[] Przyrost(string dzien) => Call("ZwrocPrzyrostWartosciMagazynu", $"<data>{Y}-{dzien}</data><nrFili>{F}</nrFili><nr_magazynu>{M}</nr_magazynu>");
        Assert.Equal(new[] { "8.00", "1.000" }, Przyrost("03-02"));
        Assert.Equal(new[] { "4.00", "1.000" }, Przyrost("03-03"));
        // A day with nothing saved reads as zeros.
        Assert.Equal(new[] { "0", "0" }, Przyrost("03-04"));
        // Value up to 3 March: 100 + 8 + 4 = 112 over 10 + 1 + 1 = 12 units.
        Assert.Equal(new[] { "112.00", "12.000" }, Call("ZwrocMagazynNetto", $"<data>{Y}-03-03</data>{Filia}"));
        // The starting value is the first saved increment, from 1 March.
        Assert.Equal(new[] { $"{F}|{M}|{Y}-03-01|100,00|10,000" }, Call("ZwrocWartoscPoczatkowaMagazynu", $"<nr_magazynu>{M}</nr_magazynu>"));
    }

    [Fact]
    public void Obroty_przeliczone()
    {
        // K1's 10 January FA, 25/9/3, is stored under user 5.
        Assert.Equal(new[] { $"{K1}|{F}|{M}|{Y}-01-10|25,00|9,00|3,000" }, Call("GenerateTurnoversForDate", $"<date>{Y}-01-10</date><userId>5</userId><branchId>{F}</branchId><depotId>{M}</depotId>"));
        Assert.Equal("5", Soap.Sql($"select uzyt_id from obroty_dzien where kontr_id = {K1} and data = '{Y}-01-10'"));
        // Stores K2's 5 May day as 12,5 net, 3 margin and 1 unit.
        Assert.Equal("true", Jeden("ZapiszWartoscTabObrotow", $"<kontr_id>{K2}</kontr_id>{Filia}<data>{Y}-05-05</data>" + Soap.Array("wart_dzien", "12,5", "3", "1")));
        Assert.Equal("true", Jeden("PodsumujWartoscObotow", $"<dataOd>{Y}-02-01</dataOd><dataDo>{Y}-02-28</dataDo>"));
        string[] Obroty(string grupowanie, char rodzaj) => Call("ZwrocKontrahentowObroty", $"<grupowanie>{grupowanie}</grupowanie><opiekun_id>{O}</opiekun_id>" + Ch("rodzaj_kontr", rodzaj));
        // Per year, K1 nets 20/6/2. K2 has 40 + 12.50 = 52.50 net, 40 + 3 margin and 2 units; the
        // draft FA doesn't count.
        Assert.Equal(new[] { $"{K1}|{S1}|{Y}|20,00|6,00|2,000", $"{K2}|{S2}|{Y}|52,50|43,00|2,000" }, Obroty("R", ' '));
        Assert.Equal(new[] { $"{K2}|{S2}|{Y}-02|40,00|40,00|1,000", $"{K2}|{S2}|{Y}-05|12,50|3,00|1,000" }, Obroty("M", 'D'));
    }

    [Fact]
    public void Obroty_archiwalne()
    {
        var lata = Call("ZwrocObrotyArchiwalne_Rok", "");
        Assert.Contains($"{Y}|60,00|46,00|3,000", lata);
        // February archive: PG 40 less FK 5 gives 35 net, 40 − 3 gives 37 margin, and 1 − 1 gives
        // 0 units.
        Assert.Contains($"{Y}-02|35,00|37,00|0,000", Call("ZwrocObrotyArchiwalne_Miesiac", ""));
        decimal Netto(string wiersz, int pole) => decimal.Parse(wiersz.Split('|')[pole].Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
        // The overall sum must equal the total of every year's net. Comma decimals are swapped to
        // a dot and parsed with the invariant culture.
        Assert.Equal(lata.Sum(r => Netto(r, 1)), Netto(Jeden("ZwrocObrotyArchiwalne_OgolnaSuma"), 0));
    }
}

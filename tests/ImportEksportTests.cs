/*
 * Round-trips WSImportEksport's table export, dictionaries and bulk imports against the database.
 * Import methods take pipe-separated rows whose columns are named by the "pola" array. They return
 * the rows they could not apply, so an empty list means everything was written. After each import,
 * the test reads the affected tables directly through Sql to check what was stored.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class ImportEksportTests
{
    const string Service = "WSImportEksport", Ns = "http://selrotro.pl/";

    static XElement Call(string method, string body = "") => Soap.Call(Service, Ns, method, body);
    static string[] Lista(string method, string body = "") => Soap.Strings(Call(method, body));
    static string Arr(string name, params string[] items) => Soap.Array(name, items);
    /// <summary>
    /// Formats the flag as lowercase "true"/"false", as an xs:boolean element needs.
    /// </summary>
    static string Odwr(bool o) => $"<slownikOdwrocony>{o.ToString().ToLower()}</slownikOdwrocony>";

    /// <summary>
    /// Creates a unique prefix with articles A, B and C. The tests refer to them as prefix.index.
    /// </summary>
    static string Prefiks()
    {
        var p = Soap.Unique("IE");
        Sql($"insert into prefiks (prefiks) values ('{p}'); insert into artykul (prefiks, indeks) values ('{p}', 'A'), ('{p}', 'B'), ('{p}', 'C')");
        return p;
    }

    [Fact]
    public void TableIsExportedWithGivenColumnsAndCondition()
    {
        var p = Prefiks();
        // The condition is sent inside XML, so <> has to be escaped as &lt;&gt;. Only A and B
        // match, and they are sorted because the export order is not asserted.
        var rows = Soap.Rows(Call("ZwrocDaneDoExportu", $"<tabela>artykul</tabela><kolumny>indeks, prefiks</kolumny><warunek>prefiks = '{p}' and indeks &lt;&gt; 'C'</warunek>"));
        Assert.Equal("A,B", string.Join(",", rows.Select(r => r["indeks"]).Order()));
    }

    [Fact]
    public void DictionariesAreReturnedStraightAndReversed()
    {
        var s = Soap.Unique("IE");
        var id = Sql($"insert into kontrahent (skrot) values ('{s}') returning kontr_id");
        // The reversed contractor dictionary yields "skrot|id".
        Assert.Contains($"{s}|{id}", Lista("DajSlownikKontrahentow", Odwr(true)));
        Sql($"insert into gtu_definicja (rodzaj, kod, opis) values ('A', '{s}', 'opis')");
        // The straight GTU dictionary yields "kod|opis".
        Assert.Contains($"{s}|opis", Lista("DajSlownikGtuArtykul", Odwr(false)));
    }

    [Fact]
    public void ArticlesAndStockAreImportedAndUpdatedFromNamedFields()
    {
        var p = Prefiks();
        // The third row names an unknown prefix and is the only one returned as an error. N2 is
        // sent with an empty name.
        var bledy = Lista("ImportArtykulow", Arr("pola", "prefiks", "indeks", "nazwa", "cena_zbytu") + Arr("typy") + Arr("listaArtykulow", $"{p}|N1|Nowy 1|10.5", $"{p}|N2||2", "ZZnieznany|N3|Zły|1") + "<nadpiszIstniejace>false</nadpiszIstniejace><uzytId>5</uzytId>");
        Assert.Single(bledy, b => b.StartsWith("ZZnieznany|N3"));
        Lista("AktualizacjaArtykulow", Arr("pola", "prefiks", "indeks", "nazwa") + Arr("typy") + Arr("listaArt", $"{p}|N2|Zmieniony") + "<uzyt_id>6</uzyt_id><filiaId>0</filiaId>");
        // The import stores the user in uzyt_id (5 for N1). The update writes its user to zmienil,
        // so N2 reads 6 after coalesce. Prices come back with two decimals: 10.5 → 10.50 and 2 →
        // 2.00.
        Assert.Equal("Nowy 1|10.50|5,Zmieniony|2.00|6", string.Join(",", Sql($"select string_agg(nazwa || '|' || cena_zbytu || '|' || coalesce(zmienil, uzyt_id), ',' order by indeks) from artykul where prefiks = '{p}' and indeks like 'N%'")));
        var mag = Sql("insert into magazyn (nazwa) values ('IE') returning nr_mag");
        Assert.Empty(Lista("AktualizacjaMagazynu", Arr("pola", "prefiks", "indeks", "stan_min") + Arr("typy") + Arr("dane", $"{p}|N1|3", $"{p}|N2|4") + $"<nrMagazynu>{mag}</nrMagazynu><uzyt_id>5</uzyt_id>"));
        // The two stock minimums sum to 3 + 4 = 7.000 in the new depot.
        Assert.Equal("7.000", Sql($"select sum(stan_min) from stan_magazynowy where nr_mag = {mag}"));
        var n = Call("InsertArticlesNumber", $"<artykulyZNumerami><ArtykulDodatkowyNumer><Prefiks>{p}</Prefiks><Indeks>N1</Indeks><Numer>X1</Numer></ArtykulDodatkowyNumer>" +
            $"<ArtykulDodatkowyNumer><Prefiks>{p}</Prefiks><Indeks>N2</Indeks><Numer>X2</Numer></ArtykulDodatkowyNumer></artykulyZNumerami><rodzaj>2</rodzaj>");
        // The service returns the number of extra numbers stored, here 2.
        Assert.Equal("2", n.Value);
    }

    [Fact]
    public void ContractorsAndDiscountGroupsAreImportedAndUpdatedWithHistory()
    {
        string a = Soap.Unique("IE"), b = Soap.Unique("IE");
        Assert.Empty(Lista("ImportKontrahentow", Arr("pola", "skrot", "nazwa", "nip") + Arr("typy") + Arr("listaKontrahentow", $"{a}|Firma A|111", $"{b}|Firma B|") + "<nadpiszIstniejace>false</nadpiszIstniejace><uzytId>5</uzytId>"));
        // The update finds the row by the key column named in nazwaKlucza, here skrot.
        Assert.Empty(Lista("AktualizacjaKontrahentow", Arr("pola", "skrot", "nazwa") + Arr("typy") + Arr("listaKontr", $"{b}|Firma B2") + "<uzyt_id>6</uzyt_id><nazwaKlucza>skrot</nazwaKlucza>"));
        Assert.Equal("Firma B2", Sql($"select nazwa from kontrahent where skrot = '{b}'"));
        // A random id in a high range avoids collisions with existing discount groups.
        var g = System.Random.Shared.Next(100000, 999999999);
        // With nadpiszIstniejace set to true, the group is written even if the id already exists.
        Assert.Empty(Lista("ImportGrupRabatowych", Arr("listaGrupRabatowych", $"{g}|Grupa {g}") + "<nadpiszIstniejace>true</nadpiszIstniejace><uzytId>5</uzytId>"));
        Assert.Equal($"Grupa {g}", Sql($"select nazwa from baza_rabatowa where baza = {g}"));
    }

    [Fact]
    public void SubstitutesAreImportedByIndexAndOeNumberAndExported()
    {
        var p = Prefiks();
        // Entries are "prefix.index|prefix.index|type". Only the pair whose prefix does not exist
        // comes back.
        Assert.Equal(new[] { "XX.nieznany|A" }, Lista("ImportZamiennikow_PrefiksIndeks", Arr("lista", $"{p}.A|{p}.B|1", "XX.nieznany|A")));
        // B and C share one OE number, so they become substitutes of each other.
        Assert.Empty(Lista("ImportZamiennikow_NumeryOE", Arr("lista", $"{p}.B|OE-{p}", $"{p}.C|OE-{p}")));
        var rows = Soap.Rows(Call("EksportZamiennikow")).Where(r => r["prefiks"] == p).Select(r => $"{r["indeks"]}{r["zam_indeks"]}{r["typ"]}");
        // The index pair gives only A→B with type 1. The shared OE number gives B→C and C→B with
        // type 0.
        Assert.Equal("AB1,BC0,CB0", string.Join(",", rows));
    }

    [Fact]
    public void SpecialPricesAreImportedForEachContractorAndRemoved()
    {
        var p = Prefiks();
        var k = Enumerable.Range(0, 2).Select(_ => Sql($"insert into kontrahent (skrot) values ('{Soap.Unique("IE")}') returning kontr_id")).ToArray();
        var kontr = $"<listaKontr>{string.Concat(k.Select(x => $"<int>{x}</int>"))}</listaKontr>";
        // The price list is applied to every contractor in listaKontr. "12,50" uses a decimal
        // comma, and Z is returned because no such article exists.
        Assert.Equal(new[] { $"{p}.Z|1" }, Lista("ImportCenSpecjalnych", Arr("lista", $"{p}.A|12,50", $"{p}.B|7", $"{p}.Z|1") + kontr +
            "<dataOd>2025-01-01T00:00:00</dataOd><dataDo>2025-12-31T00:00:00</dataDo><profi_auto>true</profi_auto>"));
        // Two prices for two contractors make 4 rows. The sum (12.5 + 7) × 2 = 39, halved, gives
        // 19.50.
        Assert.Equal("4|19.50", Sql($"select count(*) || '|' || (sum(cena) / 2)::numeric(9,2) from cena_specjalna where profi_auto and kontr_id in ({string.Join(",", k)})"));
        // The same id list is reused, renamed to the parameter name that UsunCenySpecjalne
        // expects.
        Assert.Equal("true", Call("UsunCenySpecjalne", kontr.Replace("listaKontr", "lista_kontr")).Value);
        Assert.Equal("0", Sql($"select count(*) from cena_specjalna where kontr_id in ({string.Join(",", k)})"));
    }

    [Fact]
    public void ContractorDataIsFoundByShortNameAndId()
    {
        string a = Soap.Unique("IE"), b = Soap.Unique("IE");
        var id = Sql($"insert into kontrahent (skrot, nazwa, kod, miejscowosc, telefon) values ('{a}', 'Firma', '00-001', 'Warszawa', '123'), ('{b}', 'Druga', null, null, null) returning kontr_id");
        // "brak" matches no contractor, so only two rows return.
        Assert.Equal(2, Lista("ZwrocDaneKontrahentaWgSkrotu", Arr("skroty", a, b, "brak")).Length);
        // The answer is one pipe-joined line. Empty fields stay in place, and PL appears although
        // no country was inserted.
        Assert.Equal("Firma|||00-001|Warszawa|PL|123|", Call("ZwrocDaneTeleadresowe", $"<kontrId>{id}</kontrId>").Value);
        Assert.Null(Soap.Call(Service, Ns, "ZwrocDaneTeleadresowe", $"<kontrId>{id}</kontrId>", null) ?? Soap.Call(Service, Ns, "ZwrocDaneKontrahentaWgSkrotu", Arr("skroty", a), null));
    }

    [Fact]
    public void LocationsAreImportedAndExported()
    {
        var p = Prefiks();
        var mag = Sql("insert into magazyn (nazwa) values ('IE') returning nr_mag");
        // A row with no quantity is accepted. Only the row for the missing article Z is rejected.
        Assert.Equal(new[] { $"{p}.Z|L1" }, Lista("ImportLokalizacji", Arr("lista", $"{p}.A|L1|5", $"{p}.B|L1", $"{p}.A|L2|3", $"{p}.Z|L1") + $"<nr_magazynu>{mag}</nr_magazynu><userId>5</userId>"));
        // The export lists each article and location with a three-decimal quantity. B, imported
        // without one, shows 0.000.
        Assert.Equal(new[] { $"{p}.A|L1|5.000", $"{p}.A|L2|3.000", $"{p}.B|L1|0.000" }, Lista("EksportLokalizacji", $"<nr_magazynu>{mag}</nr_magazynu>"));
    }
}

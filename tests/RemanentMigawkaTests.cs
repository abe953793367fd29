/*
 * Tests preparing, browsing, locking, scanning and importing a market inventory snapshot in
 * WSRemanent. Dane creates a warehouse with three articles, two of them with stock and barcodes,
 * and prepares the snapshot. Ids runs a statement and returns its rows as strings. The final
 * counts and scan rows are checked with SQL.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class RemanentMigawkaTests
{
    const string Service = "WSRemanent", Ns = "http://inventory-services.example/";

    static XElement Call(string m, string b) => Soap.Call(Service, Ns, m, b);
    /// <summary>
    /// Each row's text loses its parentheses and the rows are joined in order of the first column,
    /// so single-column results split into plain ids.
    /// </summary>
    static string[] Ids(string sql) => Soap.Sql($"with x as ({sql}) select string_agg(trim(x::text, '()'), ',' order by 1) from x").Split(',');

    static (string p, string m, string a) Dane()
    {
        var p = Soap.Unique("R");
        var m = Soap.Sql($"insert into magazyn (nazwa) values ('{p}') returning nr_mag");
        var a = Ids($"insert into artykul (prefiks, indeks, nazwa) values ('{p}', 1, 'A'), ('{p}', 2, 'B'), ('{p}', 3, 'C') returning art_id");
        // Article C gets no stock, and each barcode is the prefix plus the article's index.
        Soap.Sql($"insert into stan_magazynowy (art_id, nr_mag, stan, stan_rezerwacji) values ({a[0]}, {m}, 5, 1), ({a[1]}, {m}, 3, 0); insert into kod_kreskowy values ('{p}1', {a[0]}), ('{p}2', {a[1]})");
        var b = $"<nr_magazynu>{m}</nr_magazynu><filtr>{p}</filtr><roznice_jeszcze_raz>false</roznice_jeszcze_raz><uzyt_id>1</uzyt_id><filia_id>0</filia_id><art_id_src>0</art_id_src><zerowanie>false</zerowanie><tylko_niezerowe>true</tylko_niezerowe>";
        // Only the two articles with stock enter the snapshot. A repeated preparation returns an
        // empty value.
        Assert.Equal(new[] { $"{p}.1|5,000", $"{p}.2|3,000", "" }, Soap.Strings(Call("PrzygotujDaneDoMigawkiRyn", b)).Append(Call("PrzygotujDaneDoMigawkiRyn", b).Value));
        return (p, m, a[0]);
    }

    [Fact]
    public void SnapshotIsPreparedBrowsedAndLocked()
    {
        var (p, m, a) = Dane();
        var r = Soap.Respond(Service, Ns, "ZaladujSnapshotRyn", $"<sort>indeks</sort><wartosc_sortu/><rs_id>0</rs_id><rozmiar>1</rozmiar><filia_id>0</filia_id><nr_magazynu>{m}</nr_magazynu><ostatnia>false</ostatnia><tryb>0</tryb><filtrMig/><filtrData>0001-01-01T00:00:00</filtrData><tylko_niezerowe>false</tylko_niezerowe><dol_gora>false</dol_gora><filtr>{p}</filtr>");
        Assert.Matches($@"^\d+\|{p}\.1\|A\|5,000\|\|\|\|\|N\|1,000 1", string.Join(" ", r.Elements().Select(e => e.Value)));
        var id = Ids($"insert into uzytkownik (login) values ('{p}'), ('{p}x') returning uzyt_id");
        // The same user locks twice with empty results. The second user is refused with the first
        // user's login, which is p.
        Assert.Equal(new[] { "", "", p }, new[] { id[0], id[0], id[1] }.Select(i => Call("ZablokujArtykulWMigawceRyn", $"<nr_magazynu>{m}</nr_magazynu><art_id>{a}</art_id><uzyt_id>{i}</uzyt_id>").Value));
    }

    [Fact]
    public void ArticlesAreScannedImportedListedAndScansRemoved()
    {
        var (p, m, a) = Dane();
        var w = $"<nr_magazynu>{m}</nr_magazynu>";
        // Codes p1 of the article itself are accepted. p2 belongs to another article, and p0
        // matches no barcode, so each gets its own message.
        Assert.Equal(new[] { "", "", "Obcy kod", "Nieznany kod" }, new[] { (1, 2), (1, 3), (2, 1), (0, 1) }.Select(k => Call("ZeskanujArtykulRyn", $"<art_id>{a}</art_id>{w}<kod>{p}{k.Item1}</kod><ilosc>{k.Item2}</ilosc><uzyt_id>1</uzyt_id><filia_id>0</filia_id>").Value));
        // The unmatched line x|1 comes back; p.2 is set to 7.
        Assert.Equal(new[] { "x|1" }, Soap.Strings(Call("ImportujStanyRyn", Soap.Array("lista", $"{p}.2|7", "x|1") + $"<uzyt_id>1</uzyt_id>{w}")));
        var rs = Soap.Sql($"select rs_id from remanent_snapshot where art_id = {a}");
        var s = Soap.Rows(Call("ZaladujListeZeskanowanychRyn", $"<rs_id>{rs}</rs_id>"));
        Assert.Equal(new[] { "2.000", "3.000" }, s.Select(x => x["ilosc"]));
        Assert.Equal("true", Call("UsunPozycjeSkanRyn", $"<rskan_id>{s[0]["rskan_id"]}</rskan_id><art_id>{a}</art_id>{w}<stan_docelowy>3</stan_docelowy><uzyt_id>1</uzyt_id>").Value);
        // After removing the scan of 2, a1 holds 3 and a2 holds the imported 7. One scan remains,
        // and the two rejected codes are recorded as errors.
        Assert.Equal("3.000,7.000 1 2", Soap.Sql($"select concat_ws(' ', string_agg(policzono::text, ',' order by art_id), (select count(*) from remanent_skan where rs_id = {rs}), (select count(*) from remanent_bledny_kod where nr_mag = {m})) from remanent_snapshot where nr_mag = {m}"));
    }
}

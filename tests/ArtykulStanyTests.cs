/*
 * Checks WSArtykul operations on barcodes, photo folders, storage locations, MP stock, lost sales,
 * orders and new-article flags. Each test seeds rows with SQL under a unique prefix, calls the
 * service through Soap, and compares either the replies or the resulting table contents. The photo
 * test also inspects the folders created under the temp directory.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class ArtykulStanyTests
{
    const string Service = "WSArtykul", Ns = "http://services.example/";

    static XElement Call(string method, string body = "") => Soap.Call(Service, Ns, method, body);
    static string Value(string method, string body = "") => Call(method, body).Value;
    /// <summary>
    /// Reads one namespaced child field from every element of a list reply.
    /// </summary>
    static string[] Pole(XElement lista, string pole) => lista.Elements().Select(e => e.Element(XName.Get(pole, Ns)).Value).ToArray();
    static int Art(string prefiks, string indeks) => Id($"insert into artykul (prefiks, indeks, nazwa) values ('{prefiks}', '{indeks}', 'Art {indeks}') returning art_id");

    [Fact]
    public void BarcodesAreNumberedSavedListedAndImported()
    {
        var p = Soap.Unique("K");
        Soap.Sql($"insert into prefiks (prefiks) values ('{p}')");
        int a = Art(p, "1"), b = Art(p, "2"), c = Art(p, "3");
        // Numbers for a known prefix count up from 1 across calls, while a prefix missing from the
        // prefiks table gives 0.
        Assert.Equal(new[] { "1", "2", "0" }, new[] { p, p, p + "X" }.Select(x => Value("ZwrocNumerKoduKreskowego", $"<prefiks>{x}</prefiks>")));
        string Kod(int art) => Value("ZapiszEdytujKodKreskowy", $"<kod>{p}A</kod><art_id>{art}</art_id><zapisz>true</zapisz><typ>EAN</typ>");
        // A code already owned by another article is refused.
        Assert.Equal(new[] { "true", "false" }, new[] { Kod(a), Kod(b) });
        // With overwrite on, b ends up with B and C, while A stays with article a, as the final
        // listing shows.
        Call("ZapiszKodKreskowyUniv", $"<art_id>{b}</art_id>{Soap.Array("listaKodow", p + "B|EAN", p + "C", p + "A")}<czyNadpisacKodyKreskowe>true</czyNadpisacKodyKreskowe>");
        // Import rows have the form "prefix.index|code"; the reply lists only rejected rows in
        // input order, here the missing article .9 and code B, which b already holds.
        Assert.Equal(new[] { $"{p}.9|{p}E", $"{p}.1|{p}B" }, Soap.Strings(Call("ZapiszListeKodowImport", Soap.Array("listaKodow", $"{p}.3|{p}D", $"{p}.9|{p}E", $"{p}.1|{p}B"))));
        Assert.Equal(new[] { p + "A|EAN", p + "B|EAN", p + "C|", p + "D|" }, new[] { a, b, c }.SelectMany(i => Soap.Strings(Call("ZwrocListeKodowKreskowych", $"<art_id>{i}</art_id>"))));
    }

    [Fact]
    public void PhotoPathIsStoredAndEachListedPrefixGetsItsFolder()
    {
        string p = Soap.Unique("Z"), dir = Path.Combine(Path.GetTempPath(), p);
        Soap.Sql($"insert into prefiks (prefiks) values ('{p}A'), ('{p}B')");
        // p + "X" is not a seeded prefix and is expected to get no folder.
        Call("ZapiszSciezkiISynchronizuj", $"<iSciezka>{dir}</iSciezka><iPrefiksy>{p}A;{p}B;{p}X</iPrefiksy>");
        Assert.Equal(dir, Soap.Sql("select wartosc from ustawienia where nazwa = 'sciezka_zdjec'"));
        // Each path is the stored root, then '/', then the prefix.
        Assert.Equal(new[] { $"{p}A|{dir}/{p}A", $"{p}B|{dir}/{p}B" }, Soap.Strings(Call("ZwrocSciezkiZdjecDoPrefiksow")).Where(s => s.StartsWith(p)));
        Assert.Equal(new[] { p + "A", p + "B" }, Directory.GetDirectories(dir).Select(Path.GetFileName).Order());
    }

    [Fact]
    public void ArticlesAreSetOnLocationsListedZeroedAndTakenOff()
    {
        var p = Soap.Unique("L");
        int mag = Id($"insert into magazyn (nazwa) values ('{p}') returning nr_mag"), a = Art(p, "1"), b = Art(p, "2");
        Soap.Sql($"insert into stan_magazynowy values ({a}, {mag}, 5), ({b}, {mag}, 0)");
        // Here b is set on A; the next call moves it to B.
        Call("UstawLokalizacjeArtykulow", $"<lokacja>{p}A</lokacja><nr_magazynu>{mag}</nr_magazynu>{Ints("artykuly_id", a, b)}");
        Call("UstawLokalizacjeArtykulow", $"<lokacja>{p}B</lokacja><nr_magazynu>{mag}</nr_magazynu>{Ints("artykuly_id", b)}");
        Assert.Equal(new[] { p + "A", p + "B" }, Pole(Call("ZwrocLokalizacjeArtykulow", Ints("artykuly_id", a, b) + $"<nr_magazynu>{mag}</nr_magazynu>"), "Location"));
        var lok = Soap.Sql($"select lok_id from lokalizacja where nazwa = '{p}A'");
        // Every requested location id yields one message line, and the unknown -1 gets its own
        // line instead of failing the call.
        Assert.Equal(new[] { $"Lokalizacja {p}A: zdjęte artykuły z zerowym stanem: 1", "Brak lokalizacji -1" },
            Soap.Strings(Call("RemoveAllArticlesWithZeroLication", Ints("locationID", lok, -1) + "<userID>7</userID>")));
    }

    [Fact]
    public void MpStockIsSetPerArticleAndRecomputedFromMpWarehouses()
    {
        var p = Soap.Unique("M");
        int a = Art(p, "1"), b = Art(p, "2"), c = Art(p, "3");
        int mp = Id($"insert into magazyn (nazwa, mp) values ('{p}', 'T') returning nr_mag"), inny = Id($"insert into magazyn (nazwa) values ('{p}') returning nr_mag");
        Soap.Sql($"insert into stan_magazynowy values ({a}, {mp}, 4), ({a}, {inny}, 10), ({b}, {mp}, 2.6)");
        // Article -1 is expected to leave no stan_mp row, while c gets one even though it has no
        // stock rows.
        foreach (var (art, stan) in new[] { (a, 1), (c, 7), (-1, 7) })
            Call("AktualizujStanMP", $"<art_id>{art}</art_id><stan>{stan}</stan>");
        Assert.Equal("1,7", Soap.Sql($"select string_agg(stan::text, ',' order by art_id) from stan_mp where art_id in ({a}, {b}, {c}, -1)"));
        Assert.Equal("0", Value("AktualizujStanyMP"));
        // The recompute reads only MP warehouses: a gets 4 with warehouse inny's 10 ignored, b's
        // 2.6 is expected as 3, and c keeps 7.
        Assert.Equal("4,3,7", Soap.Sql($"select string_agg(stan::text, ',' order by art_id) from stan_mp where art_id in ({a}, {b}, {c})"));
    }

    [Fact]
    public void LostSalesAndOrdersOfAnArticleAreReadFromADate()
    {
        var p = Soap.Unique("H");
        int a = Art(p, "1"), b = Art(p, "2"), filia = Id($"insert into filia (skrot) values ('{p}') returning filia_id");
        Soap.Sql($"insert into utracona_sprzedaz (art_id, data, ilosc) values ({a}, '2024-03-01', 2), ({a}, '2024-03-31', 1.5), ({a}, '2024-04-01', 9), ({b}, '2024-03-10', 4)");
        decimal Utracona(string od, string doDnia) => decimal.Parse(Value("UtraconaSprzedaz", $"<artId>{a}</artId><dataOd>{od}T00:00:00</dataOd><dataDo>{doDnia}T00:00:00</dataDo>"), CultureInfo.InvariantCulture);
        // Both end dates count, giving 2 + 1.5 from March 1 and 31, while the April row and
        // article b are left out.
        Assert.Equal(3.5m, Utracona("2024-03-01", "2024-03-31"));
        Soap.Sql($"with z as (insert into zamowienie (filia_id, data, nr_zamowienia) values ({filia}, '2024-02-01', '{p}/1'), ({filia}, '2024-03-05', '{p}/2'), " +
            $"({filia}, '2024-03-06', '{p}/3'), (null, '2024-03-07', '{p}/4') returning zam_id, nr_zamowienia) insert into zamowienie_pozycja select zam_id, {a}, 2 from z");
        var zamowienia = Soap.Rows(Call("ZaladujZamowieniaDlaArtykulu", $"<art_id>{a}</art_id><filia_id>{filia}</filia_id><dataOd>2024-03-01</dataOd>"));
        // Only orders of the given branch dated on or after dataOd come back; the February order
        // and the one with a null branch are excluded.
        Assert.Equal(new[] { p + "/2", p + "/3" }, zamowienia.Select(r => r["nr_zamowienia"]));
    }

    [Fact]
    public void NewArticlesAreCountedAndMarkedHandled()
    {
        var p = Soap.Unique("N");
        int a = Art(p, "1"), b = Art(p, "2");
        // The count is only checked to be at least two, because other runs may leave unhandled
        // articles too.
        Assert.True(int.Parse(Value("Count new articles")) >= 2);
        Assert.Equal("true", Value("Set all new articles as handled"));
        Assert.Equal("NN", Soap.Sql($"select string_agg(nowy, '') from artykul where art_id in ({a}, {b})"));
        // Only the spaced operation name exists; the plain name is expected to fault as
        // unrecognised.
        Assert.Contains("did not recognize", Assert.Throws<Exception>(() => Call("CountNewArticles")).Message);
    }
}

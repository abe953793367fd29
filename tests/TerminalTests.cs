/*
 * Checks the terminal service's lookup and setup calls: badge login and permission checks, and
 * update packages read from a folder on disk. It also covers branch, warehouse and article lookups
 * by index or barcode, plus barcode assignment with label printing. Each test seeds its own rows
 * through SQL and compares flattened reply values.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class TerminalTests
{
    const string Service = "WSTerminal";
    static XElement Call(string method, string body = "") => Soap.Respond(Service, "http://terminal-service.example/", method, body);
    static string V(string method, string body = "") => Call(method, body).Elements().First().Value;
    static string[] S(string method, string body = "") => Soap.Strings(Call(method, body).Elements().First());
    /// <summary>
    /// Turns each child of r into its listed fields joined with '|', read in r's own namespace. A
    /// missing field joins as an empty string.
    /// </summary>
    static string[] Obj(XElement r, params string[] f) => r.Elements().Select(e => string.Join("|", f.Select(n => e.Element(XName.Get(n, r.Name.NamespaceName))?.Value))).ToArray();
    /// <summary>
    /// The bool kod != null is written into the WHERE clause, so the kod_kreskowy row is inserted
    /// only when a barcode is given. The name is always N plus the index.
    /// </summary>
    static int Art(string p, string i, string kod = null) => Id($"with a as (insert into artykul (prefiks, indeks, nazwa) values ('{p}', '{i}', 'N{i}') returning art_id), k as (insert into kod_kreskowy select '{kod}', art_id from a where {kod != null}) select art_id from a");

    [Fact]
    public void BadgeLogsInAndPermissionIsChecked()
    {
        string kod = Soap.Unique("12345"), login = Soap.Unique("T");
        int f = Id($"insert into filia (skrot) values ('{login}') returning filia_id");
        int u = Id($"insert into uzytkownik (login, imie, nazwisko, kod_kreskowy) values ('{login}', 'Jan', 'Kos', '{kod}') returning uzyt_id");
        Soap.Sql($"insert into uprawnienie_uzytkownika values ({u}, {f}, 'MAGAZYN')");
        // The badge carries the UZ prefix ahead of the stored code. An unknown code returns three
        // empty strings.
        Assert.Equal(new[] { $"{u}", "Jan Kos", login }, S("WeryfikujUzytkownika", $"<kodKreskowy>UZ{kod}</kodKreskowy>"));
        Assert.Equal(new[] { "", "", "" }, S("WeryfikujUzytkownika", "<kodKreskowy>UZ0000000000000</kodKreskowy>"));
        Assert.Equal("true", V("SprawdzUprawnienie", $"<uzyt_id>{u}</uzyt_id><kod>MAGAZYN</kod><filiaId>{f}</filiaId>"));
        Assert.Equal("false", V("SprawdzUprawnienie", $"<uzyt_id>{u}</uzyt_id><kod>CENY</kod><filiaId>{f}</filiaId>"));
    }

    [Fact]
    public void NewestVersionIsOfferedUntilTheDeviceReportsIt()
    {
        // The doubled braces leave a literal {0} in w for the later string.Format calls.
        string dir = Directory.CreateTempSubdirectory().FullName, app = Soap.Unique("A"), pc = Soap.Unique("P"), w = $"<wersjaId>{{0}}</wersjaId>";
        File.WriteAllText(dir + "/a.txt", "AB");
        File.WriteAllText(Directory.CreateDirectory(dir + "/lib").FullName + "/b.txt", "C");
        // Version 2 points at the new folder and has the later date.
        Soap.Sql($"insert into terminal_wersja (aplikacja, nr_wersji, sciezka, data_wersji) values ('{app}', '1', '/x', '2024-01-01'), ('{app}', '2', '{dir}', '2024-02-01')");
        string v = V("ZwrocOstatniaWersja", $"<aplikacja>{app}</aplikacja>");
        string Nowa() => string.Join("|", Call("SprawdzCzyJestNowaWersja", $"<nazwaUrzadzenia>{pc}</nazwaUrzadzenia><aplikacja>{app}</aplikacja>").Elements().Select(e => e.Value));
        // A device that has not reported an update is offered the newest version.
        Assert.Equal($"true|{v}", Nowa());
        // The updater package holds both files, with lib as Katalog for the nested one and an
        // empty Katalog for the root file, and Order makes the check independent of reply order.
        // Plain PobierzWersje returns only the root file.
        Assert.Equal(new[] { "a.txt|QUI=|", "b.txt|Qw==|lib" }, Obj(Call("PobierzWersjeAktualizatorPb", string.Format(w, v)).Elements().First(), "NazwaPliku", "ZawartoscPliku", "Katalog").Order());
        Assert.Equal(new[] { "a.txt|QUI=" }, Obj(Call("PobierzWersje", string.Format(w, v)).Elements().First(), "NazwaPliku", "ZawartoscPliku"));
        Call("WstawInformacjeOAktualizacji", string.Format(w, v) + $"<ip>10.0.0.1</ip><pc>{pc}</pc><zaktualizowano>T</zaktualizowano>");
        // Once this device reports version v as installed with T, that version is no longer
        // offered to it.
        Assert.Equal($"false|{v}", Nowa());
    }

    [Fact]
    public void BranchesWarehousesAndArticlesAreLookedUp()
    {
        string p = Soap.Unique("P"), kod = Soap.Unique("K");
        int f = Id($"insert into prefiks (prefiks) values ('{p}'); insert into filia (skrot) values ('{p}') returning filia_id");
        // Both warehouses are inserted together, and the test takes the second one's number as m1
        // + 1. Only the first has terminal set to T, so only it answers true below.
        int m1 = Id($"insert into magazyn (filia_id, nazwa, terminal) values ({f}, 'A', 'T'), ({f}, 'B', 'N') returning nr_mag");
        Assert.Contains($"{f}|{p}", S("ZwrocFilie"));
        Assert.Contains(p, S("ZwrocPrefiksy"));
        Assert.Equal(new[] { $"{m1}|A", $"{m1 + 1}|B" }, S("ZwrocMagazynyFilii", $"<filiaId>{f}</filiaId>"));
        Assert.Equal("true|false", string.Join("|", new[] { m1, m1 + 1 }.Select(m => V("SprawdzCzyPbZTerminalami", $"<nrMagazynu>{m}</nrMagazynu>"))));
                int a1 = Art(p, "X1", kod), a2 = Art(p, "X2");
        int mag = Id($"insert into stan_magazynowy (art_id, nr_mag, stan) values ({a1}, {m1}, 5) returning mag_id");
        int lok = Id($"with l as (insert into lokalizacja (nr_mag, nazwa) values ({m1}, 'L') returning lok_id) insert into artykul_lokalizacja select {a1}, lok_id, 2 from l returning lok_id");
        string ml = $"<lokalizacjaId>{lok}</lokalizacjaId>";
        // Both articles start with X under prefix p. X1 shows its mag_id, stock 5.000 and location
        // stock 2.000. X2 has no stock row, so its mag_id is empty and both amounts are 0.
        Assert.Equal(new[] { $"{a1}|{mag}|X1|NX1|5.000|2.000", $"{a2}||X2|NX2|0|0" }, S("ZwrocArtykulyOPoczatkuIndeksu", $"<nrMagazynu>{m1}</nrMagazynu>{ml}<prefiks>{p}</prefiks><indeks>X</indeks>"));
        // This lookup takes the barcode with an MP prefix in front.
        Assert.Equal(new[] { $"{a1}|{mag}|X1|5.000" }, Obj(Call("ZwrocPrefiksIndeksDlaKodKreskowy", $"<kodKreskowy>MP{kod}</kodKreskowy><nrMagazynu>{m1}</nrMagazynu>"), "ArtId", "MagId", "Indeks", "Stan"));
        Assert.Equal($"{a1}|{mag}|{p}|X1|NX1|5.000|2.000", V("ZwrocDaneArtykuluDlaKodKreskowy", $"<nrMAgazynu>{m1}</nrMAgazynu>{ml}<kodKreskowy>{kod}</kodKreskowy>"));
        // An unknown barcode gives an empty string.
        Assert.Equal("", V("ZwrocDaneArtykuluDlaKodKreskowy", $"<nrMAgazynu>{m1}</nrMAgazynu>{ml}<kodKreskowy>Z{kod}</kodKreskowy>"));
    }

    [Fact]
    public void BarcodesAreAssignedAndLabelsQueued()
    {
        string p = Soap.Unique("P"), kod = Soap.Unique("K"), nowy = Soap.Unique("N");
        int a1 = Art(p, "1", kod), a2 = Art(p, "2"), a3 = Art(p, "3");
        // A known barcode answers with the prefix.index of its article, and an unused one answers
        // with an empty string.
        Assert.Equal($"{p}.1|", V("IsExistingBarCode", $"<barCode>{kod}</barCode>") + "|" + V("IsExistingBarCode", $"<barCode>{nowy}</barCode>"));
        Assert.Equal("N2", V("GetArticleNameByPrefixIndex", $"<prefixIndex>{p}.2</prefixIndex>"));
        // The loop runs over the characters 2 and 3, sending the new barcode for both articles.
        foreach (var a in "23") Call("AssaignBarcodeToArticle", $"<prefixIndex>{p}.{a}</prefixIndex><barcode>{nowy}</barcode>");
        string Druk(params int[] a) => string.Join("|", Call("ExternalPrint", $"<pCode><Userid>7</Userid><Articles>{string.Concat(a.Select(x => $"<PrintLabelArticle><ArticleId>{x}</ArticleId></PrintLabelArticle>"))}</Articles></pCode>")
            .Descendants().Where(e => !e.HasElements).Select(e => e.Value));
        Assert.Equal("PrintedAll", Druk(a1, a2, a1));
        // a3 is expected unprinted despite the loop above. A request mixing it with a2 gives
        // PartlyPrinted followed by the unprinted id, and a request with a3 alone gives
        // NotPrintedAny.
        Assert.Equal($"PartlyPrinted|{a3}", Druk(a2, a3));
        Assert.Equal($"NotPrintedAny|{a3}", Druk(a3));
        // Queued labels with status N: a1 twice from the one request that named it twice, a2 once
        // per request, and none for a3.
        Assert.Equal($"{a1}:{kod},{a1}:{kod},{a2}:{nowy},{a2}:{nowy}", Soap.Sql($"select string_agg(art_id || ':' || kod, ',' order by art_id) from etykieta_wydruk where art_id in ({a1}, {a2}, {a3}) and status = 'N'"));
    }
}

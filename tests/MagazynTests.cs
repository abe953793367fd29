/*
 * Covers the warehouse service's warehouse, stock-data, terminal-version and terminal-lock
 * methods. Each test seeds its own rows with SQL under unique names and reads results back through
 * the service or straight from the tables. Methods that answer with a T or N flag return it as the
 * character's numeric code.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class MagazynTests
{
    /// <summary>
    /// Holds the decimal code of each flag character as text, the form in which flag results come
    /// back.
    /// </summary>
    static readonly string T = ((int)'T').ToString(), N = ((int)'N').ToString();

    static XElement Call(string method, string body = "") => Soap.Call("WSMagazyn", "http://warehouse-service.example/", method, body);
    static string Value(string method, string body = "") => Call(method, body).Value;

    [Fact]
    public void WarehousesOfABranchAreSavedWithFlagsAndListed()
    {
        int f = Id($"insert into filia (skrot) values ('{Soap.Unique("M")}') returning filia_id");
        int u = Id($"insert into uzytkownik (login) values ('{Soap.Unique("M")}') returning uzyt_id");
        Soap.Sql($"insert into uzytkownik_filia values ({u}, {f})");
        string Zapisz(params object[] l) => Value("ZapiszMagazyn", Soap.Array("ListaInsert", l));
        // The first save of a name in the branch returns T; saving "A" again returns N.
        Assert.Equal(T, Zapisz(f, "A", "SA", "N", "T"));
        Zapisz(f, "B", "SB", "T", "N", "N");
        Assert.Equal(N, Zapisz(f, "A"));
        // Listed for a user linked to the branch; the test relies on A listing before B, so ab[0]
        // is A and ab[1] is B.
        var ab = Soap.Rows(Call("ZwrocDaneMagazynow", $"<uzyt_id>{u}</uzyt_id><filia_id>{f}</filia_id><do_edycji>true</do_edycji>")).Select(r => r["nr_mag"]).ToArray();
        Assert.Equal(T, Value("AktualizujMagazyn", Soap.Array("ListaUpdate", f, "B2", "SB", "T", "N", "T") + $"<nr_mag>{ab[1]}</nr_mag>"));
        // An element's Value joins its children's text, so nr_mag directly followed by the new
        // name identifies the renamed warehouse.
        Assert.Contains(Call("ReturnAllActiveWarehouses").Elements(), e => e.Value == ab[1] + "B2");
        Soap.Sql($"with a as (insert into artykul (prefiks, indeks) values ('DM', '{Soap.Unique("")}') returning art_id) insert into stan_magazynowy select art_id, {ab[0]}, 1 from a");
        // A warehouse that holds stock cannot be deleted; the empty one can.
        Assert.Equal("false", Value("UsunMagazyn", $"<nr_mag>{ab[0]}</nr_mag>"));
        Assert.Equal("true", Value("UsunMagazyn", $"<nr_mag>{ab[1]}</nr_mag>"));
    }

    [Fact]
    public void ArticleStockDataIsSavedAndUpdated()
    {
        int m = Id("insert into magazyn (nazwa) values ('D') returning nr_mag"), a = Id($"insert into artykul (prefiks, indeks) values ('DM', '{Soap.Unique("")}') returning art_id");
        string Zapisz(params object[] l) => Value("ZapiszDaneMagazynowe", Soap.Array("ListaInsert", l) + $"<nr_mag>{m}</nr_mag><art_id>{a}</art_id>");
        string Dane() => Soap.Sql($"select concat_ws('|', cena_zak_fifo, cena_zak_ostatnia, cena_zak_srednia, stan, stan_rezerwacji, stan_wz, stan_max, stan_min, lokalizacja, uzyt_id) from stan_magazynowy where art_id = {a}");
        // Comma and dot decimals are both accepted: "10,5" is stored as 10.50.
        Assert.Equal(T, Zapisz("10,5", "11", "10.75", "4"));
        // A second insert for the same article and warehouse is refused with N.
        Assert.Equal(N, Zapisz("1"));
        // concat_ws skips nulls, so location and user, never set by the insert, add no fields and
        // the string ends with stan_min.
        Assert.Equal("10.50|11.00|10.75|4.000|0.000|0.000|0.000|0.000", Dane());
        var magId = Soap.Sql($"select mag_id from stan_magazynowy where art_id = {a}");
        Assert.Equal(T, Value("AktualizujDaneMagazynowe", Soap.Array("ListaUpdate", 9, 12, "", 7, 1, 2, 20, 3, "R1") + $"<mag_id>{magId}</mag_id><uzyt_id>5</uzyt_id>"));
        // The empty average price is stored as 0.00, and the update also sets location and user.
        Assert.Equal("9.00|12.00|0.00|7.000|1.000|2.000|20.000|3.000|R1|5", Dane());
    }

    [Fact]
    public void TerminalAppVersionsAreSavedListedAndDeleted()
    {
        string dir = Directory.CreateTempSubdirectory().FullName, app = Soap.Unique("APP");
        string Zapisz(int id, string nr, string sciezka, int dzien) => Value("ZapiszWersjeAplikacjiTerminalowej",
            $"<wersjaId>{id}</wersjaId><aplikacja>{app}</aplikacja><nrWersji>{nr}</nrWersji><sciezkaDoWersji>{sciezka}</sciezkaDoWersji><dataWersji>2024-01-0{dzien}</dataWersji><zaktualizowano>T</zaktualizowano>");
        int v1 = int.Parse(Zapisz(0, "1.0", dir, 1)), v2 = int.Parse(Zapisz(0, "1.1", dir, 2));
        Assert.True(v1 > 0 && v2 > v1);
        // A path that does not exist makes the save return 0 instead of a key.
        Assert.Equal("0", Zapisz(0, "2.0", dir + "x", 3));
        // A nonzero id updates that version in place and returns the same id.
        Assert.Equal(v2.ToString(), Zapisz(v2, "1.2", dir, 3));
        string[] Wersje(string aktualna) => Soap.Strings(Call("ZwrocWersje", $"<wersjaAktualna>{aktualna}</wersjaAktualna>")).Where(w => w.Contains(app)).ToArray();
        // With true, only the newest version of the app is returned; with false, every version is.
        Assert.Equal(new[] { $"{v2}|{app}|1.2|{dir}|2024-01-03|T" }, Wersje("true"));
        Assert.Equal(2, Wersje("false").Length);
        Soap.Sql($"insert into terminal_aktualizacja (wersja_id, ip, pc, zaktualizowano) values ({v2}, '10.0.0.1', 'PC1', 'T'), ({v2}, '10.0.0.2', 'PC2', 'N')");
        var terminale = Soap.Strings(Call("ZwrocZaktualizowaneTerminale", $"<wersjaId>{v2}</wersjaId>"));
        // The last field of each terminal row is cut off before comparing, and the rows come PC1
        // then PC2.
        Assert.Equal(new[] { "PC1|10.0.0.1|T", "PC2|10.0.0.2|N" }, terminale.Select(t => t[..t.LastIndexOf('|')]));
        Assert.Equal("true", Value("UsunWersjeAplikacji", $"<wersjaId>{v2}</wersjaId>"));
        Assert.Single(Wersje("false"));
    }

    [Fact]
    public void TerminalLocksOfDocumentsAreFoundAndReleased()
    {
        int f = Id($"insert into filia (skrot) values ('{Soap.Unique("B")}') returning filia_id");
        var d = new[] { "T", "T", "N" }.Select(b => Id($"insert into dokument_magazynowy (rodzaj, filia_id, blokada_terminal) values ('WZ', {f}, '{b}') returning dokmag_id")).ToArray();
        string Zablokowane() => Value("IsAnyDocumentsFromBranchBlockedByTerminal", $"<branchId>{f}</branchId>");
        string Odblokuj(int id) => Value("OdblokujWZNaTerminal", $"<dokmagId>{id}</dokmagId>");
        Assert.Equal("true", Value("IsAnyDocumentsBlockedByTerminal"));
        // Unlocking returns 1 for a locked document and 0 for the unlocked one; the branch still
        // counts as locked through d[1].
        Assert.Equal("1 0 true", $"{Odblokuj(d[0])} {Odblokuj(d[2])} {Zablokowane()}");
        Assert.Equal("1 false", $"{Odblokuj(d[1])} {Zablokowane()}");
    }
}

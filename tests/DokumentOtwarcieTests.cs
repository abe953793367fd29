/*
 * Tests WSDokument methods that open and look up documents: headers, positions, annotations,
 * document fields, edit locks, the connection check and the download log. Dane seeds a contractor,
 * a sales document of the given type, and a WZ in warehouse 1 linked to it. It returns both ids
 * and the sales number. Responses are read as rows with Soap.Rows or as lines with Soap.Strings.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class DokumentOtwarcieTests
{
    const string Service = "WSDokument", Ns = "http://selrotro.example/";

    static XElement Call(string method, string body = "") => Soap.Call(Service, Ns, method, body);
    static string V(string method, string body = "") => Call(method, body)?.Value;
    /// <summary>
    /// Dok adds the rodzaj element only when a kind is given.
    /// </summary>
    static string Dok(int id, string rodzaj = null) => $"<dok_id>{id}</dok_id>" + (rodzaj == null ? "" : $"<rodzaj>{rodzaj}</rodzaj>");

    static (int sp, int mag, string nr) Dane(string typ = "FA", string mag = "")
    {
        int k = Id($"insert into kontrahent (skrot) values ('{Soap.Unique("DO")}') returning kontr_id");
        string nr = Soap.Unique(typ + "/");
        int sp = Id($"insert into dokument (kontr_id, typ, nr_dokumentu) values ({k}, '{typ}', '{nr}') returning dok_id");
        int m = Id($"insert into dokument_magazynowy (rodzaj, numer, kontr_id, doksp_id, nr_mag) values ('WZ', '{Soap.Unique("WZ/")}', {k}, {sp}, 1) returning dokmag_id");
        // mag is a raw SET list such as "external_id = 'E1', nr_mag = 3" applied to the WZ.
        if (mag != "")
            Soap.Sql($"update dokument_magazynowy set {mag} where dokmag_id = {m}");
        return (sp, m, nr);
    }

    /// <summary>
    /// Art inserts a new article and one WZ position at price 10, and returns the article id.
    /// </summary>
    static int Art(int dokmag, decimal ilosc) => Id($"with a as (insert into artykul (prefiks, indeks) values ('DO', '{Soap.Unique("")}') returning art_id) " +
        $"insert into dokmag_pozycja (dokmag_id, art_id, ilosc, cena) select {dokmag}, art_id, {ilosc}, 10 from a returning art_id");

    [Fact]
    public void OpensHeadersPositionsAnnotationsAndDelivery()
    {
        var (fa, wz, nr) = Dane();
        int[] art = { Art(wz, 2), Art(wz, 3) }, adn = new[] { "A", "B" }.Select(n => Id($"insert into adnotacja (nazwa, tekst) values ('{Soap.Unique(n)}', 'tekst {n}') returning adn_id")).ToArray();
        // The kind is accepted in lower case, and the header carries the linked sales number.
        Assert.Equal(nr, Soap.Rows(Call("ZaladujNaglowekDokumentuSpMag_Id", Dok(wz, "wz"))).Single()["nr_dok_sp"]);
        // Positions come back in the order they were inserted.
        Assert.Equal(art.Select(a => $"{a}"), Soap.Rows(Call("ZaladujPozycjeDokumentu", Dok(wz, "WZ"))).Select(r => r["art_id"]));
        string Zapisz(int d) => V("ZapiszAdnotacjeDokumentu", Dok(d) + $"<sp_mag>true</sp_mag><adnid>{string.Concat(adn.Select(a => $"<int>{a}</int>"))}</adnid>");
        // Saving annotations for the WZ succeeds; for the id fa + 1000000 it returns false.
        Assert.Equal(("true", "false"), (Zapisz(wz), Zapisz(fa + 1000000)));
        // The annotation texts come back in the order of the id list.
        Assert.Equal("tekst A,tekst B", string.Join(",", Soap.Rows(Call("ZaladujAdnotacjeDokumentu", Dok(wz) + "<sp_mag>true</sp_mag>")).Select(r => r["tekst"])));
    }

    [Fact]
    public void ReadsDocumentFieldsAndLinks()
    {
        var (fa, wz, nr) = Dane(mag: "external_id = 'E1', nr_mag = 3");
        Soap.Sql($"update dokument set sposob_plat_id = 2 where dok_id = {fa}");
        // The result is the sales number followed by the linked WZ's external id.
        Assert.Equal(new[] { nr, "E1" }, Soap.Strings(Call("ZwrocNumerDokumentuSpJezeliJestExternalId", $"<doksp_id>{fa}</doksp_id>")));
        Assert.Equal(new[] { $"{fa}", "2" }, Soap.Strings(Call("PobierzIdDokumentuSprzedazyOrazNrSposobuPlatnosciPoNazwie", $"<nazwa_dokumentu>{nr}</nazwa_dokumentu>")));
        string Mag(int id) => V("OdczytajNrMagazynuZDokumentu", $"<dokmag_id>{id}</dokmag_id>");
        // An id with no WZ gives -1.
        Assert.Equal(("3", "-1"), (Mag(wz), Mag(wz + 1000000)));
        var fkz = Dane("FKZ");
        string Fkz(string numer) => V("PobierzIdDokumentuFKZ", $"<numerDokumentu>{numer}</numerDokumentu>");
        // An FKZ number returns its document id; the number of an FA gives 0.
        Assert.Equal(($"{fkz.sp}", "0"), (Fkz(fkz.nr), Fkz(nr)));
    }

    [Fact]
    public void EditLockIsHeldByOneUserUntilReleased()
    {
        var (fa, wz, nr) = Dane();
        int[] u = new[] { "a", "b" }.Select(l => Id($"insert into uzytkownik (login) values ('{Soap.Unique(l)}') returning uzyt_id")).ToArray();
        string login = Soap.Sql($"select login from uzytkownik where uzyt_id = {u[0]}"), numer = Soap.Sql($"select numer from dokument_magazynowy where dokmag_id = {wz}");
        string Zablokuj(int d, string r, int uzyt) => V("ZablokujDokumentDoEdycji", Dok(d, r) + $"<uzyt_id>{uzyt}</uzyt_id>");
        // A lock that is granted returns an empty string, including when the same user locks again
        // with "wz" or "WZ". A second user gets the holder's login instead.
        Assert.Equal(("", "", "", login), (Zablokuj(wz, "wz", u[0]), Zablokuj(fa, "FA", u[0]), Zablokuj(wz, "WZ", u[0]), Zablokuj(wz, "WZ", u[1])));
        var blokady = Soap.Rows(Call("ZaladujZablokowaneDokumenty")).Where(r => r["uzyt_id"] == u[0].ToString()).ToArray();
        // Both of u[0]'s locks are listed: the FA with its sales number and the WZ with its
        // number.
        Assert.Equal(new[] { $"FA {nr} {login}", $"WZ {numer} {login}" }, blokady.Select(r => $"{r["rodzaj"]} {r["numer"]} {r["login"]}").OrderBy(x => x));
        // User u[1] releases the lock that u[0] holds.
        Call("ZwolnijDokumentDoEdycji", Dok(wz, "WZ") + $"<zaloguj>true</zaloguj><uzyt_id>{u[1]}</uzyt_id>");
        // After the release, u[1] gets the lock. The history row records u[0] as holder and u[1]
        // as releaser.
        Assert.Equal(("", $"{u[0]}|{u[1]}"), (Zablokuj(wz, "WZ", u[1]), Soap.Sql($"select uzyt_id || '|' || zwolnil from blokada_dokumentu_hist where dok_id = {wz} and rodzaj = 'WZ'")));
    }

    [Fact]
    public void ConnectionCheckNeedsTheAuthCookie()
    {
        Assert.Equal("true", V("SprawdzPolaczenie"));
        // A stale cookie makes this method answer "false" instead of returning no result.
        Assert.Equal("false", Soap.Call(Service, Ns, "SprawdzPolaczenie", cookie: Soap.Cookie(DateTime.Now.AddHours(-3))).Value);
    }

    [Fact]
    public void DownloadLogTellsTheLastDownloadUntilRemoved()
    {
        int dok = Id($"insert into dokument (typ, nr_dokumentu) values ('FA', '{Soap.Unique("FA/")}') returning dok_id");
        // Two FA rows are seeded, an older unfinished one and a newer finished one, plus one WZ
        // row.
        Soap.Sql($"insert into pobranie_dokumentu (dok_id, rodzaj, kontr_id, ip, data, zakonczone) values ({dok}, 'FA', 7, '10.0.0.1', now() - interval '1 day', 'N'), " +
            $"({dok}, 'FA', 7, '10.0.0.2', now(), 'T'), ({dok}, 'WZ', 8, '10.0.0.3', now(), 'N')");
        XElement Info(string typ) => Call("GetDownloadStatusInfo", $"<docId>{dok}</docId><docType>{typ}</docType>");
        string Opis(XElement e) => string.Join(" ", new[] { "DocId", "DocType", "ContractorId", "Ip", "Done" }.Select(n => e.Element(XName.Get(n, Ns)).Value));
        // For FA, only the newest row is reported, with Done true.
        Assert.Equal(($"{dok} FA 7 10.0.0.2 true", $"{dok} WZ 8 10.0.0.3 false"), (Opis(Info("FA")), Opis(Info("WZ"))));
        Call("RemoveDownloadInfo", $"<docId>{dok}</docId><docType>FA</docType>");
        Assert.Null(Info("FA"));
        // Removing the FA info deletes both FA rows; only the WZ row is left.
        Assert.Equal("1", Soap.Sql($"select count(*) from pobranie_dokumentu where dok_id = {dok}"));
    }
}

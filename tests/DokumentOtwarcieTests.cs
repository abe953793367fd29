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
    static int Id(string sql) => int.Parse(Soap.Sql(sql));
    static string Dok(int id, string rodzaj = null) => $"<dok_id>{id}</dok_id>" + (rodzaj == null ? "" : $"<rodzaj>{rodzaj}</rodzaj>");

    /// <summary>A contractor, a sales document (typ, number) and a warehouse document of it (rodzaj, more columns: "col = value, …").</summary>
    static (int k, int sp, int mag, string nr) Dane(string typ = "FA", string rodzaj = "WZ", string mag = "")
    {
        int k = Id($"insert into kontrahent (skrot) values ('{Soap.Unique("DO")}') returning kontr_id");
        string nr = Soap.Unique(typ + "/");
        int sp = Id($"insert into dokument (kontr_id, typ, nr_dokumentu) values ({k}, '{typ}', '{nr}') returning dok_id");
        int m = Id($"insert into dokument_magazynowy (rodzaj, numer, kontr_id, doksp_id, nr_mag) values ('{rodzaj}', '{Soap.Unique(rodzaj + "/")}', {k}, {sp}, 1) returning dokmag_id");
        if (mag != "")
            Soap.Sql($"update dokument_magazynowy set {mag} where dokmag_id = {m}");
        return (k, sp, m, nr);
    }

    static int Art(int dokmag, decimal ilosc) => Id($"with a as (insert into artykul (prefiks, indeks) values ('DO', '{Soap.Unique("")}') returning art_id) " +
        $"insert into dokmag_pozycja (dokmag_id, art_id, ilosc, cena) select {dokmag}, art_id, {ilosc}, 10 from a returning art_id");

    [Fact]
    public void OpensHeadersPositionsAnnotationsAndDelivery()
    {
        var (k, fa, wz, nr) = Dane();
        int kor = Id($"insert into dokument (kontr_id, typ, dok_id_korygowany, nr_dokumentu) values ({k}, 'FK', {fa}, 'FK/x') returning dok_id");
        int a1 = Art(wz, 2), a2 = Art(wz, 3), pz = Id($"insert into dokument_magazynowy (rodzaj, numer, nr_mag, status, data) values ('PZ', 'PZ/{wz}', 1, 'Z', current_date - 1) returning dokmag_id");
        Soap.Sql($"insert into dokmag_pozycja (dokmag_id, art_id, ilosc, cena) values ({pz}, {a1}, 5, 7.5)");
        var naglowek = Soap.Respond(Service, Ns, "ZaladujNaglowekDokumentuSpMag_Id", Dok(kor, "FK"));
        Assert.Equal(nr, naglowek.Element(XName.Get("numer_korygowanej", Ns)).Value);
        Assert.Equal(nr, Soap.Rows(Call("ZaladujNaglowekDokumentuSpMag_Id", Dok(wz, "wz"))).Single()["nr_dok_sp"]);
        Assert.Equal(new[] { a1, a2 }.Select(a => a.ToString()), Soap.Rows(Call("ZaladujPozycjeDokumentu", Dok(wz, "WZ") + "<dok_sprzedazy/>")).Select(r => r["art_id"]));
        Assert.Equal(wz.ToString(), Soap.Rows(Call("ZaladujNaglowekDokumentuPowiazanego", Dok(fa) + "<mag_sp>false</mag_sp>")).Single()["dokmag_id"]);
        int[] adn = new[] { "A", "B" }.Select(n => Id($"insert into adnotacja (nazwa, tekst) values ('{Soap.Unique(n)}', 'tekst {n}') returning adn_id")).ToArray();
        string Zapisz(int d) => V("ZapiszAdnotacjeDokumentu", Dok(d) + $"<sp_mag>true</sp_mag><adnid>{string.Concat(adn.Select(a => $"<int>{a}</int>"))}</adnid>");
        Assert.Equal(("true", "false"), (Zapisz(wz), Zapisz(fa + 1000000)));
        Assert.Equal("tekst A,tekst B", string.Join(",", Soap.Rows(Call("ZaladujAdnotacjeDokumentu", Dok(wz) + "<sp_mag>true</sp_mag>")).Select(r => r["tekst"])));
        int poz = Id($"select pozmag_id from dokmag_pozycja where dokmag_id = {wz} and art_id = {a1}");
        Assert.Contains($"\"numer\":\"PZ/{wz}\"", V("ZwrocDaneDostawyPozycji", $"<pozId>{poz}</pozId>"));
        Soap.Sql($"update dokument_magazynowy set rodzaj = 'WZD', automatyczny = 'T' where dokmag_id = {wz}; update dokument set typ = 'FKZ' where dok_id = {fa}; update dokument set dok_id_zbiorczy = {fa} where dok_id = {kor}");
        Assert.Equal(wz.ToString(), Soap.Rows(Call("ZaladujNaglowekAutomatycznegoDokumentuWzd", $"<kontrId>{k}</kontrId>")).Single()["dokmag_id"]);
        Assert.Equal("FK/x", Soap.Rows(Call("ZaladujNaglowekDokumentuZbiorcza", Dok(fa))).Single()["korekty"]);
    }

    [Fact]
    public void ReadsDocumentFieldsAndLinks()
    {
        var (_, fa, wz, nr) = Dane(mag: "external_id = 'E1', docelowo = 'KLIENT', nr_mag = 3");
        Soap.Sql($"update dokument set skonto = 2.5, sposob_plat_id = 2, data_transakcji = '2024-05-06' where dok_id = {fa}");
        string numer = Soap.Sql($"select numer from dokument_magazynowy where dokmag_id = {wz}");
        string M(string method, int id) => V(method, $"<dokmag_id>{id}</dokmag_id>");
        Assert.Equal(new[] { nr, "E1" }, Soap.Strings(Call("ZwrocNumerDokumentuSpJezeliJestExternalId", $"<doksp_id>{fa}</doksp_id>")));
        Assert.Equal(new[] { numer, "E1" }, Soap.Strings(Call("OdczytajNrDokIExternalIdZDokumentu", $"<dokmag_id>{wz}</dokmag_id>")));
        Assert.Equal(("2.50", "KLIENT", "3", "-1"), (V("OdczytajSkontoZDokumentu", $"<doksp_id>{fa}</doksp_id>"), M("OdczytajDocelowoZDokumentuWZ", wz),
            M("OdczytajNrMagazynuZDokumentu", wz), M("OdczytajNrMagazynuZDokumentu", wz + 1000000)));
        Assert.StartsWith("2024-05-06", V("ZaladujDateTransakcjiDokumentuSp", Dok(fa)));
        Assert.Equal(new[] { fa.ToString(), "2" }, Soap.Strings(Call("PobierzIdDokumentuSprzedazyOrazNrSposobuPlatnosciPoNazwie", $"<nazwa_dokumentu>{nr}</nazwa_dokumentu>")));
        var (_, fkz, _, nrFkz) = Dane("FKZ");
        Assert.Equal((fkz.ToString(), "0"), (V("PobierzIdDokumentuFKZ", $"<numerDokumentu>{nrFkz}</numerDokumentu>"), V("PobierzIdDokumentuFKZ", $"<numerDokumentu>{nr}</numerDokumentu>")));
        string Jedyny(int id, bool mag) => V("CheckIfOnlyOnInvoice", $"<dokId>{id}</dokId><dokMag>{mag.ToString().ToLower()}</dokMag>");
        Assert.Equal(("true", "true", "false"), (Jedyny(wz, true), M("SprawdzPrzypisanieDoDokSp", wz), M("SprawdzPrzypisanieDoDokSp", wz + 1000000)));
        int zd = Id($"insert into dokument_magazynowy (rodzaj, numer, kontr_id, doksp_id, dokmag_id_zrodlowy, data) select 'ZD', 'ZD/1', kontr_id, doksp_id, dokmag_id, '2024-05-07' from dokument_magazynowy where dokmag_id = {wz} returning dokmag_id");
        Assert.Equal(("false", "false"), (Jedyny(fa, false), Jedyny(zd, true)));
        Assert.Equal(new[] { $"{zd}|ZD|ZD/1|2024-05-07" }, Soap.Strings(Call("ZwrocDokumentyDoceloweDlaPZ", $"<dokmag_id>{wz}</dokmag_id>")));
        Assert.Equal(new[] { wz.ToString(), "WZ", numer }, Soap.Strings(Call("ZwrocDaneZrodloweDokumentuZD", $"<zd_id>{zd}</zd_id>")).Take(3));
        Art(wz, 1);
        Assert.Equal(nr, Soap.Rows(Call("ZwrocFaktureSprzedazy", $"<pozzr_id>{Id($"select pozmag_id from dokmag_pozycja where dokmag_id = {wz}")}</pozzr_id>")).Single()["nr_dokumentu"]);
    }

    [Fact]
    public void EditLockIsHeldByOneUserUntilReleased()
    {
        var (_, fa, wz, nr) = Dane();
        int[] u = new[] { "a", "b" }.Select(l => Id($"insert into uzytkownik (login) values ('{Soap.Unique(l)}') returning uzyt_id")).ToArray();
        string login = Soap.Sql($"select login from uzytkownik where uzyt_id = {u[0]}"), numer = Soap.Sql($"select numer from dokument_magazynowy where dokmag_id = {wz}");
        string Zablokuj(int d, string r, int uzyt) => V("ZablokujDokumentDoEdycji", Dok(d, r) + $"<uzyt_id>{uzyt}</uzyt_id>");
        Assert.Equal(("", "", "", login), (Zablokuj(wz, "wz", u[0]), Zablokuj(fa, "FA", u[0]), Zablokuj(wz, "WZ", u[0]), Zablokuj(wz, "WZ", u[1])));
        var blokady = Soap.Rows(Call("ZaladujZablokowaneDokumenty")).Where(r => r["uzyt_id"] == u[0].ToString()).ToArray();
        Assert.Equal(new[] { $"FA {nr} {login}", $"WZ {numer} {login}" }, blokady.Select(r => $"{r["rodzaj"]} {r["numer"]} {r["login"]}").OrderBy(x => x));
        Call("ZwolnijDokumentDoEdycji", Dok(wz, "WZ") + $"<zaloguj>true</zaloguj><uzyt_id>{u[1]}</uzyt_id>");
        Assert.Equal(("", $"{u[0]}|{u[1]}"), (Zablokuj(wz, "WZ", u[1]), Soap.Sql($"select uzyt_id || '|' || zwolnil from blokada_dokumentu_hist where dok_id = {wz} and rodzaj = 'WZ'")));
    }

    [Fact]
    public void ConnectionCheckNeedsTheAuthCookie()
    {
        Assert.Equal("true", V("SprawdzPolaczenie"));
        Assert.Equal("false", Soap.Call(Service, Ns, "SprawdzPolaczenie", cookie: Soap.Cookie(DateTime.Now.AddHours(-3))).Value);
    }

    [Fact]
    public void DownloadLogTellsTheLastDownloadUntilRemoved()
    {
        int dok = Id($"insert into dokument (typ, nr_dokumentu) values ('FA', '{Soap.Unique("FA/")}') returning dok_id");
        Soap.Sql($"insert into pobranie_dokumentu (dok_id, rodzaj, kontr_id, ip, data, zakonczone) values ({dok}, 'FA', 7, '10.0.0.1', now() - interval '1 day', 'N'), " +
            $"({dok}, 'FA', 7, '10.0.0.2', now(), 'T'), ({dok}, 'WZ', 8, '10.0.0.3', now(), 'N')");
        XElement Info(string typ) => Call("GetDownloadStatusInfo", $"<docId>{dok}</docId><docType>{typ}</docType>");
        string Opis(XElement e) => string.Join(" ", new[] { "DocId", "DocType", "ContractorId", "Ip", "Done" }.Select(n => e.Element(XName.Get(n, Ns)).Value));
        Assert.Equal(($"{dok} FA 7 10.0.0.2 true", $"{dok} WZ 8 10.0.0.3 false"), (Opis(Info("FA")), Opis(Info("WZ"))));
        Call("RemoveDownloadInfo", $"<docId>{dok}</docId><docType>FA</docType>");
        Assert.Null(Info("FA"));
        Assert.Equal("1", Soap.Sql($"select count(*) from pobranie_dokumentu where dok_id = {dok}"));
    }
}

/*
 * Runs the WSRaport report methods against rows seeded for dates inside March 2031, so unique keys
 * plus the date window keep each test's data apart. Rows filters a report to one key value and
 * joins chosen columns with "|". Tests that get string lists split them on "|" and compare
 * selected fields. The expected numbers follow directly from the seeded quantities and prices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

/// <summary>WSRaport: WZ and routes, regenerations, orders, discounts, blocked contractors, MotoProfit, permissions, GTU/MPP.</summary>
public class RaportInneTests
{
    const string Service = "WSRaport", Ns = "http://parts-service.example/";

    /// <summary>
    /// The cookie is passed through to Soap.Call.
    /// </summary>
    static XElement Call(string method, string body = "", string cookie = "") => Soap.Call(Service, Ns, method, body, cookie);
    /// <summary>
    /// Keeps only rows whose key column equals id. A column missing from a row becomes an empty
    /// field through GetValueOrDefault.
    /// </summary>
    static string[] Rows(string method, string body, string key, string id, params string[] cols) =>
        Soap.Rows(Call(method, body)).Where(r => r[key] == id).Select(r => string.Join("|", cols.Select(c => r.GetValueOrDefault(c)))).ToArray();
    /// <summary>
    /// The range covers 2031-03-05, the date every Dok document gets.
    /// </summary>
    const string Od = "2031-03-01", Do = "2031-03-31";
    /// <summary>
    /// cols and vals are appended after the fixed columns, so each must begin with ", ".
    /// </summary>
    static string Kontr(string cols = "", string vals = "") => Sql($"insert into kontrahent (skrot, fiks{cols}) values ('{Soap.Unique("RC")}', '{Soap.Unique("F")}'{vals}) returning kontr_id");
    static string Art(string cols = "", string vals = "") => Sql($"insert into artykul (prefiks, indeks, nazwa{cols}) values ('RC', '{Soap.Unique("I")}', 'N'{vals}) returning art_id");
    static string Dok(string rodzaj, object k, string cols = "", string vals = "") => Sql($"insert into dokument_magazynowy (rodzaj, numer, data, kontr_id{cols}) values ('{rodzaj}', 'N{k}', '2031-03-05', {k}{vals}) returning dokmag_id");
    static string Poz(object d, object a, string ilosc, string cena) => Sql($"insert into dokmag_pozycja (dokmag_id, art_id, ilosc, cena) values ({d}, {a}, {ilosc}, {cena}) returning pozmag_id");

    [Fact]
    public void GoodsIssuesAreReportedByRoute()
    {
        string k = Kontr(), a = Art(), t = Sql($"insert into trasa (symbol) values ('{Soap.Unique("T")}') returning tr_id");
        string w1 = Dok("WZ", k, ", tr_id", ", " + t), w2 = Dok("WZ", k, ", tr_id", ", " + t), wzd = Dok("WZD", k);
        Poz(w1, a, "2", "10"); string p2 = Poz(w2, a, "1", "5.5");
        string s = Sql($"insert into dokument (kontr_id) values ({k}) returning dok_id");
        // w2 is attached to sales document s through doksp_id.
        Sql($"insert into dokument_pozycja (dok_id, art_id, ilosc, pozmag_id) values ({s}, {a}, 1, {p2}); update dokument_magazynowy set doksp_id = {s} where dokmag_id = {w2}");
        // A cash document worth 4 is booked against s.
        Sql($"with x as (insert into dokument_kasowy (rodzaj) values ('P') returning dok_id) insert into dokument_kasowy_pozycja (dok_id, poz_nr, wartosc, doksp_id) select dok_id, 1, 4, {s} from x");
        // The removed position uses the negated WZD id as its pozmag_id.
        Sql($"insert into dokmag_pozycja_usunieta (pozmag_id, dokmag_id, art_id, ilosc, cena, zeskanowano, powod) values (-{wzd}, {wzd}, {a}, 3, 2, 0, 'zle')");
        var r = Rows("RaportDokumentyWgTras", X("DataOd", Od, "DataDo", Do, "nrTrasy", t, "nrSposobPlatnosci", 0, "czyDolaczDokumentyKasowe", "true", "czPodzialNaUzytkownikow", "false"), "tr_id", t, "liczba_wz", "wartosc", "kasa");
        // Route t has 2 WZ documents worth 2 × 10 + 1 × 5.5 = 25.5, plus 4 in cash.
        Assert.Equal(new[] { "2|25.50000|4.00" }, r);
        var wz = Call("ZwrocDokumentyWzWgTras", X("query", X("DateFrom", Od, "DateTo", Do, "RouteIds", X("int", t)))).Elements().Select(e => e.Elements().First(c => c.Name.LocalName == "Value").Value);
        Assert.Equal(new[] { "20.00000", "5.50000" }, wz);
        // Only w1 is listed; w2, which is tied to s, is left out with tylko_nierozliczone true.
        Assert.Equal(new[] { $"{w1}|2.000" }, Rows("ZwrocWzPozycjeRaport", X("dataOd", Od, "dataDo", Do, "obs_id", 0, "docelowo", 0, "tylko_nierozliczone", "true", "kontrId", k, "wg_fiks", "true", "filia_id", 0), "kontr_id", k, "dokmag_id", "ilosc"));
        Assert.Contains($"-{wzd}|{wzd}|N{k}|", string.Join(";", Soap.Strings(Call("ZwrocSkasowaneOdpietePozycjeWzd", "<dataOd>2000-01-01</dataOd><dataDo>2099-01-01</dataDo>"))));
        // Sending a null cookie gives a null reply.
        Assert.Null(Call("ZwrocDokumentyWzWgTras", "<query/>", null));
    }

    [Fact]
    public void UnreturnedRegenerationsAreCountedOldestFirst()
    {
        string k = Kontr(), a = Art(", regeneracja", ", 'T'"), r = Sql($"insert into zwrot (kontr_id) values ({k}) returning zwrot_id");
        string D(string data) => Sql($"insert into dokument (kontr_id, data) values ({k}, '{data}') returning dok_id");
        string d1 = D("2020-01-01"), d2 = D("2020-02-01");
        // 3 units were issued across d1 and d2, and 1 was returned.
        Sql($"insert into dokument_pozycja (dok_id, art_id, ilosc) values ({d1}, {a}, 2), ({d2}, {a}, 1); insert into zwrot_pozycja (zwrot_id, art_id, ilosc) values ({r}, {a}, 1)");
        var n = Soap.Strings(Call("DajDaneDoRaportuNieoddanychRegeneracji", X("iNumerMagazynu", 0, "prefiksy", "X,RC", "kontrId", k)));
        // Fields from index 5 on: 3.000 issued, 2.000 still outstanding.
        Assert.Equal(new[] { "3.000|2.000" }, n.Select(w => string.Join("|", w.Split('|')[5..])));
        var z = Soap.Strings(Call("DajDaneDoRaportuZalegajacychRegeneracji", $"<kontrId>{k}</kontrId>")).Select(w => w.Split('|')).Select(w => $"{w[0]}|{w[2]}|{w[6]}");
        // The returned unit is set against the oldest document, leaving 1 of d1's 2 and d2's 1.
        Assert.Equal(new[] { $"{d1}|2020-01-01|1.000", $"{d2}|2020-02-01|1.000" }, z);
    }

    [Fact]
    public void InternetAndSupplierOrdersAreReported()
    {
        string k = Kontr(), a = Art();
        string e1 = Dok("RZ", k, ", external_id", ", 'E1'"), e2 = Dok("RZ", k, ", external_id", ", 'E2'");
        // The third RZ has no external_id and does not appear in the report.
        Dok("RZ", k); Poz(e1, a, "2", "3");
        var i = Soap.Strings(Call("RaportZamowieniaInternetowe", X("data_od", Od, "data_do", Do, "kontrId", k))).Select(w => w.Split('|')).Select(w => $"{w[0]}|{w[3]}|{w[6]}");
        // e1 is worth 2 × 3 = 6. e2 has no positions and shows 0.
        Assert.Equal(new[] { $"{e1}|E1|6.00000", $"{e2}|E2|0" }, i);
        string z = Sql($"insert into zamowienie (kontr_id, data, uzyt_id, nr_zamowienia) values ({k}, '2031-03-05', 7, 'Z{k}') returning zam_id");
        // The second line has 4 ordered but only 1 confirmed.
        Sql($"insert into zamowienie_pozycja (zam_id, art_id, ilosc, ilosc_potw) values ({z}, {a}, 5, 5), ({z}, {a}, 4, 1)");
        var o = Soap.Strings(Call("RaportZamowien", X("iDataOd", Od, "iDataDo", Do, "iPrefiks", "RC", "iZamowieniaNieZrealizowane", "true", "iKontrId", k, "iUtworzylId", 7)));
        Assert.Equal(new[] { $"{z}|Z{k}|2031-03-05|{k}" }, o.Select(w => string.Join("|", w.Split('|')[..4])));
        Assert.EndsWith("|4.000|1.000|0", o[0]);
    }

    [Fact]
    public void DiscountReportsListContractorsAndDictionary()
    {
        string k = Kontr(), b = Sql("insert into baza_rabatowa select coalesce(max(baza), 0) + 1, 'B' from baza_rabatowa returning baza");
        string p = Sql($"insert into profil_rabatowy (nazwa) values ('{Soap.Unique("P")}') returning nr_prof"), s = Sql("insert into podgrupa_rabatowa (nazwa) values ('Pod') returning id");
        // Discount groups for k: subgroup s at 7, and subgroup 0 at 5.
        Sql($"insert into kontrahent_rabat (kontr_id, baza, rabat) values ({k}, {b}, 12); insert into kontrahent_grupa_rabatowa (kontr_id, nr_grupy, id_podgrupy, wartosc) values ({k}, {b}, {s}, 7), ({k}, {b}, 0, 5)");
        Sql($"insert into slowniki_grupy_rabatowe (nr_grupy, id_podgrupy, nr_profilu, wartosc, min_marza) values ({b}, {s}, {p}, 9, 3)");
        Assert.Equal(new[] { $"{b}|B|12.00" }, Rows("RaportRabaty", "", "kontr_id", k, "baza", "nazwa", "rabat"));
        // Subgroup 0 has no dictionary name, so its name field is empty.
        Assert.Equal(new[] { "|5.00", "Pod|7.00" }, Rows("RaportRabatyKsztaltowanie", "", "kontr_id", k, "podgrupa", "wartosc"));
        Assert.Equal(new[] { $"Pod|{p}|9.00|3.00" }, Rows("RaportRabatyKsztaltowanieSlowniki", "", "nr_grupy", b, "podgrupa", "nr_profilu", "wartosc", "min_marza"));
    }

    [Fact]
    public void BlockedContractorsAreReportedWithDebt()
    {
        string k = Kontr(", blokada", ", 'T'"), wolny = Kontr();
        // The history row credits user 4 with the blocking. Debt is 100 − 30 = 70.
        Sql($"insert into kontrahent_hist (kontr_id, uzyt_id, kolumna, wartosc_stara, wartosc_nowa) values ({k}, 4, 'blokada', 'N', 'T'); insert into wierzytelnosc (kontr_id, kwota, zaplacono, termin_platnosci) values ({k}, 100, 30, '2031-01-01')");
        var z = Soap.Rows(Call("RaportZablokowaniKontrahenci", "<kontr_id>0</kontr_id><filia_id>0</filia_id>")).Where(r => r["kontr_id"] == k || r["kontr_id"] == wolny).Select(r => $"{r["uzyt_id"]}|{r["zadluzenie"]}");
        Assert.Equal(new[] { "4|70.00" }, z);
        var lista = Soap.Rows(Call("KontrDoRapZablokKontr")).Select(r => r["kontr_id"]).ToList();
        // Only blocked contractors are listed, so wolny must be absent.
        Assert.True(lista.Contains(k) && !lista.Contains(wolny));
    }

    [Fact]
    public void MotoProfitHistoryStartsWithTheSegmentInForce()
    {
        // A random 10-digit NIP is stored on the contractor with a hyphen after three digits,
        // while motoprofit holds plain digits; the report must match the two forms.
        string nip = Random.Shared.NextInt64(1_000_000_000, 9_999_999_999).ToString(), k = Kontr(", nip", $", '{nip[..3]}-{nip[3..]}'");
        Sql($"insert into motoprofit (nip, data_od, segment, mnoznik) values ('{nip}', '2020-01-01', 'A', 1), ('{nip}', '2021-01-01', 'B', 1.1), ('{nip}', '2022-01-01', 'C', 1.2)");
        // From 2021-06-01 the history starts with B, in force since 2021-01-01, followed by C. A
        // is dropped.
        Assert.Equal(new[] { "B|1.1000", "C|1.2000" }, Rows("GetContractorMotoProfitHistory", $"<kontr_id>{k}</kontr_id><dateFrom>2021-06-01</dateFrom>", "kontr_id", k, "segment", "mnoznik"));
        Assert.Equal(new[] { "C" }, Rows("GetAllContractorsMotoProfitHistory", "<dateFrom>2022-01-01</dateFrom>", "kontr_id", k, "segment"));
    }

    [Fact]
    public void UserPermissionsAreReportedPerBranch()
    {
        string f = Sql($"insert into filia (skrot) values ('{Soap.Unique("F")}') returning filia_id");
        string U(string akt) => Sql($"insert into uzytkownik (login, aktywny) values ('{Soap.Unique("u")}', '{akt}') returning uzyt_id");
        string u = U("T"), n = U("N");
        Sql($"insert into uprawnienie_uzytkownika values ({u}, {f}, 'RABATY'), ({u}, {f}, 'CENY'), ({n}, {f}, 'CENY')");
        string R(string akt) => string.Join(";", Soap.Rows(Call("RaportUprawnieniaUzytkownikow", X("TylkoAktywni", akt, "filiaId", f))).Select(r => $"{r["uzyt_id"]}|{r["kod"]}|{r["nazwa"]}"));
        // With TylkoAktywni true the inactive user n is left out. Codes come back with their
        // names, CENY first.
        Assert.Equal($"{u}|CENY|Zmiana cen;{u}|RABATY|Rabaty kontrahentów", R("true"));
        Assert.Contains($"{n}|CENY", R("false"));
    }

    [Fact]
    public void GtuCodesOfDocumentsAndArticlesAreReported()
    {
        string k = Kontr(), d = Sql($"insert into dokument (kontr_id, nr_dokumentu, data) values ({k}, 'FV{k}', '2031-03-05') returning dok_id");
        Sql($"insert into gtu_dokument (dok_id, doc_type, kod) values ({d}, 'FV', 'GTU_05'), ({d}, 'FV', 'GTU_01')");
        // The codes are joined in sorted order, GTU_01 before GTU_05.
        Assert.Equal(new[] { $"FV{k}|GTU_01,GTU_05" }, Rows("RaportKodyGTUNaDokumentach", X("dataOd", Od, "dataDo", Do, "rodzajDok", 83), "dok_id", d, "numer", "kody"));
        string p = Soap.Unique("G");
        string A(string gtu, string mpp) => Sql($"insert into artykul (prefiks, indeks, gtu, mpp) values ('{p}', '{Soap.Unique("I")}', {gtu}, '{mpp}') returning art_id");
        string a1 = A("'GTU_07'", "T"), a2 = A("'GTU_07'", "T"), a3 = A("null", "T"), a4 = A("'GTU_02'", "N");
        Sql($"insert into stan_magazynowy (art_id, nr_mag, stan) values ({a1}, 1, 3), ({a2}, 1, 0)");
        // Only a1 passes every filter: a2 has zero stock, a3 has no GTU, and a4 has another code
        // and mpp N.
        var g = string.Join(",", Soap.Rows(Call("GetGtuMppArticles", X("filters", X("Prefix", p, "WarehouseId", 0), "gtuCodes", X("GTUKod", X("Kod", "GTU_07")), "mpp", "true", "hasGtu", "true", "articlesWithMoreThanZeroQuantit", "true"))).Select(r => r["art_id"] + ":" + r["stan"]));
        Assert.Equal($"{a1}:3.000", g);
    }
}

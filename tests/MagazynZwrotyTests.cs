/*
 * Drives the warehouse SOAP service's return-protocol and waybill methods against a live database.
 * Each test seeds rows with SQL, calls methods through Soap.Call, and checks the replies or the
 * table contents. Dane gives every test its own branch, contractor, article and sales document
 * under unique names, so tests never share rows. Return protocols are created, filled, edited,
 * linked to a sold line and deleted. Waybills are built from ready goods issues, corrected, and
 * queued for printing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class MagazynZwrotyTests
{
    const string Service = "WSMagazyn", Ns = "http://warehouse-service.example/";

    static XElement Call(string method, string body = "") => Soap.Call(Service, Ns, method, body);
    static string V(string method, string body) => Call(method, body).Value;
    /// <summary>
    /// Builds a SOAP array: A("w", "int", 3, 4) gives
    /// &lt;w&gt;&lt;int&gt;3&lt;/int&gt;&lt;int&gt;4&lt;/int&gt;&lt;/w&gt;.
    /// </summary>
    static string A<T>(string name, string typ, params T[] v) => $"<{name}>{string.Concat(v.Select(i => $"<{typ}>{i}</{typ}>"))}</{name}>";

    static (int f, int k, int art, int dok) Dane()
    {
        int f = Id($"insert into filia (skrot) values ('{Soap.Unique("Z")}') returning filia_id"), k = Id($"insert into kontrahent (skrot) values ('{Soap.Unique("Z")}') returning kontr_id");
        return (f, k, Id($"insert into artykul (prefiks, indeks) values ('ZW', '{Soap.Unique("")}') returning art_id"),
            Id($"insert into dokument (kontr_id, filia_id, nr_dokumentu) values ({k}, {f}, '{Soap.Unique("FV")}') returning dok_id"));
    }

    [Fact]
    public void ReturnProtocolTakesNoMoreThanWasSold()
    {
        var (f, k, a, dok) = Dane();
        int b = Id($"insert into artykul (prefiks, indeks) values ('ZW', '{Soap.Unique("")}') returning art_id");
        int poz = Id($"insert into dokument_pozycja (dok_id, art_id, ilosc) values ({dok}, {a}, 5), ({dok}, {b}, 2) returning poz_id");
        int z = int.Parse(V("UtworzProtokulZwrotu", $"<kontr_id>{k}</kontr_id><uzyt_id>0</uzyt_id><filia_id>{f}</filia_id>"));
        string Dodaj(int art, int ilosc) => V("DodajPozycjeDoZwrotu", $"<art_id>{art}</art_id><zwrot_id>{z}</zwrot_id><ilosc>{ilosc}</ilosc>");
        int pa = int.Parse(Dodaj(a, 3));
        Dodaj(b, 2);
        // Five units of a were sold and three are already on the protocol, so adding three more
        // answers -1 and the remaining quantity is 2.000. Tuple parts are evaluated left to right,
        // so the refused add runs before the query.
        Assert.Equal(("-1", "2.000"), (Dodaj(a, 3), V("ZwrocIloscMozliwaDoZwrotu", $"<art_id>{a}</art_id><kontr_id>{k}</kontr_id><filia_id>{f}</filia_id>")));
        // Raising the line from 3 to 4 uses one of the two remaining units, so it is accepted.
        Assert.Equal("true", V("EdytujPozycjeZwrotu", $"<pozzwr_id>{pa}</pozzwr_id><ilosc>4</ilosc>"));
        Call("PrzypiszKorekteDoZwrotu", $"<pozzwr_id>{pa}</pozzwr_id><pozkor_id>{poz}</pozkor_id><ilosc>1</ilosc><mag_sp>true</mag_sp>");
        Call("ZmienStatusPozycjiZwrotu", $"<pozzwr_id>{pa}</pozzwr_id>");
        // GetValueOrDefault yields null for absent columns and string.Join prints null as empty,
        // so the unlinked line reads "2.000   N".
        Assert.Equal(new[] { $"4.000 {poz} T T", "2.000   N" }, Soap.Rows(Call("ZwrocPozycjieProtokoluZwrotu", $"<zwrot_id>{z}</zwrot_id>"))
            .Select(r => string.Join(" ", new[] { "ilosc", "pozkor_id", "mag_sp", "status" }.Select(c => r.GetValueOrDefault(c)))));
        Assert.Equal("true", V("UsunProtokulZwrotu", $"<zwrot_id>{z}</zwrot_id>"));
    }

    [Fact]
    public void WaybillTakesReadyWzOnceAndIsCorrected()
    {
        var (f, k, _, dok) = Dane();
        // A random transport id makes the waybill queries, which filter by trId, see only this
        // test's goods issues.
        int tr = Random.Shared.Next(100000, 999999), dok2 = Id($"insert into dokument (kontr_id) values ({k}) returning dok_id");
        // Amount 100 with 20 paid on the first document's number leaves 80 due, which the ready
        // list reports. The second document has no receivable and shows 0.
        Soap.Sql($"insert into wierzytelnosc (kontr_id, nr_dokumentu, kwota, zaplacono, termin_platnosci) select {k}, nr_dokumentu, 100, 20, now() from dokument where dok_id = {dok}");
        // "TN"[i] marks the first goods issue as scanned and the second as not. Each issue also
        // gets a wydanie row, whose id is kept.
        int[] wz = new[] { dok, dok2 }.Select((d, i) => Id("with m as (insert into dokument_magazynowy (rodzaj, filia_id, kontr_id, doksp_id, tr_id, dost_id, skanowany) " +
            $"values ('WZ', {f}, {k}, {d}, {tr}, 1, '{"TN"[i]}') returning dokmag_id) insert into wydanie (dokmag_id) select dokmag_id from m returning wydanie_id")).ToArray();
        string Wz(string m, string bez = "") => string.Join(",", Soap.Rows(Call(m, $"<trId>{tr}</trId><dostId>1</dostId><filia>{f}</filia>{bez}")).Select(r => r["wydanie_id"] + ":" + r["do_zaplaty"]));
        Assert.Equal(($"{wz[0]}:80.00", $"{wz[1]}:0"), (Wz("ZwrocWzListaPrzewozowa", "<bezSkanowania>false</bezSkanowania>"), Wz("ZwrocWzListaPrzewozowaNieGotowe")));
        // The [..w.Length] slices pair each given issue with its document and due amount, so
        // Utworz(wz[0]) sends only dok and 80.
        string Utworz(params int[] w) => V("UtworzListePrzewozowaRynek", $"<trId>{tr}</trId><uzytId>0</uzytId>{A("wydanieId", "int", w)}" +
            $"{A("dokspId", "int", new[] { dok, dok2 }[..w.Length])}{A("dokspIdDoZaplaty", "decimal", new[] { 80, 50 }[..w.Length])}<pcId>PC</pcId><filia>{f}</filia>");
        // The second call offers an issue that is already on the first waybill, and it answers
        // false.
        Assert.Equal(("true", "false"), (Utworz(wz), Utworz(wz[0])));
        string dzien = $"{DateTime.Today:yyyy-MM-dd}T00:00:00", lp = Soap.Rows(Call("PobierzListyPrzewozowe", $"<dataOd>{dzien}</dataOd><dataDo>{dzien}</dataDo><filiaId>{f}</filiaId>")).Single()["doklp_id"];
        var poz = Soap.Rows(Call("PobierzPozycjeLP", $"<doklpId>{lp}</doklpId><rodzaj>76</rodzaj>")).Select(r => r["pozlp_id"]).ToArray();
        Assert.Equal("true", V("UtworzKorekteDoLp", $"<trId>{tr}</trId><uzytId>0</uzytId>{A("listaPozLpId", "int", poz[0])}{A("listaDoZaplaty", "decimal", 60)}" +
            $"{A("listaDoZaplatyPrzed", "decimal", 80)}<pcId>PC</pcId><filiaId>{f}</filiaId><doklpIdZrodlo>{lp}</doklpIdZrodlo><CzyWydruk>true</CzyWydruk>"));
        // The corrected line reports its new 60.00 and true; the other keeps 50.00 and false.
        Assert.Equal(new[] { "60.00 true", "50.00 false" }, poz.Select(p => string.Join(" ", Soap.Respond(Service, Ns, "DajDoZaplatyKoreta", $"<pozlpId>{p}</pozlpId>").Elements().Select(e => e.Value))));
        Assert.Equal("LP,LPK", Soap.Sql($"select string_agg(rodzaj, ',' order by druk_id) from kolejka_wydruku where filia_id = {f}"));
    }
}

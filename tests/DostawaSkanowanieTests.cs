using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class DostawaSkanowanieTests
{
    const string Service = "WSDostawa", Ns = "http://service.example/";

    static XElement Call(string method, string body) => Soap.Call(Service, Ns, method, body);
    static string X(params object[] p) => string.Concat(p.Chunk(2).Select(c => $"<{c[0]}>{c[1]}</{c[0]}>"));
    static string Ints(string name, params object[] ids) => $"<{name}>{string.Concat(ids.Select(i => $"<int>{i}</int>"))}</{name}>";
    static string[] Pole(XElement tabela, string pole) => Soap.Rows(tabela).Select(r => r[pole]).ToArray();
    static string Id(string sql) => Soap.Sql(sql);
    static string Kontr() => Id($"insert into kontrahent (skrot) values ('{Soap.Unique("DS")}') returning kontr_id");
    static string Art(string indeks) => Id($"insert into artykul (prefiks, indeks) values ('{Soap.Unique("DS")}', '{indeks}') returning art_id");
    static string Pzd(object k) => Id($"insert into dokument_magazynowy (rodzaj, kontr_id, filia_id, numer) values ('PZD', {k}, {k}, '{Soap.Unique("PZD")}') returning dokmag_id");
    static string Poz(object dok, object art, int ilosc) => Id($"insert into dokmag_pozycja (dokmag_id, art_id, ilosc) values ({dok}, {art}, {ilosc}) returning pozmag_id");
    static string[] Skanuj(object art, string kod, int ilosc, object dost, bool potwierdz = false) => Soap.Strings(Call("SkanujPozycjeDostawy",
        X("prefiks", art == null ? "" : Id($"select prefiks from artykul where art_id = {art}"), "indeks", "I", "kodKreskowy", kod, "iloscSkanowana", ilosc,
        "dostawaId", dost, "magUzytId", 0, "sposob_podsumowania", 0, "komis", "false", "potwierdzDostawe", potwierdz.ToString().ToLower())));

    [Fact]
    public void DeliveryLinesAreScannedCheckedAndShowShortagesAndSurpluses()
    {
        string k = Kontr(), a = Art("I"), b = Art("I"), d = Pzd(k), pa = Poz(d, a, 5), pb = Poz(d, b, 2), kod = Soap.Unique("K");
        string u = Id($"insert into uzytkownik (login, imie, nazwisko) values ('{Soap.Unique("ds")}', 'Jan', 'Skan') returning uzyt_id");
        Soap.Sql($"insert into kod_kreskowy (kod, art_id) values ('{kod}', {b})");
        Assert.Equal(new[] { $"{pa}|{a}|5,000|2,000" }, Skanuj(a, "", 2, d).Select(r => string.Join("|", r.Split('|').Where((_, i) => i != 2 && i != 3))));
        Assert.EndsWith("|2,000|3,000", Skanuj(null, kod, 3, d).Single());
        Assert.Empty(Skanuj(null, "nieznany", 1, d));
        bool Zapisz(object poz) => Call("ZapiszSkanowaniePozycji", X("pozId", poz, "iloscSkanowana", 1, "znacznikSkan", (int)'R', "magUzytId", u, "komis", "false")).Value == "true";
        Assert.Equal((true, false), (Zapisz(pa), Zapisz(0)));
        Call("ZapiszSkanowaniePlusDostawy", X("ilosc", 4, "opis", "paczka", "doksp_id", d, "paletaDostId", 0));
        Assert.Equal(new[] { "2.000" }, Pole(Call("ZwrocBrakiWDostawie", X("doksp_id", d)), "brak"));
        Assert.Equal(new[] { "1.000", "4" }, Pole(Call("ZwrocPlusyWDostawie", X("doksp_id", d)), "plus"));
        var skany = Soap.Rows(Call("ZwrocSzczegolySkanowaniaPozycjiDostawy", X("poz_id", pa)));
        Assert.Equal(new[] { "S", "R Skan Jan" }, skany.Select(r => (r["znacznik"] + " " + r.GetValueOrDefault("uzytkownik")).Trim()));
        bool Usun() => Call("UsunPojenynczySkan", X("poz_skan_id", skany[0]["poz_skan_id"], "pozdost_id", pa)).Value == "true";
        Assert.Equal((true, false), (Usun(), Usun()));
        bool Ustaw() => Call("UstawZnacznikSprawdzonejDostawy", X("doksp_id", d, "uzyt_id", u, "mag_pm", "M", "dane_do_akt_pz", "")).Value == "true";
        Assert.Equal((true, false), (Ustaw(), Ustaw()));
        Assert.StartsWith("Skan Jan|M|", Soap.Strings(Call("SprawdzZnacznikSprawdzonejDostawy", X("doksp_id", d))).Single());
    }

    [Fact]
    public void DeliveriesAreQueuedForTerminalsUntilTheirCollectiveScan()
    {
        string k = Kontr(), d1 = Pzd(k), d2 = Pzd(k);
        int[] Kolejka() => Soap.Strings(Call("ZwrocAktualneDostawyDoSkanowaniaTerminal", "")).Select(int.Parse).Where(i => i >= int.Parse(d1)).ToArray();
        Call("ZapiszDostawyDoSkanowania", Ints("addItems", d1, d2) + Ints("removeItems"));
        Assert.Equal(new[] { d1, d2 }.Select(int.Parse), Kolejka().Where(i => i <= int.Parse(d2)));
        Call("ZapiszDostawyDoSkanowania", Ints("addItems") + Ints("removeItems", d1, 0));
        Call("UstawStatusSkanowanieZbiorczeDostaw", X("dokstId", d2));
        Assert.DoesNotContain(int.Parse(d1), Kolejka());
        Assert.DoesNotContain(int.Parse(d2), Kolejka());
        Assert.Equal("N T", Id($"select string_agg(skanowany, ' ' order by dokmag_id) from dokument_magazynowy where dokmag_id in ({d1}, {d2})"));
    }

    [Fact]
    public void SupplierEndpointsAreSavedAndGetTheScannedDeliveryConfirmed()
    {
        string k = Kontr(), a = Art("I"), d = Pzd(k), url = $"http://127.0.0.1:8097/potwierdz/{k}";
        Poz(d, a, 3);
        string Adresy(object filia) => Call("ConfirmDeliveryGetEndpoints", X("contractorid", k, "branchId", filia)).Value;
        Call("ConfirmDeliverySaveExternalEndpoint", X("json", $"[\"http://stary/{k}\"]", "contractorID", k, "branchId", k));
        Call("ConfirmDeliverySaveExternalEndpoint", X("json", $"[\"{url}\"]", "contractorID", k, "branchId", k));
        Assert.Equal(($"[\"{url}\"]", "[]"), (Adresy(k), Adresy(0)));
        Skanuj(a, "", 3, d, true);
        var numer = Id($"select numer from dokument_magazynowy where dokmag_id = {d}");
        var potwierdzenie = File.ReadAllLines("/tmp/pbws-test-confirm.log").Single(l => l.Contains(numer));
        Assert.Contains("\"ilosc\" : 3.000, \"zeskanowano\" : 3.000", potwierdzenie);
    }
}

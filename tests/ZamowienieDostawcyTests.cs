using System;
using System.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class ZamowienieDostawcyTests
{
    const string Service = "WSZamowienie", Ns = "http://services.example/";

    static string Call(string method, params object[] p) => Soap.Call(Service, Ns, method, X(p)).Value;
    static System.Collections.Generic.Dictionary<string, string>[] Rows(string method, params object[] p) => Soap.Rows(Soap.Call(Service, Ns, method, X(p)));
    static string X(params object[] p) => string.Concat(p.Chunk(2).Select(c => $"<{c[0]}>{c[1]}</{c[0]}>"));
    static string Id(string sql) => Soap.Sql(sql);
    static string Art() => Id($"insert into artykul (prefiks, indeks) values ('{Soap.Unique("ZD")}', 'X') returning art_id");
    static string Kontr() => Id($"insert into kontrahent (skrot) values ('{Soap.Unique("ZD")}') returning kontr_id");
    static string Filia() => Id($"insert into filia (skrot) values ('{Soap.Unique("ZD")}') returning filia_id");

    [Fact]
    public void ProposalsComeFromPendingItemsAndMinMaxStock()
    {
        string f = Filia(), k = Kontr(), m = Id($"insert into magazyn (filia_id) values ({f}) returning nr_mag"), a = Art(), b = Art(), c = Art();
        Id($"update artykul set opakowanie = 4 where art_id = {a}; insert into artykul_dostawca select art_id, {k}, 'S' from artykul where art_id in ({a}, {b}, {c}); " +
           $"insert into stan_magazynowy (art_id, nr_mag, stan, stan_min, stan_max, stan_wz) values ({a}, {m}, 2, 5, 10, 1), ({b}, {m}, 1, 3, 6, 0), ({c}, {m}, 9, 3, 6, 0)");
        Id($"with r as (insert into dokument_magazynowy (rodzaj, filia_id) values ('RZ', {f}) returning dokmag_id) insert into pozycja_oczekujaca (kontr_id, indeks, ilosc, art_id, dokmag_id, filia_id, dostepna) " +
           $"select {k}, 'X', 2, x, dokmag_id, {f}, d from r, (values ({a}, 'N'), ({b}, 'N'), ({c}, 'T')) v(x, d)");
        Assert.Equal($"{a},{b}", string.Join(",", Rows("ZwrocListeOczekujacychDoZamowienia", "filia_id", f).Select(r => r["art_id"]).OrderBy(int.Parse)));
        object[] P(string prefiks) => new object[] { "dost_id", k, "nr_mag", m, "prefiks", prefiks, "uwzglednij_zam", "false", "uwzglednij_opakowanie", "true", "zam_do_max", "true",
            "uwzglednij_wz", "true", "zamDoMaxBezMin", "false", "dataOd", "2024-01-01T00:00:00", "dataDo", "2030-01-01T00:00:00", "filiId", f, "rotacja", "" };
        Assert.Equal($"{a}:12.000 {b}:5.000", string.Join(" ", Rows("ZwrocListeZamowieniaMinMax", P("")).OrderBy(r => int.Parse(r["art_id"])).Select(r => r["art_id"] + ":" + r["ilosc"])));
        Assert.Empty(Rows("ZwrocListeZamowieniaMinMax", P("NIEMA")));
    }

    [Fact]
    public void OnlineSupplierIsSavedReadAndDeleted()
    {
        string f = Filia(), k = Kontr(), n = new Random().Next(100000, int.MaxValue).ToString();
        string Zapisz(int spr) => Call("ZapiszDostawceOnline", "dost_id", k, "ws1", "http://a", "ws2", "http://b", "aktywny", 84, "pobierzDok", 78, "filia_id", f,
            "ediMpRef", "E1", "ediStd", "S1", "sprawdzStanCene", spr, "k_fiks", "F1", "k_motonet", "M1", "k_pin", "P1");
        Assert.Equal("true", Zapisz(84));
        var r = Rows("ZwrocDaneDostawcyOnline", "dost_id", k, "filia_id", f).Single();
        Assert.Equal("http://a|E1|P1|T", $"{r["adres_ws1"]}|{r["edi_mp_ref"]}|{r["pin"]}|{r["sprawdz_stan_cene"]}");
        Assert.Equal("true", Zapisz(78));
        Assert.Equal("I", Id($"select string_agg(rodzaj, ',') from dostawca_online where kontr_id = {k}"));
        Id($"insert into dostawca_online (kontr_id, filia_id, rodzaj) values ({k}, {f}, 'M'); update kontrahent set nr_interfejsu = {n} where kontr_id = {k}");
        Assert.Equal(k, Rows("ZwrocDostawceMPF", "filia_id", f).Single()["kontr_id"]);
        Assert.DoesNotContain(Rows("ZwrocDostawceMPFGlownaFilia"), x => x["kontr_id"] == k);
        Assert.Equal($"{k} 0", $"{Call("ZwrocKontrIdDlaInterfejsu", "nr_interfejsu", n)} {Call("ZwrocKontrIdDlaInterfejsu", "nr_interfejsu", -5)}");
        Assert.Equal("1 0", $"{Call("UsunDostawceOnline", "dos_id", r["dos_id"])} {Call("UsunDostawceOnline", "dos_id", r["dos_id"])}");
    }

    static string Tabela(params string[] wiersze) =>
        "<dtNumery><xs:schema id=\"D\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\" xmlns:msdata=\"urn:schemas-microsoft-com:xml-msdata\"><xs:element name=\"D\" msdata:IsDataSet=\"true\" " +
        "msdata:MainDataTable=\"N\"><xs:complexType><xs:choice minOccurs=\"0\" maxOccurs=\"unbounded\"><xs:element name=\"N\"><xs:complexType><xs:sequence>" +
        string.Concat("dostnumery_id fiks motonet pin glowne".Split().Select(c => $"<xs:element name=\"{c}\" type=\"xs:{(c[0] == 'd' ? "int" : "string")}\" minOccurs=\"0\"/>")) +
        "</xs:sequence></xs:complexType></xs:element></xs:choice></xs:complexType></xs:element></xs:schema><diffgr:diffgram xmlns:diffgr=\"urn:schemas-microsoft-com:xml-diffgram-v1\"><D xmlns=\"\">" +
        string.Concat(wiersze.Select(w => w.Split('|')).Select(w => $"<N><dostnumery_id>{w[0]}</dostnumery_id><fiks>{w[1]}</fiks><glowne>{w[2]}</glowne></N>")) + "</D></diffgr:diffgram></dtNumery>";

    [Fact]
    public void SupplierAccountNumbersAreSavedMainSetAndUsed()
    {
        string f = Filia(), k = Kontr(), dos = Id($"insert into dostawca_online (kontr_id, filia_id, rodzaj) values ({k}, {f}, 'I') returning dos_id");
        string Zapisz(object d, params string[] w) => Soap.Call(Service, Ns, "ZapiszNumeryDostawcyOnLine", X("dos_id", d) + Tabela(w)).Value;
        Assert.Equal("true false", $"{Zapisz(dos, "0|A|T", "0|B|N")} {Zapisz(-1, "0|C|N")}");
        var n = Rows("ZwrocNumeryDostawcyOnline", "dos_id", dos);
        Assert.Equal("true", Zapisz(dos, $"{n[0]["dostnumery_id"]}|A2|T", "0|C|N"));
        n = Rows("ZwrocNumeryDostawcyOnline", "dos_id", dos);
        Assert.Equal("A2,C", string.Join(",", n.Select(r => r["fiks"])));
        string a = n[0]["dostnumery_id"], c = n[1]["dostnumery_id"];
        Assert.Equal("true false", $"{Call("UstawGlowneNumery", "dos_id", dos, "dostnumery_id", c)} {Call("UstawGlowneNumery", "dos_id", dos, "dostnumery_id", -1)}");
        Assert.Equal("N,T", Id($"select string_agg(glowne, ',' order by dostnumery_id) from dostawca_numery where dos_id = {dos}"));
        string z = Id($"insert into zamowienie (filia_id, kontr_id) values ({f}, {k}) returning zam_id");
        Soap.Respond(Service, Ns, "AktualizujDostNumery", X("zam_id", z, "dostnumery_id", c));
        Assert.Equal("true false", $"{Call("SprawdzUzycieNumerowDostawcyOnLine", "dostnumery_id", c)} {Call("SprawdzUzycieNumerowDostawcyOnLine", "dostnumery_id", a)}");
    }

    [Fact]
    public void OnlineOrderResponsesAreSavedPerLine()
    {
        int p = new Random().Next(100000000, int.MaxValue - 10);
        string Zapisz(params (int poz, decimal ilosc, string kom)[] o) => Call("ZapiszSzczegolyOdpowiedziPozycji", "odpowiedzi", string.Concat(o.Select(x =>
            $"<ZamowienieSzczegolyOdpowiedziDto>{X("PozId", x.poz, "Ilosc", x.ilosc, "Cena", 9.5, "DataDostawy", "2024-05-06T00:00:00", "Komunikat", x.kom)}</ZamowienieSzczegolyOdpowiedziDto>")));
        Assert.Equal("true true false", $"{Zapisz((p, 2, "ok"), (p + 1, 3, "brak"))} {Zapisz((p, 1, "czesc"))} {Zapisz()}");
        Assert.Equal("1.000 czesc 9.50 2024-05-06,3.000 brak 9.50 2024-05-06", Id($"select string_agg(ilosc || ' ' || komunikat || ' ' || cena || ' ' || data_dostawy::date, ',' order by poz_id) " +
            $"from zamowienie_odpowiedz where poz_id in ({p}, {p + 1})"));
    }
}

using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class DokumentWzTests
{
    const string Service = "WSDokument", Ns = "http://selrotro.example/";

    static XElement Call(string method, string body) => Soap.Call(Service, Ns, method, body);
    static string X(params object[] p) => string.Concat(p.Chunk(2).Select(c => $"<{c[0]}>{c[1]}</{c[0]}>"));
    static string Ints(string name, params object[] i) => $"<{name}>{string.Concat(i.Select(x => $"<int>{x}</int>"))}</{name}>";
    static string[] Pole(XElement tabela, string pole) => Soap.Rows(tabela).Select(r => r[pole]).ToArray();
    static string Kontr(string nip = "") => Soap.Sql($"insert into kontrahent (skrot, nip) values ('{Soap.Unique("DW")}', '{nip}') returning kontr_id");
    static string Art() => Soap.Sql($"insert into artykul (prefiks, indeks) values ('{Soap.Unique("DW")}', 'X') returning art_id");
    static string Dok(string rodzaj, object kontr, string status = "N", string docelowo = "") => Soap.Sql("insert into dokument_magazynowy (rodzaj, " +
        $"kontr_id, status, docelowo, filia_id, nr_mag) values ('{rodzaj}', {kontr}, '{status}', '{docelowo}', 1, 1) returning dokmag_id");
    static string Poz(object dok, object art, object ilosc, object zrodlo = null) => Soap.Sql("insert into dokmag_pozycja (dokmag_id, art_id, " +
        $"ilosc, cena, pozmag_id_zrodlo) values ({dok}, {art}, {ilosc}, 10, {zrodlo ?? "null"}) returning pozmag_id");

    [Fact]
    public void WzScanCountsPositionsMarksTheWzAndDropsItsOpenShortages()
    {
        string k = Kontr(), wz = Dok("WZ", k), a = Poz(wz, Art(), 5), b = Poz(wz, Art(), 2), pz = Poz(Dok("PZ", k), Art(), 1);
        foreach (var (poz, q) in new[] { (a, "2"), (a, "1.5"), (b, "1"), (pz, "1") })
            Call("DoliczArtykulNaLiscieZeskanowanychPozycjiWz", X("pozId", poz, "ilosc", q, "uzytId", 4));
        Assert.Equal(new[] { $"{a}3.500", $"{b}1.000", $"{pz}0" }, Call("ZwrocIloscZeskanowanychDlaPozycjiWz", Ints("pozycjeWz", a, b, pz)).Elements().Select(e => e.Value));
        string Skanowany() => Call("SprawdzCzySkanowany", X("dokmagId", wz)).Value;
        Assert.Equal("false", Skanowany());
        Call("OznaczWzJakoZeskanowany", X("dokmagId", wz, "uzytId", 7));
        Assert.Equal("true", Skanowany());
        Soap.Sql($"with w as (insert into wydanie (dokmag_id) values ({wz}) returning wydanie_id) insert into wydanie_brak (wydanie_id, pozmag_id, ilosc, " +
            $"uwzgledniony) select wydanie_id, p, 1, u from w, (values ({a}, 'N'), ({b}, 'T')) v (p, u)");
        Call("UsunBrakiMagazynowe", $"<command>{X("DokmagId", wz)}</command>");
        Assert.Equal($"{b}", Soap.Sql($"select string_agg(pozmag_id::text, ',') from wydanie_brak where pozmag_id in ({a}, {b})"));
    }

    [Fact]
    public void WzsAreListedForInvoicingSplitOntoNewWzsAndRepriced()
    {
        string nip = Soap.Unique("N"), k = Kontr(nip), k2 = Kontr(nip), w1 = Dok("WZ", k, "N", "F"), w2 = Dok("WZ", k2, "N", "F"), a = Art(), wzd = Dok("WZD", k);
        string p1 = Poz(w1, a, 2), p2 = Poz(w1, Art(), 3);
        Dok("WZ", k, "N", "P"); Dok("WZ", k, "A", "F"); Dok("WZD", k, "Z");
        Assert.Equal(new[] { w1, w2 }, Pole(Call("ZaladujWZDoFakturowania", X("kontr_id", k, "docelowo_in", "FX", "filia_id", 1, "nipx", nip)), "dokmag_id"));
        Assert.Equal(new[] { wzd }, Pole(Call("ZaladujWZDNaRW", X("kontr_id", k, "filia_id", 1)), "dokmag_id"));
        string Nowa(object kontr) => Call("UtworzNowaWZPrzeniesienie", X("kontr_id", kontr, "uzyt_id", 4, "kurs", 2, "nr_waluty", 1, "nr_magazynu", 1, "filia_id", 1)).Value;
        var n = Nowa(k).Split('|');
        Assert.Equal($"{Soap.Sql($"select numer from dokument_magazynowy where dokmag_id = {n[0]} and numer like 'WZ/%'")} ", n[1] + " " + Nowa(-1));
        string Wydziel(object nowa, object poz) => Call("WydzielNowaWZ", Ints("lista_pozid", poz) + X("dokmag_id_new", nowa, "sposob_podsum", 0, "uzyt_id", 4, "filia_id", 1, "kontr_id", k2)).Value;
        Assert.Equal(n[1], Wydziel(n[0], p1));
        Assert.Equal($"{k}:2.0000,{k2}:1.0000", Soap.Sql("select string_agg(d.kontr_id || ':' || d.kurs, ',' order by pozmag_id) from dokmag_pozycja join dokument_magazynowy d " +
            $"using (dokmag_id) where pozmag_id in ({p1}, {p2}) and numer in ('{n[1]}', '{Wydziel(0, p2)}')"));
        Soap.Sql($"insert into cena_specjalna values ({a}, {k}, 33, current_date, current_date)");
        Assert.Equal("true", Call("PrzeliczCenyNaWZ", X("dok_id", n[0], "kontr_id", k, "uzyt_id", 4, "sposob_podsumowania", 0)).Value);
        Assert.Equal("33.00", Soap.Sql($"select cena from dokmag_pozycja where pozmag_id = {p1}"));
    }

    [Fact]
    public void ContractorOfDocumentsPzAndReservationsIsChanged()
    {
        string k = Kontr(), k2 = Kontr(), a = Art(), fa = Soap.Sql($"insert into dokument (kontr_id, typ) values ({k}, 'FA') returning dok_id"),
            pg = Soap.Sql($"insert into dokument (kontr_id, typ) values ({k}, 'PG') returning dok_id"), wz = Dok("WZ", k), pz = Dok("PZ", k), rz = Dok("RZ", k);
        Poz(wz, a, 1);
        Soap.Sql($"update dokument_magazynowy set doksp_id = {fa} where dokmag_id = {wz}; insert into cena_specjalna values ({a}, {k2}, 21, current_date, current_date)");
        string Zmien(object dok, string rodzaj) => Call("ZmienKontrahentaDokumentu", X("dok_id", dok, "rodzaj", rodzaj, "przelicz_ceny", "true", "kontr_id", k2,
            "uzyt_id", 4, "sposob_podsumowania", 0, "kontrKasaPG", "false")).Value;
        Assert.Equal("true false", $"{Zmien(fa, "FA")} {Zmien(pg, "PG")}");
        Assert.Equal("true", Call("ZmienKontrahentaDokumentuPZ", X("dok_id", pz, "kontr_id", k2, "kontr_skrot", "DOST", "fiks", "F1", "uzyt_id", 5)).Value);
        Assert.Equal("true", Call("ZmienKontrahentaNaRZOczek", Ints("lista", rz, wz) + X("kontr_id_new", k, "nr_waluty", 2, "filia_id", 3, "nr_mag", 4, "uzyt_id", 5, "przelicz_ceny", "false")).Value);
        Assert.Equal($"{k2}:21.00:4,{k2}:F1:5,{k}:2:5", Soap.Sql("select string_agg(concat_ws(':', kontr_id, coalesce(fiks, (select cena::text from dokmag_pozycja " +
            $"p where p.dokmag_id = d.dokmag_id), nr_waluty::text), zmienil), ',' order by dokmag_id) from dokument_magazynowy d where dokmag_id in ({wz}, {pz}, {rz})"));
    }

    [Fact]
    public void SupplierReturnSourcesLeaveOutReturnedAndCorrectedQuantities()
    {
        string s = Kontr(), a = Art(), r = Art(), pz1 = Dok("PZ", s), pz2 = Dok("PZ", s), p1 = Poz(pz1, a, 10), p2 = Poz(pz2, a, 5), pr = Poz(pz2, r, 3);
        Soap.Sql($"insert into regeneracja (reg_id, artzr_id) values ({r}, {a})");
        Poz(Dok("ZD", s), a, 4, p1);
        Poz(Dok("PZK", s), a, -5, p2);
        string[] Zrodla(object art, string reg) => Soap.Rows(Call("ZwrocDokumentyPZDoZwrotu", X("art_id", art, "kontr_id", s, "nr_mag", 0, "regeneracja", reg,
            "zwrotMM", "false"))).Select(w => w["pozmag_id"] + ":" + w["do_zwrotu"]).ToArray();
        Assert.Equal(new[] { $"{p1}:6.000" }, Zrodla(a, "false"));
        Assert.Equal(new[] { $"{p1}:6.000", $"{pr}:3.000" }, Zrodla(r, "true"));
        Assert.Equal(new[] { a }, Pole(Call("ZwrocDanePozycjiRegenerowanejDoZwrotu", X("pozreg_id", pr)), "artzr_id"));
        Assert.Empty(Soap.Rows(Call("ZwrocDanePozycjiRegenerowanejDoZwrotu", X("pozreg_id", p1))));
        Assert.Equal(new[] { "0.000", "3.000" }, Pole(Call("ZaladujPzKDlaKorekty", X("dok_id", pz2)), "ilosc_po_korektach"));
    }
}

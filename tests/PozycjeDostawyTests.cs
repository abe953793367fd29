using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class PozycjeDostawyTests
{
    const string Service = "WSPozycje", Ns = "http://vendor.example/";

    static XElement Call(string method, string body) => Soap.Call(Service, Ns, method, body);
    static string X(params object[] p) => string.Concat(p.Chunk(2).Select(c => $"<{c[0]}>{c[1]}</{c[0]}>"));
    static string[] Pole(XElement tabela, string pole) => Soap.Rows(tabela).Select(r => r[pole]).ToArray();
    static string Id(string sql) => Soap.Sql(sql);
    static string Art() => Id($"insert into artykul (prefiks, indeks) values ('{Soap.Unique("PD")}', 'X') returning art_id");
    static string Dok(string rodzaj, object k, string status = "N") => Id("insert into dokument_magazynowy (rodzaj, kontr_id, filia_id, status, numer) " +
        $"values ('{rodzaj}', {k}, {k}, '{status}', '{Soap.Unique(rodzaj)}') returning dokmag_id");
    static string Poz(object dok, object art, object ilosc, object zrodlo = null) => Id("insert into dokmag_pozycja (dokmag_id, art_id, ilosc, cena, " +
        $"pozmag_id_zrodlo) values ({dok}, {art}, {ilosc}, 10, {zrodlo ?? "null"}) returning pozmag_id");
    static string Kontr() => Id($"insert into kontrahent (skrot) values ('{Soap.Unique("PD")}') returning kontr_id");

    [Fact]
    public void PendingPositionsAreMatchedWithDeliveriesAndPz()
    {
        string k = Kontr(), a = Art(), b = Art(), pzd = Dok("PZD", k), da = Poz(pzd, a, 8), pz = Dok("PZ", k), pa = Poz(pz, a, 3, da);
        Poz(pzd, b, 1);
        string Oczek(object art, int ilosc, string poz = "null") => Id("insert into pozycja_oczekujaca (kontr_id, filia_id, indeks, art_id, ilosc, pozmag_id) " +
            $"values ({k}, {k}, 'X', {art}, {ilosc}, {poz}) returning poz_id");
        string o1 = Oczek(a, 5), o2 = Oczek(b, 2), o3 = Oczek(a, 1, pa);
        Assert.Equal(new[] { o1, o2 }, Pole(Call("ZaladujPozycjeOczekujace", X("kontr_id", k, "filia_id", k)), "poz_id"));
        string Dostawy(string m, object dok, string komis = "false") => string.Join(",", Pole(Call(m, X("dok_id", dok, "poz_id_dost", 0, "komis", komis)), "pozostalo"));
        Assert.Equal(("5.000,1.000", ""), (Dostawy("ZwrocPozycjeDokumentuDostawyTylkoPzd", pzd), Dostawy("ZwrocPozycjeDokumentuDostawy", pzd, "true")));
        Assert.Equal("5", Call("SprawdzIloscWDostawie", X("pozId", o1)).Value);
        Assert.Equal(new[] { "2.000" }, Pole(Call("ZwrocPozycjePozostaleNaPZ", X("dokmag_id", pz)), "pozostalo"));
        Assert.Equal("true", Call("ZmienDocelowoPozycji", Soap.Array("lista_poz", pa) + X("dok_id", pz, "rodzaj", "K", "uzyt_id", 7)).Value);
        Assert.Equal("K7", Id($"select docelowo || zmienil from dokmag_pozycja where pozmag_id = {pa}"));
        string Usun(object poz) => Call("UsunPozycjeOczekujaca", X("poz_id", poz, "uzyt_id", 7, "sposob_podsumowania", 0, "filia_id", k)).Value;
        Assert.Equal("true false", $"{Usun(o1)} {Usun(o3)}");
    }

    [Fact]
    public void ReturnDocumentPositionsShowAndSumTheirPzSources()
    {
        string k = Kontr(), a = Art(), b = Art(), pz = Dok("PZ", k), p1 = Poz(pz, a, 9), p2 = Poz(pz, b, 9), w1 = Dok("WZD", k), w2 = Dok("WZD", k), w3 = Dok("WZD", k, "A");
        Poz(w1, a, 2, p1); Poz(w1, b, 1, p2); Poz(w2, a, 3, p1); Poz(w3, a, 4, p1);
        var numer = Id($"select numer from dokument_magazynowy where dokmag_id = {pz}");
        Assert.Equal(new[] { numer, numer }, Pole(Call("ZwrocPozycjeDokumentuZwrotu", X("dok_id", w1)), "numer_pz"));
        Assert.Empty(Soap.Rows(Call("ZwrocPozycjeDokumentuZwrotu", X("dok_id", pz))));
        var zd = Soap.Rows(Call("ZwrocPozycjeDokumentuZwrotuTowrzenieZD", $"<dok_id>{string.Concat(new[] { w1, w2, w3 }.Select(w => $"<int>{w}</int>"))}</dok_id>"));
        Assert.Equal(new[] { $"{a} {p1} 5.000 10.00", $"{b} {p2} 1.000 10.00" }, zd.Select(r => $"{r["art_id"]} {r["pozmag_id_zrodlo"]} {r["ilosc"]} {r["cena"]}"));
    }

    [Fact]
    public void MmPositionsAreAddedEditedAndRemovedWithinStock()
    {
        string a = Art(), b = Art(), mag = Id("insert into magazyn (nazwa) values ('MM') returning nr_mag"), mm = Id("insert into dokument (typ, w_przygotowaniu) values ('MM', 'T') returning dok_id");
        Soap.Sql($"insert into stan_magazynowy (art_id, nr_mag, stan) values ({a}, {mag}, 5), ({b}, {mag}, 2)");
        string Stworz(object art, int ilosc) => Call("StworzPozycjeMM", X("doksp_id", mm, "art_id", art, "nr_magazynu", mag, "ilosc", ilosc, "cena", 10, "nr_stawki_vat", 1, "uzyt_id", 7, "sposob_podsumowania", 0)).Value;
        string pa = Stworz(a, 3), pb = Stworz(b, 2);
        Assert.Equal("", Stworz(a, 3));
        string Edytuj(object poz, int przed, int po) => string.Join(" ", Soap.Respond(Service, Ns, "EdytujPozycjeMM", X("doksp_id", mm, "poz_id", poz, "art_id", a, "nr_magazynu", mag,
            "ilosc_przed", przed, "ilosc_po", po, "cena", 12, "nr_stawki_vat", 2, "uzyt_id", 7)).Elements().Select(e => e.Value));
        Assert.Equal(($"true {pa}", $"false {pa}"), (Edytuj(pa, 3, 5), Edytuj(pa, 3, 4)));
        Assert.Equal("5.000 12.00 2,2.000 10.00 1", Id($"select string_agg(concat_ws(' ', ilosc, cena, nr_stawki), ',' order by poz_id) from dokument_pozycja where dok_id = {mm}"));
        string Usun() => Call("UsunPozycjeMM", Soap.Array("listaPozycji", pb) + X("nr_magazynu", mag)).Value;
        Assert.Equal("true false", $"{Usun()} {Usun()}");
    }
}

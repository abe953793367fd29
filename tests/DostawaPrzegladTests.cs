using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class DostawaPrzegladTests
{
    const string Service = "WSDostawa", Ns = "http://service.example/";

    static XElement Call(string method, string body) => Soap.Call(Service, Ns, method, body);
    static string X(params object[] p) => string.Concat(p.Chunk(2).Select(c => $"<{c[0]}>{c[1]}</{c[0]}>"));
    static string[] Pole(XElement wynik, string pole) => wynik.Descendants().Where(e => e.Name.LocalName == pole).Select(e => e.Value).ToArray();
    static string Id(string sql) => Soap.Sql(sql);
    static string Art() => Id($"insert into artykul (prefiks, indeks) values ('{Soap.Unique("DP")}', 'X') returning art_id");
    static string Kontr() => Id($"insert into kontrahent (skrot) values ('{Soap.Unique("DP")}') returning kontr_id");
    static string Dok(string rodzaj, object k, string komis = "N", string status = "N") => Id("insert into dokument_magazynowy (rodzaj, kontr_id, filia_id, nr_mag, " +
        $"komisowa, status, numer) values ('{rodzaj}', {k}, {k}, {k}, '{komis}', '{status}', '{Soap.Unique(rodzaj)}') returning dokmag_id");
    static string Poz(object dok, object art, object ilosc, object zrodlo = null, object reg = null) => Id("insert into dokmag_pozycja (dokmag_id, art_id, ilosc, " +
        $"cena, pozmag_id_zrodlo, poz_id_reg) values ({dok}, {art}, {ilosc}, 10, {zrodlo ?? "null"}, {reg ?? "null"}) returning pozmag_id");
    static string Ints(string tag, params string[] ids) => $"<{tag}>{string.Concat(ids.Select(i => $"<int>{i}</int>"))}</{tag}>";

    [Fact]
    public void SupplierSymbolsMapToArticles()
    {
        string k = Kontr(), a = Art(), b = Art(), s = Soap.Unique("S");
        string Map(object art, string sym) => $"<DostawcaArtMapDto><ArtId>{art}</ArtId><Symbol>{sym}</Symbol></DostawcaArtMapDto>";
        Call("ZapiszMapowania", X("kontrId", k, "mapowanie", Map(a, s + "A") + Map(b, s + "B")));
        Call("ZapiszMapowaniePojedyncze", X("kontrId", k, "artId", a, "symbol", s + "A"));
        Call("ZapiszMapowaniePojedyncze", X("kontrId", k, "artId", a, "symbol", s + "C"));
        Assert.Equal("2", Id($"select count(*) from artykul_dostawca where art_id = {a} and kontr_id = {k}"));
        Call("AktualizujMapowaniePojedyncze", X("kontrId", k, "artId", b, "symbol", s + "D"));
        string Szukaj(string sym) => Call("ZwrocArtykulNaPodstawieSymbolu", X("kontrId", k, "symbol", sym))?.Value;
        Assert.Equal((a, a, b, null), (Szukaj(s.ToLower() + "a"), Szukaj(s + "C"), Szukaj(s + "D"), Szukaj(s + "B")));
    }

    [Fact]
    public void OnlineSuppliersAndBranchesAreListed()
    {
        string f = Id($"insert into filia (skrot) values ('{Soap.Unique("F")}') returning filia_id"), k1 = Kontr(), k2 = Kontr();
        Soap.Sql("insert into dostawca_online (kontr_id, filia_id, rodzaj, adres_ws1, fiks, motonet, pin) values " +
            $"({k1}, {f}, 'I', 'http://127.0.0.1/a', 'F1', 'M1', '1'), ({k2}, {f}, 'I', 'http://127.0.0.1/b', 'F2', 'M2', '2'), " +
            $"({k1}, {f}, 'S', null, 'F1', null, null), ({k2}, {f}, 'M', 'http://127.0.0.1/m', 'FM', 'MM', '9')");
        string[] Lista(string m, string pole, object filia) => Soap.Rows(Call(m, X(m == "ZwrocDostawceMpf" ? "filiaId" : "filia_id", filia))).Select(r => r[pole]).ToArray();
        Assert.Equal(new[] { "F1", "F2" }, Lista("PobierzDostawcowInternetowych", "fiks", f).Order());
        Assert.Equal(new[] { k1 }, Lista("ZwrocDostawcowOnLineStanCeny", "kontr_id", f));
        Assert.Equal(new[] { "http://127.0.0.1/m" }, Lista("ZwrocDostawceMpf", "adres_ws1", f));
        Assert.Empty(Lista("ZwrocDostawceMpf", "adres_ws1", 0));
        Assert.Contains(f, Pole(Call("GetBranches", ""), "BranchId"));
    }

    [Fact]
    public void DeliveriesArticlesAndTheirLinksAreLookedUp()
    {
        string k = Kontr(), a = Art(), b = Art(), pzd = Dok("PZD", k), kom = Dok("PZD", k, "T");
        Dok("PZD", k, "N", "Z");
        string d1 = Poz(pzd, a, 8), pz = Dok("PZ", k), pa = Poz(pz, a, 3, d1), pz2 = Dok("PZ", k), wzd = Dok("WZD", k);
        Poz(pzd, b, 2); Poz(pz2, b, 1); Poz(wzd, a, 1, pa);
        string Naglowki(bool komis, bool zwykle) => string.Join(",", Pole(Call("GetUncheckedPzDDocumentsPerUser",
            X("contractorId", k, "branchId", k, "showOnlyComissionDelivery", komis.ToString().ToLower(), "showOnlyNormalDelivery", zwykle.ToString().ToLower())), "DokspId"));
        Assert.Equal(($"{pzd},{kom}", kom, pzd), (Naglowki(false, false), Naglowki(true, false), Naglowki(false, true)));
        Assert.Equal(new[] { "3.000", "0" }, Pole(Call("GetAllPositionsOfPzDDocuments", X("documentId", pzd, "nrMagazynu", k)), "IloscPrzyjeta"));
        Assert.Empty(Pole(Call("GetAllPositionsOfPzDDocuments", X("documentId", pzd, "nrMagazynu", 0)), "PozId"));
        Assert.Equal(new[] { pz2 }, Soap.Rows(Call("ZwrocDokumentyPZKontrahneta", X("kontr_id", k, "filia_id", k))).Select(r => r["dokmag_id"]));
        Assert.Equal(new[] { pa }, Soap.Rows(Call("ZwrocDostawyDlaArtykulu", X("art_id", a, "nr_magazynu", k))).Select(r => r["pozmag_id"]));
        Assert.Equal(new[] { "WZD" }, Soap.Rows(Call("ZwrocBlokadyDostawy", X("poz_id_pz", pa))).Select(r => r["rodzaj"]));
        Assert.Equal($"{pa}|{a}", string.Join("|", Soap.Strings(Call("ZwrocPozycjeNaRw", X("dokspId", pzd))).Single().Split('|')[..2]));
        string zd = Dok("ZD", k), reg = Poz(zd, b, 1), z = Poz(zd, a, 1, pa, reg);
        var dane = Call("ZwrocDaneDokumentuZDOrazPowiazanejRegeneracji", X("id", zd));
        Assert.Equal($"{z} {reg}", string.Join(" ", Pole(dane, "PositionId").Concat(Pole(dane, "RegenerationPositionId"))));
    }

    [Fact]
    public void InboundHistoryIsSavedConfirmedAndRead()
    {
        string k = Kontr(), a = Art(), b = Art(), pzd = Dok("PZD", k), d1 = Poz(pzd, a, 8), d2 = Poz(pzd, b, 2), nr = Soap.Unique("IN");
        Poz(Dok("PZ", k), a, 3, d1);
        string Wpis(object id, object poz, object art, int ilosc, bool potw) => X("Id", id, "DocumentNumber", nr, "PositionId", poz, "ArticleId", art,
            "Quantity", ilosc, "Confirmed", potw.ToString().ToLower(), "UserId", 5);
        string i1 = Call("SaveInboundHistory", X("positions", Wpis(0, d1, a, 3, true))).Value, i2 = Call("SaveInboundHistory", X("positions", Wpis(0, d2, b, 2, false))).Value;
        bool Potwierdzony(string numer) => Call("IsDocumentConfirmed", X("documentNumber", numer)).Value == "true";
        Assert.False(Potwierdzony(nr));
        Call("UpdateInboundHistory", X("document", Wpis(i2, d2, b, 1, true)));
        Assert.Equal((true, false), (Potwierdzony(nr), Potwierdzony(nr + "X")));
        var naStanie = Call("GetInboundedPositions", Ints("positions", d1, d2));
        Assert.Equal($"{d1} 3.000", string.Join(" ", Pole(naStanie, "PositionId").Concat(Pole(naStanie, "OnStock"))));
        Assert.Equal("1.000", Pole(Call("GetSinglePostionByPositionID", X("doc", X("PositionId", d2))), "Quantity").Single());
        Assert.Equal(new[] { i1, i2 }, Pole(Call("LoadInboundSupplies", X("positions", $"<InboundSupply>{X("PositionId", d1)}</InboundSupply><InboundSupply>{X("PositionId", d2)}</InboundSupply>")), "Id"));
    }
}

using System;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class DostawaBrakiTests
{
    const string Service = "WSDostawa", Ns = "http://service.example/";

    static XElement R(string method, params object[] p) => Soap.Respond(Service, Ns, method, X(p));
    static string V(string method, params object[] p) => R(method, p).Element(XName.Get(method + "Result", Ns))?.Value;
    static string O(XElement r, string name) => r.Element(XName.Get(name, Ns))?.Value;
    static string X(params object[] p) => string.Concat(p.Chunk(2).Select(c => $"<{c[0]}>{c[1]}</{c[0]}>"));
    static string Sql(string s) => Soap.Sql(s);
    static string Id(string sql, string id = "dokmag_id") => Sql(sql + " returning " + id);
    static string Art() => Id($"insert into artykul (prefiks, indeks) values ('DB', '{Soap.Unique("I")}')", "art_id");
    static string Dok(string rodzaj, object k, object m) => Id($"insert into dokument_magazynowy (rodzaj, kontr_id, filia_id, nr_mag) values ('{rodzaj}', {k}, 1, {m})");
    static string Poz(object d, object a, object ilosc, int cena = 5) => Id($"insert into dokmag_pozycja (dokmag_id, art_id, ilosc, cena) values ({d}, {a}, {ilosc}, {cena})", "pozmag_id");
    static string Stany(object m, params object[] a) => string.Join(" ", a.Select(x => Sql($"select coalesce(sum(stan), 0)::int from stan_magazynowy where art_id = {x} and nr_mag = {m}")));
    static (string k, string m) Dostawca(params object[] stany)
    {
        string k = Id($"insert into kontrahent (skrot) values ('{Soap.Unique("DB")}')", "kontr_id"), m = Id("insert into magazyn (filia_id, nazwa) values (1, 'DB')", "nr_mag");
        Sql($"insert into lokalizacja (nr_mag, nazwa, zwroty) values ({m}, 'ZWROTY', 'T')");
        foreach (var s in stany.Chunk(2))
            Sql($"insert into stan_magazynowy (art_id, nr_mag, stan) values ({s[0]}, {m}, {s[1]})");
        return (k, m);
    }

    [Fact]
    public void ShortagesOfADeliveryTakeStockOffAndFoundGoodsComeBackToTheReturnsLocation()
    {
        string a = Art(), b = Art();
        var (k, m) = Dostawca(a, 10, b, 4);
        string pzd = Dok("PZD", k, m), pa = Poz(pzd, a, 10), pb = Poz(pzd, b, 4);
        string Braki(object wzd, object poz, object ilosc) => V("AktualizujPozycjeBraki_WZD", "dokmag_id", wzd, "doksp_id", pzd, "poz_id", poz, "ilosc", ilosc, "uzyt_id", 7, "braki", "true");
        Assert.Equal("true", Braki(0, pa, 3));
        var wzd = Soap.Rows(Soap.Call(Service, Ns, "ZaladujBrakiWDostwaie", X("dok_id", pzd))).Single()["dokmag_id"];
        Assert.Equal("false true", Braki(wzd, pb, 5) + " " + Braki(wzd, pb, 2));
        Assert.Equal("7 2", Stany(m, a, b));
        var r = R("AktualizujPozycjeBraki_WZD", "dokmag_id", wzd, "doksp_id", pzd, "poz_id", pa, "ilosc", 1, "uzyt_id", 7, "braki", "true");
        Assert.Equal($"{a} 2.000 ZWROTY", string.Join(" ", r.Descendants().Where(e => new[] { "ArtId", "Ilosc", "Nazwa" }.Contains(e.Name.LocalName)).Select(e => e.Value)));
        var lb = Sql($"select pozmag_id from dokmag_pozycja where dokmag_id = {wzd} and art_id = {b}");
        Assert.Equal("true false", V("RozdzielPozycjeBraki", "dokmag_id", wzd, "poz_id", lb, "ilosc_stara", 2, "ilosc_nowa", 1) + " " + V("RozdzielPozycjeBraki", "dokmag_id", wzd, "poz_id", lb, "ilosc_stara", 2, "ilosc_nowa", 1));
        Assert.Equal("true", V("ZmienIloscPlus", "poz_id", pa, "ile_plus", 1.5, "uzyt_id", 7));
        var set = Soap.Call(Service, Ns, "ZaladujPlusyBraki", X("kontr_id", k)).Descendants().Where(e => e.Name.LocalName == "diffgram").Elements().Elements();
        Assert.Equal("Braki:3 Plusy:1", string.Join(" ", set.GroupBy(e => e.Name.LocalName).OrderBy(g => g.Key).Select(g => $"{g.Key}:{g.Count()}")));
        Assert.Equal("1", V("SkasujDokumentBraki_WZD", "dokmag_id", wzd, "uzyt_id", 7, "filia_id", 1, "braki", "true", "uwagi", "znalezione"));
        Assert.Equal("10 4 0", Stany(m, a, b) + " " + V("SkasujDokumentBraki_WZD", "dokmag_id", wzd, "uzyt_id", 7, "filia_id", 1, "braki", "true"));
        var d = DateTime.Today.ToString("yyyy-MM-dd");
        Assert.Contains(Soap.Strings(Soap.Call(Service, Ns, "ZaladujSkasowaneBraki", X("data_skas_od", d, "data_skas_do", d, "filia_id", 1))), s => s.StartsWith(wzd + "|") && s.EndsWith("|znalezione"));
    }

    [Fact]
    public void ReturnToSupplierTakesPzGoodsOffStockUpToWhatIsLeftAndPrints()
    {
        string a = Art(), p = Sql($"select prefiks || '|' || indeks from artykul where art_id = {a}");
        var (k, m) = Dostawca(a, 5);
        string pz = Dok("PZ", k, m), pp = Poz(pz, a, 5, 7);
        Assert.Equal("5.000", Soap.Rows(Soap.Call(Service, Ns, "ZaladujDokumentyDoZwrotu", X("rodzaj", "PZ", "kontr_id", k, "filia_id", 1, "nr_magazynu", m))).Single()["do_zwrotu"]);
        var r = R("ZapiszNoweWzDZwrot", "kontr_id", k, "drukowanie_uwag", 78, "kurs", 1, "nr_waluty", 1, "uzyt_id", 7, "filia_id", 1, "nr_magazynu", m, "autoWzd", "false");
        string wzd = O(r, "dokWZZwrotu_id");
        Assert.StartsWith("WZD/", O(r, "ZapiszNoweWzDZwrotResult"));
        Assert.Equal("true", V("ZmienMagazynNaNowymPustymWzD", "dokmag_id", wzd, "nr_mag_new", m));
        string Zwrot(object ilosc) => V("UtworzPozycjeZwrotu", "art_id", a, "pozzr_id", pp, "dataPz", "2024-01-01", "ilosc", ilosc, "cena", 7, "nr_stawki_vat", 1, "uzyt_id", 7, "nr_mag", m, "dokWZD_id", wzd);
        string poz = Zwrot(3);
        Assert.Equal("-1 2", Zwrot(3) + " " + Stany(m, a));
        var imp = Soap.Strings(Soap.Call(Service, Ns, "ImportujArtykulDoZwrotu", X("prefiks", p.Split('|')[0], "indeks", p.Split('|')[1], "ilosc", 5, "KontrId", k, "nrMagazynu", m, "dokmag_id", wzd, "uzyt_id", 7, "zwrotzPzm", "false")));
        Assert.Equal($"{a}|2,000|{pp}", string.Join("|", imp.Single().Split('|').Skip(1).Take(3)));
        Assert.Equal("0 false", Stany(m, a) + " " + V("ZmienMagazynNaNowymPustymWzD", "dokmag_id", wzd, "nr_mag_new", m));
        r = R("EdytujPozycjeZwrotu", "poz_id", poz, "ilosc", 1, "nr_mag", m, "uzyt_id", 7, "filia_id", 1);
        Assert.Equal("2.000 2", r.Descendants().Single(e => e.Name.LocalName == "Ilosc").Value + " " + Stany(m, a));
        r = R("WydrukujUtworzWZdlaZwrotu", "dokmag_id", wzd, "uzyt_id", 7, "stacja", "S1", "filia_id", 1, "drukuj_wz", "true", "Uwagi", "zwrot", "Kontr_id", k, "Drukowanie_Uwag", 84, "drukuj_fizycznie_wz", "true", "nr_waluty", 1);
        Assert.Equal(wzd, O(r, "dokmag_new"));
        Assert.Equal("Z zwrot 1", Sql($"select status || ' ' || uwagi || ' ' || (select count(*) from kolejka_wydruku where dok_id = {wzd} and rodzaj = 'WZD') from dokument_magazynowy where dokmag_id = {wzd}"));
        Assert.Equal("true 5 false", V("SkasujDokumentWZdlaZrotu", "Dokmag_id", wzd, "uzyt_id", 7) + " " + Stany(m, a) + " " + V("SkasujDokumentWZdlaZrotu", "Dokmag_id", wzd, "uzyt_id", 7));
    }

    [Fact]
    public void GoodsExchangeSendsOneArticleBackAndReceivesAnotherOnAPz()
    {
        string a = Art(), b = Art();
        var (k, m) = Dostawca(a, 4);
        string pp = Poz(Dok("PZ", k, m), a, 4), wzd = Dok("WZD", k, m), zt = Dok("ZT", k, m), zb = Poz(zt, b, 2, 9);
        Assert.NotEqual("-1", V("UtworzPozycjeZwrotu", "art_id", a, "pozzr_id", pp, "dataPz", "2024-01-01", "ilosc", 4, "cena", 5, "nr_stawki_vat", 1, "uzyt_id", 7, "nr_mag", m, "dokWZD_id", wzd));
        object[] Parametry(string w) => new object[] { "dokwzd_id", wzd, "dokzt_id", zt, "uzyt_id", 7, "stacja", "S1", "filia_id", 1, "kontrZr_id", k, "kontrDoc_id", k, "nr_magazynu", m,
            "nr_waluty", 1, "aktualizacja_stanow", "true", "aktualizacja_cenZak", "true", "aktualizacja_zamowien", 78, "w_przygotowaniu", w };
        var r = R("ZapiszDokumentZamianyTowarowej", Parametry("false"));
        Assert.Equal($"true {zt} {wzd}", $"{O(r, "ZapiszDokumentZamianyTowarowejResult")} {O(r, "dokZt_id_new")} {O(r, "dokWzd_id_new")}");
        Assert.Equal("0 2 9.00 Z", Stany(m, a, b) + " " + Sql($"select cena_zakupu || ' ' || (select status from dokument_magazynowy where dokmag_id = {wzd}) from artykul where art_id = {b}"));
        Sql($"update dokmag_pozycja set ilosc = 3 where pozmag_id = {zb}");
        r = R("EdytujDokumentZamianyTowarowej", Parametry("false"));
        Assert.NotEqual("-1", O(r, "dokPZ_id_new"));
        Assert.Equal("3 1", Stany(m, b) + " " + Sql($"select count(*) from dokument_magazynowy where rodzaj = 'PZ' and dokmag_id_zrodlowy = {zt}"));
        Assert.Equal("true 4 0 false", V("UsunDokumentZT", "dokZT_id", zt, "dokWzD_id", wzd) + " " + Stany(m, a, b) + " " + V("UsunDokumentZT", "dokZT_id", zt, "dokWzD_id", wzd));
    }
}

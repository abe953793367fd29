using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class DokumentKorektyTests
{
    const string Service = "WSDokument", Ns = "http://selrotro.example/";

    static XElement Call(string method, string body = "") => Soap.Call(Service, Ns, method, body);
    static string V(string method, string body) => Call(method, body).Value;
    static int Id(string sql) => int.Parse(Soap.Sql(sql));
    static int Kontr() => Id($"insert into kontrahent (skrot) values ('{Soap.Unique("DK")}') returning kontr_id");
    static int Art() => Id($"insert into artykul (prefiks, indeks) values ('DK', '{Soap.Unique("")}') returning art_id");
    static void Poz(int dok, int art, int ilosc) => Soap.Sql($"insert into dokument_pozycja (dok_id, art_id, ilosc, cena) values ({dok}, {art}, {ilosc}, 10)");
    static int Dok(string kolumny, string wartosci) => Id($"insert into dokument ({kolumny}) values ({wartosci}) returning dok_id");
    static string S(string sql) => Soap.Sql(sql);
    static string X(string names, params object[] v) => string.Concat(names.Split(' ').Select((n, i) => $"<{n}>{v[i]}</{n}>"));

    [Fact]
    public void ReceiptGetsOneInvoiceAndProformaIsSaved()
    {
        int k = Kontr(), pg = Dok("kontr_id, typ, fiskalny", $"{k}, 'PG', 'T'"), fa = Dok("kontr_id", $"{k}"), pf = Dok("typ", "'PF'");
        Poz(pg, Art(), 2); Poz(pg, Art(), 3);
        string Sp(string m, int d, string r = "") => V(m, $"<doksp_id>{d}</doksp_id>{r}<uzyt_id>0</uzyt_id>");
        string Faktura() => V("UtworzFaktureDlaParagonu", X("doksp_id_par uzyt_id stacja kopia", pg, 0, "S", "true"));
        string nr = Faktura(), fv = S($"select dok_id from dokument where dok_id_zrodlowy = {pg}");
        Assert.Equal(nr, S($"select nr_dokumentu from dokument where dok_id = {fv}"));
        Assert.Equal(("", "5.000 2"), (Faktura(), S($"select sum(ilosc) || ' ' || (select kopie from kolejka_wydruku where dok_id = {fv}) from dokument_pozycja where dok_id = {fv}")));
        Assert.Equal(("true", "true"), (V("ZmienDokumentFakturaParagon", X("doksp_id_old doksp_id_new rodzaj_new sposob_podsumowania uzyt_id", fv, fa, "PG", 0, 0)),
            Sp("ZapiszProforme", pf, X("uwagi drukowanie_uwag skonto filia_id kontr_id sposob_podsumowania", "pilne", "T", "2.5", 0, k, 0))));
        Assert.Matches($"^P/.+ 5.000 0 PF/{pf} pilne 2.50$", S($"select concat_ws(' ', (select nr_dokumentu from dokument where dok_id = {fa}), (select sum(ilosc) from dokument_pozycja where dok_id = {fa}), " +
            $"(select count(*) from dokument where dok_id = {fv}), nr_dokumentu, uwagi, skonto) from dokument where dok_id = {pf}"));
        Assert.Equal(("true", "false", "true", "false"), (Sp("DefiskalizujDokument", pg), Sp("DefiskalizujDokument", pg), Sp("SkasujProformePlus", pf), Sp("SkasujProformePlus", pg)));
    }

    [Fact]
    public void PreparedCorrectionsMakeCollectiveCorrection()
    {
        int k = Kontr(), m = Id("insert into magazyn (nazwa) values ('DK') returning nr_mag"), a = Art(), fa = Dok("kontr_id", $"{k}");
        int lok = Id($"insert into lokalizacja (nr_mag, nazwa, zwroty) values ({m}, 'ZWROTY', 'T') returning lok_id");
        int Kor(char przyg) => Dok("kontr_id, typ, nr_mag, dok_id_korygowany, w_przygotowaniu", $"{k}, 'FK', {m}, {fa}, '{przyg}'");
        int k1 = Kor('T'), k2 = Kor('T'), k3 = Kor('T'), wyst = Kor('N');
        Poz(k1, a, -2); Poz(k2, a, -1); Poz(k2, Art(), 1);
        string Usun(int kor) => V("UsunKorektePrzygot", X("doksp_id doksp_id_kor uzyt_id sposob_podsumowania filia_id", fa, kor, 0, 0, 0));
        Assert.Equal(("true", $"{wyst}", 3, "true", "false"), (V("CzyJestKorektaPrzyg", $"<doksp_id>{fa}</doksp_id>"), V("ZwrocIDKorekty", $"<dokId>{fa}</dokId>"),
            Soap.Rows(Call("ZaladujKorektyPrzygDlaKontr", $"<kontr_id>{k}</kontr_id>")).Length, Usun(k3), Usun(wyst)));
        Assert.Contains($"\"art_id\":{a},", V("ZwrocPozycjeKorekty", $"<dokspId>{k1}</dokspId>"));
        string[] Generuj() => Soap.Respond(Service, Ns, "GenerujZbiorczaRynek", X("kontr_id sposob_podsumowania uzyt_id filia_id nr_waluty lista_kor nrSposobuPlatnosci wartoscKasy korektyZbiorcze",
            k, 0, 0, 0, 1, $"<int>{k1}</int><int>{k2}</int>", 1, 20, "true"))
            .Elements().Select(e => string.Join(" ", e.Descendants().Where(d => !d.HasElements).Select(d => d.Value).DefaultIfEmpty(e.Value))).ToArray();
        var g = Generuj();
        string Druk(string m, string r = "") => V(m, X("zbiorcza_id stacja uzyt_id drukPdf", g[3], "S", 0, "N") + r);
        Assert.Equal(new[] { "true", $"{a} 3.000 {lok} ZWROTY", "-20.00", g[3], S($"select nr_dokumentu from dokument where dok_id = {g[3]}") }, g);
        Assert.Equal(("false", 3, "true"), (Generuj()[0], Soap.Rows(Call("ZaladujPozycjeKorektyZbiorczej", $"<dok_id>{g[3]}</dok_id>")).Length,
            V("EdytujDokumentKorektaZbiorcza", X("zbiorcza_id uwagi drukowanie_uwag uzyt_id", g[3], "u", 84, 0))));
        Assert.Equal((g[4], "", g[4], "ORYGINAL,KOPIA"), (Druk("WydrukujKorekteZbiorcza"), Druk("WydrukujKorekteZbiorcza"), Druk("DodrukujKorekteZbiorcza", "<czyOryginal>false</czyOryginal>"),
            S($"select string_agg(parametry, ',' order by druk_id) from kolejka_wydruku where dok_id = {g[3]} and rodzaj = 'FKZ'")));
    }

    [Fact]
    public void MaterialMovementMovesStock()
    {
        int k = Kontr(), m1 = Id("insert into magazyn default values returning nr_mag"), m2 = Id("insert into magazyn default values returning nr_mag"), a = Art(), b = Art();
        int mm = Dok("typ, w_przygotowaniu", "'MM', 'T'"), mm2 = Dok("typ, w_przygotowaniu", "'MM', 'T'"), wz2 = Id($"insert into dokument_magazynowy (rodzaj, nr_mag) values ('WZ', {m1}) returning dokmag_id");
        S($"insert into stan_magazynowy (art_id, nr_mag, stan) values ({a}, {m1}, 10), ({b}, {m1}, 10); insert into dokmag_pozycja (dokmag_id, art_id, ilosc) values ({wz2}, {a}, 1)");
        Poz(mm, a, 3); Poz(mm, b, 2);
        Call("ZapiszFilieMagazynDocelowy", X("dokspId filiaId nrMagazynu", mm, 2, m2));
        Assert.Contains($"\"NrMagazynu\":{m2}", V("ZwrocMMFilieMagazynDocelowy", $"<dokspId>{mm}</dokspId>"));
        string[] Zapisz(int docel) => Call("ZapiszNowyDokumentMM", X("dokMM_id_old kontr_id nr_waluty kurs netto vat uwagi drukowanie_uwag uzyt_id nr_magazynu_zrodlo nr_magazynu_docel wartosc " +
            "w_przygotowaniu wydrukWz wydanie_magazynowe stacja filia_zr_id filia_docel_id sposob_podsumowania reczny", mm, k, 1, 1, 50, 0, "u", 78, 0, m1, docel, 50, "false", "true", 84, "S", 1, 2, 0, "false"))
            .Descendants().Where(d => !d.HasElements).Select(d => d.Value).ToArray();
        string Stany() => S($"select string_agg(stan::int::text, ',' order by art_id, nr_mag <> {m1}) from stan_magazynowy where art_id in ({a}, {b})");
        string[] d = Zapisz(m2);
        Assert.Equal(("true", $"{mm} {S($"select nr_dokumentu from dokument where dok_id = {mm} and nr_dokumentu like 'MM/%'")}", "7,3,8,2", $"{m2}"), (Zapisz(m1)[0], $"{d[0]} {d[1]}", Stany(), V("ZwrocMagazynDocelowyPwM", $"<pwmId>{d[3]}</pwmId>")));
        Assert.Equal(new[] { d[3], d[2] }, Soap.Rows(Call("ZwrocDokumentyPzMWz_DlaMM", $"<doksp_id>{mm}</doksp_id>")).Select(r => r["dokmag_id"]).ToArray());
        Assert.Equal("1", S($"select count(*) from wydanie w, kolejka_wydruku k where w.dokmag_id = {d[2]} and k.dok_id = {d[2]} and k.rodzaj = 'WZ'"));
        foreach (int x in new[] { mm, mm2 })
            Call("UsunDokumentMM", $"<DokMM_id>{x}</DokMM_id><uzyt_id>0</uzyt_id>");
        string ZWz() => V("WystawMM_Z_WZ", X("dokmag_id uzyt_id sposob_podsumowania nr_mag_docel filia_id filia_id_docel", wz2, 0, 0, m2, 1, 2));
        Assert.Equal(("true", "false", "6,4,8,2", $"{mm}"), (ZWz(), ZWz(), Stany(), S($"select string_agg(dok_id::text, ',') from dokument where dok_id in ({mm}, {mm2})")));
    }
}

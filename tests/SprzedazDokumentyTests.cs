using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class SprzedazDokumentyTests
{
    const string Service = "WSSprzedaz", Ns = "http://erp-service.example/", Od = "2000-01-01", Do = "2030-01-01";

    static XElement Call(string method, params object[] p) => Soap.Call(Service, Ns, method, string.Concat(p.Chunk(2).Select(c => $"<{c[0]}>{c[1]}</{c[0]}>")));
    static string V(string method, params object[] p) => Call(method, p)?.Value;
    static string I(params object[] i) => string.Concat(i.Select(x => $"<int>{x}</int>"));
    static string S(string sql) => Soap.Sql(sql);
    static string Kontr() => S($"insert into kontrahent (skrot) values ('{Soap.Unique("SD")}') returning kontr_id");
    static string Art(string m) => S($"with a as (insert into artykul (prefiks, indeks) values ('SD', '{Soap.Unique("")}') returning art_id) " +
        $"insert into stan_magazynowy (art_id, nr_mag, stan) select art_id, {m}, 10 from a returning art_id");
    static string Wz(string k, string m, string rodzaj = "WZ", string data = "current_date", string filia = "null") =>
        S($"insert into dokument_magazynowy (rodzaj, kontr_id, nr_mag, data, filia_id) values ('{rodzaj}', {k}, {m}, {data}, {filia}) returning dokmag_id");
    static string Poz(string wz, string art, int ilosc) => S($"insert into dokmag_pozycja (dokmag_id, art_id, ilosc, cena) values ({wz}, {art}, {ilosc}, 10) returning pozmag_id");
    static string Stany(string a) => S($"select string_agg(stan::int::text, ',' order by art_id) from stan_magazynowy where art_id in ({a})");
    static string Draft(string k, int rodzaj) => V("UtworzDokumentSpPrzygot", "rodzaj", rodzaj, "kontr_id", k, "nr_waluty", 1, "kurs", 1, "nr_sposobu_platnosci", 2,
        "termin_platnosci", Do, "elektroniczny", 78, "drukowanie_uwag", 78, "data_transakcji", Do, "numer_przewozowy", "NP1");
    static string Sp(string method, string d, params object[] p) => V(method, new object[] { "doksp_id", d }.Concat(p).ToArray());

    [Fact]
    public void DraftTakesWzPositionsOffStockAndGivesThemBack()
    {
        string k = Kontr(), m = S("insert into magazyn default values returning nr_mag"), a = Art(m), b = Art(m), wz1 = Wz(k, m), wz2 = Wz(k, m), p1 = Poz(wz1, a, 2), p3 = Poz(wz2, b, 3), d = Draft(k, 70);
        Poz(wz1, b, 1); Poz(wz2, a, 4);
        Assert.Equal(("-1", "FA T NP1"), (Draft(k, 88), S($"select concat_ws(' ', typ, w_przygotowaniu, numer_przewozowy) from dokument where dok_id = {d}")));
        Assert.Equal(("true", "true", "false", "8,6"), (Sp("PodepnijPozycjeDokMagDoSp", d, "dokmag_id_lista", I(wz1), "zdejmij_ze_stanu", "true"),
            Sp("PodepnijPozycjeDoSp", d, "poz_id_lista", I(p3), "dokmag_id_lista", I(wz2), "zdejmij_ze_stanu", "true"),
            Sp("PodepnijPozycjeDokMagDoSp", d, "dokmag_id_lista", I(wz1)), Stany($"{a},{b}")));
        Assert.Equal(("true", "10,6", ""), (Sp("UsunPozycjeZDokSp", d, "poz_lista", I(S($"select poz_id from dokument_pozycja where pozmag_id = {p1}"))), Stany($"{a},{b}"),
            S($"select doksp_id from dokument_magazynowy where dokmag_id = {wz1}")));
        Assert.Equal(("false", "true", "10,10", "3"), (Sp("SkasujDokumentSpPrzygotowanie", d, "skasowac_pozycje", "false"), Sp("SkasujDokumentSpPrzygotowanie", d, "skasowac_pozycje", "true"), Stany($"{a},{b}"),
            S($"select count(*) from pozycja_przyg_skasowana where dok_id = {d}")));
    }

    [Fact]
    public void WzsAreListedAndCheckedForInvoicing()
    {
        string k = Kontr(), a = Art("1"), stara = Wz(k, "1", data: "current_date - 40"), nowa = Wz(k, "1"), obca = Wz(Kontr(), "1"), ps = Poz(stara, a, 2);
        Poz(nowa, a, 1); Poz(nowa, a, 3);
        Assert.Equal(($"{k}|{S($"select skrot from kontrahent where kontr_id = {k}")}||1|2|60.00|1", 3), (Call("ZaladujFakturyDoWystawienia", "kontr_id", k, "rodzaj_kraj", "K",
            "data_od", Od, "data_do", Do).Elements().Single().Value, Soap.Rows(Call("ZaladujPozycjeWZ", "kontr_id", k)).Length));
        Assert.Equal(new[] { $"{stara} 20.00 true", $"{nowa} 40.00 false" }, Soap.Rows(Call("ZaladujListeWZ", "kontr_id", k)).Select(r => $"{r["dokmag_id"]} {r["wartosc"]} {r["czerwona"]}"));
        Assert.Equal(stara, Soap.Rows(Call("ZaladujListeWZ", "kontr_id", k, "tylko_zprzeniesienia", "true")).Single()["dokmag_id"]);
        Assert.Equal(("", "Wybrane WZ są różnych kontrahentów", ""), (V("SprawdzDokSpDoUtworzenia", "lista", I(stara, nowa)), V("SprawdzDokSpDoUtworzenia", "lista", I(stara, obca)),
            V("SprawdzDokSpDoUtworzeniaZPozycji", "lista_pozycji", I(ps))));
        Assert.Equal(("true", "false", "true"), (V("SprawdzWszystkieCzerwoneWZ", "lista", I(stara)), V("SprawdzWszystkieCzerwoneWZ", "lista", I(stara, nowa)), V("SprawdzWszystkieCzerwonePozWZ", "lista", I(ps))));
    }

    [Fact]
    public void DraftIsIssuedWithReceivableAndPrintThenCancelled()
    {
        string k = Kontr(), m = S("insert into magazyn default values returning nr_mag"), a = Art(m), wz = Wz(k, m), d = Draft(k, 70), pg = Draft(k, 80);
        string lok = S($"insert into lokalizacja (nr_mag, nazwa, zwroty) values ({m}, 'ZW', 'T') returning lok_id"), f = S($"insert into filia (skrot) values ('{Soap.Unique("SD")}') returning filia_id");
        Poz(wz, a, 2); Poz(Wz(k, m, "RW", filia: f), a, 1);
        Sp("PodepnijPozycjeDokMagDoSp", d, "dokmag_id_lista", I(wz), "zdejmij_ze_stanu", "true");
        string W(string id) => string.Join(" ", Call("WystawDokumentSpWydrukDoPdf", "doksp_id_przyg", id, "kurs", 1, "stacja", "S", "wydruk_zf", "ZF", "drukPdf", "T", "data_sprzedazy", Do).Elements().Select(e => e.Value));
        Assert.Equal("0 true Nie ma dokumentu w przygotowaniu z pozycjami.", W(pg));
        S($"insert into dokument_pozycja (dok_id, art_id, ilosc, cena) values ({pg}, {a}, 1, 5)");
        Assert.Equal(($"{d} false", "0 true Dokument jest już wystawiony.", $"{pg} false", d), (W(d), W(d), W(pg), V("SprawszCzyDokumentJestJuzWystawiony", "doksp_id_przyg", d)));
        string fz = V("WystawZbiorczeRwR", "data_od", Od, "data_do", Do, "kontr_id", k, "nr_sposobu_platnosci", 1, "filia_id", f), nr = S($"select nr_dokumentu from dokument where dok_id = {d}");
        Assert.Equal("F 24.60 2030-01-01 T ZF 8 TP F 12.30", S($"select concat_ws(' ', left(d.nr_dokumentu, 1), w.kwota, w.termin_platnosci, (select pdf || ' ' || parametry from kolejka_wydruku where dok_id = {d} and rodzaj = 'FA'), " +
            $"{Stany(a)}, (select fiskalny || left(nr_dokumentu, 1) from dokument where dok_id = {pg}), (select left(nr_dokumentu, 1) || ' ' || kwota from dokument join wierzytelnosc using (nr_dokumentu) where dok_id = {fz})) " +
            $"from dokument d join wierzytelnosc w using (nr_dokumentu) where d.dok_id = {d}"));
        string Anuluj(string numer) => string.Join(" ", Soap.Respond(Service, Ns, "AnulujDokumentSp", $"<doksp_id_anul>{d}</doksp_id_anul><numer>{numer}</numer><kontr_id>{k}</kontr_id>").Elements().Select(e => e.Value));
        Assert.Equal(("", $"{wz} {a}2.000{lok}ZW", "10 A 0"), (Anuluj("X"), Anuluj(nr), S($"select {Stany(a)} || ' ' || (select status from dokument_magazynowy where dokmag_id = {wz}) || ' ' || count(*) from wierzytelnosc where nr_dokumentu = '{nr}'")));
    }
}

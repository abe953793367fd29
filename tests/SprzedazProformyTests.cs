using System;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class SprzedazProformyTests
{
    const string Service = "WSSprzedaz", Ns = "http://erp-service.example/";

    static XElement Call(string method, string body = "") => Soap.Call(Service, Ns, method, body);
    static string V(string method, string body) => Call(method, body).Value;
    static string[] Rows(string method, string body, string col) => Soap.Rows(Call(method, body)).Select(r => r[col]).ToArray();
    static int Id(string sql) => int.Parse(Soap.Sql(sql));
    static int Kontr(string centrala = "null") => Id($"insert into kontrahent (skrot, kontr_centrala) values ('{Soap.Unique("SP")}', {centrala}) returning kontr_id");
    static int Art() => Id($"insert into artykul (prefiks, indeks, cena_zbytu) values ('SP', '{Soap.Unique("")}', 10) returning art_id");
    static int Mag(string rodzaj, int k, int dni = 0) => Id($"insert into dokument_magazynowy (rodzaj, kontr_id, numer, data) values ('{rodzaj}', {k}, '{rodzaj}/{k}', current_date - {dni}) returning dokmag_id");
    static void Poz(int d, int a, int ilosc) => Soap.Sql($"insert into dokmag_pozycja (dokmag_id, art_id, ilosc, cena) values ({d}, {a}, {ilosc}, 4)");
    static string S(string sql) => Soap.Sql(sql);
    static string X(string names, params object[] v) => string.Concat(names.Split(' ').Select((n, i) => $"<{n}>{v[i]}</{n}>"));
    static string Ints(string name, params int[] v) => $"<{name}>{string.Concat(v.Select(i => $"<int>{i}</int>"))}</{name}>";
    static readonly string Dzis = DateTime.Today.ToString("yyyy-MM-dd");

    [Fact]
    public void ProformaIsMadeFilledAndEmptied()
    {
        int k = Kontr(), a = Art(), fa = Id($"insert into dokument (kontr_id) values ({k}) returning dok_id"), rz = Mag("RZ", k);
        S($"insert into dokument_pozycja (dok_id, art_id, ilosc) values ({fa}, {a}, 3)"); Poz(rz, a, 5);
        string H = X("kontr_id nr_waluty kurs", k, 1, 1), U = X("uzyt_id sposob_podsumowania filia_id", 0, 0, 0), nr = Soap.Unique("FA"), A = S($"select 'SP.' || indeks from artykul where art_id = {a}");
        int pf = int.Parse(V("UtworzNowaProforme", X("filia_id kontr_id uzyt_id kurs nr_waluty id_tabeli_kursu", 0, k, 0, 1, 1, 0)));
        string Nowa(int d) => V("NowaPozycjaProformyPlus", X("doksp_id art_id kontr_id uzyt_id ilosc cena rabat nr_stawki_vat nr_waluty nr_magazynu zmieniona_nazwa sposob_podsumowania sztywna_cena proforma docelowo",
            d, a, k, 0, 2, "9.5", 5, 1, 1, 0, "inna", 0, 84, "true", 78));
        string p = Nowa(pf);
        string Z(int[] rz) => V("UtworzProformeZRezerwacji", Ints("lista_rez_id", rz) + H + $"<id_tabeli_kursu>0</id_tabeli_kursu><numer_rz>{nr}</numer_rz>{U}");
        string Skasuj() => V("SkasujPozycjeProformyPlus", Soap.Array("poz_lista", p + "|x") + X("doksp_id sposob_podsumowania uzyt_id", pf, 0, 0));
        Assert.Equal(("-1", "inna T", "true", "false"), (Nowa(fa), S($"select nazwa || ' ' || sztywna_cena from dokument_pozycja where poz_id = {Nowa(pf)}"), Skasuj(), Skasuj()));
        Assert.Equal(("true", "true", "false", "3.000,5.000"), (V("UtworzProformeZFakturyLubParagonu", $"<doksp_id_przyg>{fa}</doksp_id_przyg>{H}<id_tabeli_kursu>0</id_tabeli_kursu><numer_fa>{nr}</numer_fa>{U}"),
            Z([rz]), Z([rz, Mag("WZ", k)]), S($"select string_agg(ilosc::text, ',' order by ilosc) from dokument join dokument_pozycja using (dok_id) where uwagi = '{nr}' and typ = 'PF'")));
        string Imp(string m, int d, string r) => Soap.Respond(Service, Ns, m, X("doksp_id_prof uzyt_id sposob_podsumowania kontr_id kurs id_tabeli nr_waluty", d, 0, 0, k, 1, 0, 1) + r)
            .Elements().Select(e => string.Join(" ", Soap.Strings(e).DefaultIfEmpty(e.Value))).Aggregate((x, y) => x + "/" + y);
        string nowa = Imp("ImportujPozycjeProformy", 0, $"<dokmag_id>{rz}</dokmag_id>");
        Assert.Equal(($"true/{pf}", "5.000"), (Imp("ImportujPozycjeProformy", pf, $"<dokmag_id>{rz}</dokmag_id>"), S($"select sum(ilosc) from dokument_pozycja where dok_id = {nowa.Split('/')[1]}")));
        Assert.Equal(($"SP.brak|1 {A}|x/{pf}", "1:5.50 2:9.50 2:10.00 5:4.00"), (Imp("ImportujPozycjeProformyZPliku", pf, "<rodzaj_kraj>K</rodzaj_kraj>" +
            Soap.Array("lista", $"{A}|2", $"{A}|1|5,5", "SP.brak|1", $"{A}|x") + "<filia_id>0</filia_id>"), S($"select string_agg(ilosc::int || ':' || cena, ' ' order by ilosc, cena) from dokument_pozycja where dok_id = {pf}")));
    }

    [Fact]
    public void DepositNotePositionsComeBackOnCreditNote()
    {
        int k = Kontr(), a = Art(), nko = Id($"insert into nota (rodzaj, kontr_id) values ('NKO', {k}) returning nota_id");
        int[] p = Enumerable.Range(0, 3).Select(_ => Id($"insert into nota_pozycja (nota_id, art_id, ilosc, cena) values ({nko}, {a}, 1, 30) returning nota_poz_id")).ToArray();
        string Zwroc() => V("ZwrocPozycjeNotyKaucyjnej", Ints("lista_nota_poz_id", p[0], p[1]));
        string Uznaj(params int[] l) => V("UtworzNoteUznaniowa", Ints("lista_nota_poz_id", l) + X("filia_id stacja nr_platnosci termin_platnosci uzyt_id nr_dostawcy rodzaj", 0, "S", 2, Dzis, 0, "D1", "NKU"));
        Assert.Equal(("true", "false", "false", "true", "false"), (Zwroc(), Zwroc(), Uznaj(p[0], p[2]), Uznaj(p[0], p[1]), Uznaj(p[1])));
        var nku = Soap.Rows(Call("ZaladujNotyKaucyjne", "<rodzaj_in>NKU,NKD</rodzaj_in><filia_id>0</filia_id>")).Single(r => r["kontr_id"] == $"{k}");
        Call("WydrukujNoteKsiegowa", X("nota_id uzyt_id filia_id stacja", nku["nota_id"], 0, 0, "S2"));
        Assert.Equal(("60.00 D1", "T,T,N", 2, "2 S,S2"), (nku["wartosc"] + " " + nku["nr_dostawcy"], string.Join(",", Rows("ZaladujPozycjeNotyKaucyjnej", $"<nko_nku>true</nko_nku><nota_id>{nko}</nota_id>", "uznana")),
            Rows("ZaladujPozycjeNotyKaucyjnej", $"<nko_nku>false</nko_nku><nota_id>{nku["nota_id"]}</nota_id>", "ilosc").Length,
            S($"select (select wydrukow from nota where nota_id = {nku["nota_id"]}) || ' ' || string_agg(stacja, ',' order by druk_id) from kolejka_wydruku where dok_id = {nku["nota_id"]} and rodzaj = 'NKU'")));
    }

    [Fact]
    public void ReservationReportAndDeletionLogs()
    {
        int k = Kontr(), a = Art(), rz = Mag("RZ", k), rz2 = Mag("RZ", Kontr($"{k}")), w1 = Mag("WZ", k), w2 = Mag("WZ", k, 40), fa = Id($"insert into dokument (kontr_id) values ({k}) returning dok_id");
        Poz(rz, a, 1); Poz(rz, a, 2); Poz(rz2, a, 3); Poz(w1, a, 1); Poz(w2, a, 2);
        S($"insert into dokmag_skasowany (dokmag_id, rodzaj, numer, kontr_id) values ({rz}, 'RZ', 'RZ/1', {k}), ({rz2}, 'PZD', 'PZD/1', {k});" +
            $"insert into pozycja_przyg_skasowana (poz_id, dok_id, kontr_id, ilosc) values (1, {fa}, {k}, 2); update dokument_magazynowy set doksp_id = {fa} where dokmag_id in ({w1}, {w2}, {rz})");
        int Raport(char rodzaj, bool posrednik) => Soap.Strings(Call("RaportRezerwacji", X("data_od rodzaj kontr_id posrednik", Dzis, (int)rodzaj, k, posrednik.ToString().ToLower()))).Length;
        string D(string m, string body) => Soap.Strings(Call(m, body)).Single();
        Assert.Equal((2, 3, 0), (Raport('N', false), Raport(' ', true), Raport('Z', true)));
        Assert.StartsWith($"{rz}|RZ/1|", D("ZaladujSkasowaneRezerwacje", X("kontr_id data_skas_od data_skas_do filia_id nr_obslugi", k, Dzis, Dzis, 0, 0)));
        Assert.StartsWith($"{rz2}|PZD/1|", D("ZaladujSkasowaneDostawy", X("kontrId dataOd dataDo uzytId", k, Dzis, Dzis, 0)));
        Assert.Equal("2.000", Soap.Rows(Call("ZaladujSkasowanePozPrzyg", X("data_od data_do filia_id", Dzis, Dzis, 0))).Single(r => r["kontr_id"] == $"{k}")["ilosc"]);
        Assert.Equal("1:8.00 1:4.00", string.Join(" ", Soap.Rows(Call("ZwrocFakturyZRozbiciemNaWzMiesiac", X("data_od data_do", Dzis, Dzis)))
            .Where(r => r["dok_id"] == $"{fa}").Select(r => r["liczba_wz"] + ":" + r["wartosc"])));
    }

    [Fact]
    public void StockTakingEntryMovesStock()
    {
        int a = Art(), m = Id("insert into magazyn (nazwa) values ('SP') returning nr_mag"), dok = Mag("R-", Kontr());
        S($"insert into stan_magazynowy (art_id, nr_mag, stan) values ({a}, {m}, 10)");
        string Zmien(int poz, int przed, int po) => string.Join(" ", Soap.Strings(Call("UpdateStockTakingDocumentEntryStocks", X("articleId entryId depotId quantityBefore quantityAfter " +
            "unitPrice userId summaryType branchId bookingId currencyId isFixedPrice name", a, poz, m, przed, po, "2.5", 0, 0, 0, dok, 1, 84, "n"))));
        string nowa = Zmien(0, 0, 3), id = nowa.Split(' ')[0];
        Assert.Equal(($"{id} 3.000 7.000", $"{id} 5.000 5.000", "", "5.000 T n 5.000"), (nowa, Zmien(int.Parse(id), 3, 5), Zmien(int.Parse(id), 3, 1),
            S($"select concat_ws(' ', ilosc, sztywna_cena, nazwa, (select stan from stan_magazynowy where art_id = {a} and nr_mag = {m})) from remanent_pozycja where poz_id = {id}")));
    }

    [Fact]
    public void CollectivePrintIdsComeFromTheFile()
    {
        Assert.Equal("KASA1:1 MAGAZYN1:2", string.Join(" ", Soap.Rows(Call("PobierzIndentWydrZb")).Select(r => r["pc"] + ":" + r["id"])));
        Assert.Null(Soap.Call(Service, Ns, "PobierzIndentWydrZb", "", null));
    }
}

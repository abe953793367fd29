using System;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class DokumentTaxFreeTests
{
    const string Service = "WSDokument", Ns = "http://selrotro.example/";

    static XElement R(string method, string body = "") => Soap.Respond(Service, Ns, method, body);
    static string V(string method, string body = "") => Soap.Call(Service, Ns, method, body).Value;
    static string[] L(string method, string body = "") => Soap.Strings(Soap.Call(Service, Ns, method, body));
    static int Id(string sql) => int.Parse(Soap.Sql(sql));
    static int Dok(string typ, string nr, string data = "now()") => Id($"insert into dokument (typ, nr_dokumentu, data) values ('{typ}', '{nr}', {data}) returning dok_id");

    [Fact]
    public void TaxFreeTakesReceiptPositionsOnceForATravellerAndIsPrinted()
    {
        string nrPg = Soap.Unique("PG"), pasz = Soap.Unique("P"), dzis = $"{DateTime.Today:s}", f = Soap.Sql($"insert into filia (skrot) values ('{pasz}') returning filia_id");
        int pg = Dok("PG", nrPg);
        string[] poz = Soap.Sql("with a as (insert into artykul (prefiks, indeks) select 'TF', md5(random()::text) from generate_series(1, 2) returning art_id), " +
            $"p as (insert into dokument_pozycja (dok_id, art_id, ilosc, cena) select {pg}, art_id, 3, 10 from a returning poz_id) select string_agg(poz_id::text, ',' order by poz_id) from p").Split(',');
        string osoba = $"<tf_kontr_id>0</tf_kontr_id><nazwisko>Kim</nazwisko><imie>Li</imie><panstwo>KR</panstwo><kod>1</kod><miasto>Seul</miasto><ulica>A</ulica><nr_paszportu>{pasz}</nr_paszportu>";
        string k = R("ZapisKontrahentaTaxFree", osoba).Elements().Last().Value;
        Assert.Equal(("-1", $"Kim|Li|KR|1|Seul|A|{pasz}"), (R("ZapisKontrahentaTaxFree", osoba).Elements().Last().Value, V("DajDaneKontrahentaTaxFree", $"<itk_kontr_id>{k}</itk_kontr_id>")));
        string Zapisz(params string[] p) => string.Join(" ", R("AktualizujTaxFree", $"<tf_id>0</tf_id><filia_id>{f}</filia_id><doksp_id>{pg}</doksp_id><data_wystawienia>{dzis}</data_wystawienia>" +
            $"<tf_kontr_id>{k}</tf_kontr_id>{Soap.Array("pozycje", p.Select(i => i + "|2").ToArray())}").Descendants().Where(e => !e.HasElements).Select(e => e.Value)).Trim();
        string tf = Zapisz(poz);
        Assert.Equal(($"0 {poz[1]}", $"{tf},{tf}", "2.000"), (Zapisz(poz[1]), string.Join(",", L("DajPozycjeWybranegoParagonu", $"<doksp_id>{pg}</doksp_id>").Select(r => r.Split('|')[6])),
            L("DajPozycjeWybranegoTaxFree", $"<tf_id>{tf}</tf_id>")[1].Split('|')[3]));
        V("Drukuj_TaxFree", $"<tf_id>{tf}</tf_id><stacja>PC1</stacja><filia_id>{f}</filia_id>");
        R("UstawDaneWydruku", $"<tfId>{tf}</tfId>");
        R("ZmienStatusRozliczeniaTaxFree", $"<taxfreeId>{tf}</taxfreeId><CzyRozliczone>true</CzyRozliczone>");
        Assert.Equal($"{tf}|{Soap.Sql($"select numer from taxfree where tf_id = {tf} and numer like 'TF/%'")}|{DateTime.Today:yyyy-MM-dd}|{nrPg}|Kim Li|{pasz}|40.00|T",
            L("ZwrocDokumentyTaxFree", $"<dataOd>{dzis}</dataOd><dataDo>{dzis}</dataDo><filia_id>{f}</filia_id><czyRozliczone>true</czyRozliczone>").Single());
        Assert.Equal(("false", $"{tf} PC1", "1", "0"), (V("UsunTaxFree", $"<tf_id>{tf}</tf_id>"), Soap.Sql($"select dok_id || ' ' || stacja from kolejka_wydruku where filia_id = {f} and rodzaj = 'TF'"),
            V("ZwrocWybranyDokumentTaxFree", $"<tf_id>{tf}</tf_id>").Split('|')[8], V("UsunKontrahent", $"<tf_kontr_id>{k}</tf_kontr_id>")));
        Assert.DoesNotContain(L("DajKontrahentowTaxFree"), r => r.StartsWith(k + "|"));
    }

    [Fact]
    public void XpertisDifferencesAreDocumentsMissingOnEitherSideOrWithOtherAmounts()
    {
        string d = $"'{new DateTime(1700, 1, 1).AddDays(Random.Shared.Next(70000)):yyyy-MM-dd}'", n = Soap.Unique("X");
        int art = Id($"insert into artykul (prefiks, indeks) values ('XP', '{n}') returning art_id");
        foreach (var (nr, c) in new[] { ("1", 10), ("2", 20), ("3", 30) })
            Soap.Sql($"insert into dokument_pozycja (dok_id, art_id, ilosc, cena) values ({Dok("FA", n + nr, d)}, {art}, 2, {c})");
        Dok("PG", n + "5", d);
        Soap.Sql($"insert into xpertis_dokument (numer, typ, data, kwota) values ('{n}1', 'FA', {d}, 20), ('{n}2', 'FA', {d}, 41), ('{n}4', 'FA', {d}, 9)");
        string dzien = d.Trim('\'');
        Assert.Equal(new[] { $"KW|{n}2|{dzien}|40.00|41.00", $"PB|{n}3|{dzien}|60.00|", $"XP|{n}4|{dzien}||9.00" },
            L("ZwrocRozniceXpertisPB", $"<dataOd>{dzien}T00:00:00</dataOd><dataDo>{dzien}T00:00:00</dataDo><typDokumentu>FA</typDokumentu>").Where(r => r.Contains(n)));
    }

    [Fact]
    public void KsefNumberOrErrorIsStoredAndSplitPaymentIsTagged()
    {
        int a = Dok("FA", Soap.Unique("K")), b = Dok("FA", Soap.Unique("K"));
        Soap.Sql($"update dokument set mpp = 'T' where dok_id = {a}");
        int bledy = int.Parse(V("ZliczBledyKsef"));
        string nr = "5265877635-20240105-0100C0E9C3F4-A3";
        void Zapisz(int dok, string numer) => R("ZapiszNumerKsefNaDoksp", $"<doksp_id>{dok}</doksp_id><numerKsef>{numer}</numerKsef>");
        Zapisz(a, nr);
        Zapisz(b, "21405: bledna struktura");
        Assert.Equal((bledy + 1).ToString(), V("ZliczBledyKsef"));
        Assert.Equal((Soap.Sql("select wartosc from ustawienia where nazwa = 'ksef_link'") + nr, ""), (V("ZwrocUrlFaKsef", $"<dokspId>{a}</dokspId>"), V("ZwrocUrlFaKsef", $"<dokspId>{b}</dokspId>")));
        Zapisz(b, nr.Replace("A3", "B4"));
        Assert.Equal(bledy.ToString(), V("ZliczBledyKsef"));
        Assert.Equal(new[] { "true MPP", "false " }, new[] { a, b }.Select(i => V("CheckDocumentWithMpp", $"<id>{i}</id>") + " " + V("GetMppSPtagFromDocument", $"<dokId>{i}</dokId>")));
    }
}

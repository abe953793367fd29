/*
 * Tests WSDokument methods for tax-free documents, Xpertis differences and KSeF numbers. R returns
 * the whole response element, V its value and L its lines. Dok inserts a sales document with a
 * given type, number and date.
 */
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
    static int Dok(string typ, string nr, string data = "now()") => Id($"insert into dokument (typ, nr_dokumentu, data) values ('{typ}', '{nr}', {data}) returning dok_id");

    [Fact]
    public void TaxFreeTakesReceiptPositionsOnceForATravellerAndIsPrinted()
    {
        string nrPg = Soap.Unique("PG"), pasz = Soap.Unique("P"), dzis = $"{DateTime.Today:s}", f = Soap.Sql($"insert into filia (skrot) values ('{pasz}') returning filia_id");
        int pg = Dok("PG", nrPg);
        // Two articles with unique md5 indexes are inserted, each as 3 units at 10 on the receipt.
        // The position ids come back ascending.
        string[] poz = Soap.Sql("with a as (insert into artykul (prefiks, indeks) select 'TF', md5(random()::text) from generate_series(1, 2) returning art_id), " +
            $"p as (insert into dokument_pozycja (dok_id, art_id, ilosc, cena) select {pg}, art_id, 3, 10 from a returning poz_id) select string_agg(poz_id::text, ',' order by poz_id) from p").Split(',');
        // The traveller's contractor id is the last element of the response.
        string k = R("ZapisKontrahentaTaxFree", $"<nazwisko>Kim</nazwisko><imie>Li</imie><nr_paszportu>{pasz}</nr_paszportu>").Elements().Last().Value;
        // Zapisz sends each position as "poz_id|2", which is quantity 2. It returns the leaf
        // values joined by spaces.
        string Zapisz(params string[] p) => string.Join(" ", R("AktualizujTaxFree", $"<filia_id>{f}</filia_id><doksp_id>{pg}</doksp_id><data_wystawienia>{dzis}</data_wystawienia>" +
            $"<tf_kontr_id>{k}</tf_kontr_id>{Soap.Array("pozycje", p.Select(i => i + "|2").ToArray())}").Descendants().Where(e => !e.HasElements).Select(e => e.Value)).Trim();
        string tf = Zapisz(poz);
        // Sending a position already taken returns 0 followed by that position's id.
        Assert.Equal($"0 {poz[1]}", Zapisz(poz[1]));
        V("Drukuj_TaxFree", $"<tf_id>{tf}</tf_id><stacja>PC1</stacja><filia_id>{f}</filia_id>");
        // Expected fields: id, a TF/ number, the date, the receipt number, the traveller's name
        // and passport, 2 units x 2 positions x 10 = 40.00, and N for not settled.
        Assert.Matches($@"^{tf}\|TF/.+\|{dzis[..10]}\|{nrPg}\|Kim Li\|{pasz}\|40\.00\|N$",
            L("ZwrocDokumentyTaxFree", $"<dataOd>{dzis}</dataOd><dataDo>{dzis}</dataDo><filia_id>{f}</filia_id><czyRozliczone>false</czyRozliczone>").Single());
        Assert.Equal($"{tf} PC1", Soap.Sql($"select dok_id || ' ' || stacja from kolejka_wydruku where filia_id = {f} and rodzaj = 'TF'"));
    }

    [Fact]
    public void XpertisDifferencesAreDocumentsMissingOnEitherSideOrWithOtherAmounts()
    {
        // A random day between 1700 and roughly 1891 keeps these rows apart from other documents
        // on the same date.
        string dzien = $"{new DateTime(1700, 1, 1).AddDays(Random.Shared.Next(70000)):yyyy-MM-dd}", d = $"'{dzien}'", n = Soap.Unique("X");
        int art = Id($"insert into artykul (prefiks, indeks) values ('XP', '{n}') returning art_id");
        foreach (var (nr, c) in new[] { ("1", 10), ("2", 20), ("3", 30) })
            Soap.Sql($"insert into dokument_pozycja (dok_id, art_id, ilosc, cena) values ({Dok("FA", n + nr, d)}, {art}, 2, {c})");
        Dok("PG", n + "5", d);
        Soap.Sql($"insert into xpertis_dokument (numer, typ, data, kwota) values ('{n}1', 'FA', {d}, 20), ('{n}2', 'FA', {d}, 41), ('{n}4', 'FA', {d}, 9)");
        // n1 matches (2*10 = 20 on both sides). n2 differs (40 against 41, KW). n3 exists only
        // here (60, PB), and n4 only in Xpertis (9, XP). The PG receipt is outside the FA filter.
        Assert.Equal(new[] { $"KW|{n}2|{dzien}|40.00|41.00", $"PB|{n}3|{dzien}|60.00|", $"XP|{n}4|{dzien}||9.00" },
            L("ZwrocRozniceXpertisPB", $"<dataOd>{dzien}T00:00:00</dataOd><dataDo>{dzien}T00:00:00</dataDo><typDokumentu>FA</typDokumentu>").Where(r => r.Contains(n)));
    }

    [Fact]
    public void KsefNumberOrErrorIsStoredAndSplitPaymentIsTagged()
    {
        int a = Dok("FA", Soap.Unique("K")), b = Dok("FA", Soap.Unique("K"));
        Soap.Sql($"update dokument set mpp = 'T' where dok_id = {a}");
        // The error count is read first so that errors already stored do not affect the check.
        int bledy = int.Parse(V("ZliczBledyKsef"));
        string nr = "5265877635-20240105-0100C0E9C3F4-A3";
        void Zapisz(int dok, string numer) => R("ZapiszNumerKsefNaDoksp", $"<doksp_id>{dok}</doksp_id><numerKsef>{numer}</numerKsef>");
        Zapisz(a, nr);
        Zapisz(b, "21405: blad");
        // Only the value that is not a KSeF number adds an error.
        Assert.Equal((bledy + 1).ToString(), V("ZliczBledyKsef"));
        // The URL is the ksef_link setting followed by the stored number; the document with the
        // error gets an empty URL.
        Assert.Equal((Soap.Sql("select wartosc from ustawienia where nazwa = 'ksef_link'") + nr, ""), (V("ZwrocUrlFaKsef", $"<dokspId>{a}</dokspId>"), V("ZwrocUrlFaKsef", $"<dokspId>{b}</dokspId>")));
        // Only the document with mpp 'T' is tagged MPP.
        Assert.Equal(new[] { "MPP", "" }, new[] { a, b }.Select(i => V("GetMppSPtagFromDocument", $"<dokId>{i}</dokId>")));
    }
}

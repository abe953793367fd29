/*
 * Exercises the contractor-facing document methods of WSMotoKlient: invoice numbers and lines,
 * supplier invoice exchange guarded by a PIN, portal listings of invoices, corrections and goods
 * issues, and bulk download. Dane seeds a fresh contractor with two invoices, a PG document, a
 * correction of the first invoice and two WZ issues, and returns their numbers and ids as the
 * tuple D. Kontr, Z and Zadanie wrap a contractor's credentials in the shapes the different
 * methods expect. Most tests call Dane a second time to show that another contractor's credentials
 * see none of the first one's documents.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Xunit;
using D = (string fiks, string mot, string[] fa, int fa1, string fk, int wz1);

namespace ProfiBiznesWS.Tests;

public class MotoKlientDokumentyTests
{
    const string Service = "WSMotoKlient", Ns = "http://selrotro.example/";

    static XElement Call(string method, string body = "") => Soap.Call(Service, Ns, method, body);
    static string[] All(XElement e, string name) => e.Descendants(XName.Get(name, Ns)).Select(x => x.Value).ToArray();
    /// <summary>
    /// Dok returns "dok_id|nr_dokumentu", and Id keeps the part before the bar.
    /// </summary>
    static string Id(string d) => d.Split('|')[0];

    /// <summary>
    /// pobieranie fills pobieranie_faktur. Job12 passes "N" to get a contractor whose downloads are
    /// refused.
    /// </summary>
    static D Dane(string pobieranie = "T")
    {
        // K is a SQL fragment selecting this contractor's id, spliced into the select list in Wz.
        string fiks = Soap.Unique("F"), mot = Soap.Unique("M"), K = $"kontr_id from kontrahent where fiks = '{fiks}'";
        Sql($"insert into kontrahent (skrot, fiks, nr_motonet, pin, pobieranie_faktur) values ('{fiks}', '{fiks}', '{mot}', '1234', '{pobieranie}')");
        string Dok(string typ, string kor = "null") => Sql($"insert into dokument (kontr_id, typ, nr_dokumentu, dok_id_korygowany, skonto) select kontr_id, '{typ}', '{Soap.Unique(typ + "/")}', {kor}, 10 from kontrahent where fiks = '{fiks}' returning dok_id || '|' || nr_dokumentu");
        // Each call adds a fresh MK article and one line of 2 × 100, so an invoice with two lines
        // is worth 400 net.
        void Poz(string dok) => Sql($"with a as (insert into artykul (prefiks, indeks, nazwa) values ('MK', '{Soap.Unique("")}', 'Art') returning art_id) " +
            $"insert into dokument_pozycja (dok_id, art_id, ilosc, cena) select {Id(dok)}, art_id, 2, 100 from a");
        var fa = new[] { Dok("FA"), Dok("FA") };
        foreach (var f in fa) { Poz(f); Poz(f); }
        Poz(Dok("PG"));
        string fk = Dok("FK", Id(fa[0]));
        // The correction takes back one unit of a first-invoice line: quantity -1 at 100, linked
        // through poz_id_korygowana.
        Sql($"insert into dokument_pozycja (dok_id, art_id, ilosc, cena, korekta, poz_id_korygowana) select {Id(fk)}, art_id, -1, 100, 'I', poz_id from dokument_pozycja where dok_id = {Id(fa[0])} limit 1");
        // Each issue gets lines of 3 × 50 for up to two MK articles, which is 300 net for two
        // lines.
        int Wz() => int.Parse(Sql($"with m as (insert into dokument_magazynowy (rodzaj, numer, kontr_id) select 'WZ', '{Soap.Unique("WZ/")}', {K} returning dokmag_id) " +
            "insert into dokmag_pozycja (dokmag_id, art_id, ilosc, cena) select dokmag_id, art_id, 3, 50 from m, (select art_id from artykul where prefiks = 'MK' limit 2) a returning dokmag_id"));
        int wz1 = Wz(); Wz();
        // Ties the first line of the second invoice to a line of wz1.
        Sql($"update dokument_pozycja set pozmag_id = (select min(pozmag_id) from dokmag_pozycja where dokmag_id = {wz1}) where poz_id = (select min(poz_id) from dokument_pozycja where dok_id = {Id(fa[1])})");
        return (fiks, mot, fa.Select(f => f.Split('|')[1]).ToArray(), int.Parse(Id(fa[0])), fk.Split('|')[1], wz1);
    }

    static string Kontr(D d, string pin = "1234") => $"<motonet>{d.mot}</motonet><fiks>{d.fiks}</fiks><pin>{pin}</pin>";

    static string Z(D d, string x) => $"<zadanie><Fiks>{d.fiks}</Fiks><NrMotonet>{d.mot}</NrMotonet>{x}</zadanie>";

    static string Zadanie(D d, string reszta = "") => Z(d,
        $"<DataOd>2000-01-01</DataOd><DataDo>2100-01-01</DataDo><Offset>0</Offset><Limit>0</Limit>" +
        $"<SortNazwa>numer</SortNazwa><SortKierunek>desc</SortKierunek>{reszta}");

    [Fact]
    public void Job4_InvoiceNumbersAndLinesAsText()
    {
        var d = Dane();
        string K = $"<fiks>{d.fiks}</fiks><nr_kontrahenta_motonet>{d.mot}</nr_kontrahenta_motonet>";
        // The seeded documents are inserted without a date column, and the test expects them under
        // today's date.
        var nr = Soap.Strings(Call("ZwrocNumeryFaktur", K + $"<data>{DateTime.Today:yyyy-MM-dd}</data>"));
        Assert.Equal(d.fa.OrderBy(n => n, StringComparer.Ordinal), nr);
        var poz = Soap.Strings(Call("ZwrocPozycjeFaktury", K + $"<numer_ksiegowy>{d.fa[0]}</numer_ksiegowy>"));
        Assert.Equal(2, poz.Length);
        // Each line is one '|'-joined string: prefix.index, name, then quantity and price with
        // comma decimals, ending in 23.
        Assert.Matches(@"^MK\.\w+\|Art\|2,000\|100,00\|23$", poz[0]);
        var o = Dane();
        // A second contractor asking for the first one's invoice number gets no lines.
        Assert.Empty(Soap.Strings(Call("ZwrocPozycjeFaktury", $"<fiks>{o.fiks}</fiks><nr_kontrahenta_motonet>{o.mot}</nr_kontrahenta_motonet><numer_ksiegowy>{d.fa[0]}</numer_ksiegowy>")));
    }

    [Fact]
    public void Job5_SupplierInvoiceExchangeWithPin()
    {
        var d = Dane();
        string[] Nowe() => Soap.Rows(Call("ZwrocNoweFaktury", Kontr(d))).Select(r => r["numer"]).ToArray();
        Assert.Equal(d.fa, Nowe());
        // Two lines of 2 × 100 make 400 net, reported as 492.00 gross. The next call shows that a
        // wrong PIN returns no rows.
        Assert.Equal("492.00", Soap.Rows(Call("ZwrocDaneFakturyDostawcy", $"<numerFaktury>{d.fa[0]}</numerFaktury>" + Kontr(d))).Single()["brutto"]);
        Assert.Empty(Soap.Rows(Call("ZwrocDaneFakturyDostawcy", $"<numerFaktury>{d.fa[0]}</numerFaktury>" + Kontr(d, "9999"))));
        // Confirming receipt takes the invoice off the new list, leaving only the second one.
        Call("PotwierdzenieOdbioruDokumentu", $"<numer>{d.fa[0]}</numer>" + Kontr(d));
        Assert.Equal(new[] { d.fa[1] }, Nowe());
    }

    [Fact]
    public void Job8_PortalInvoices()
    {
        var d = Dane();
        var r = Call("DajFaktury", Zadanie(d, "<Status></Status>"));
        // The count is 3 while only two FA documents exist, so Numer values are filtered by the
        // FA/ prefix before comparing.
        Assert.Equal("3", All(r, "IloscFaktur").Single());
        Assert.Equal(d.fa.OrderByDescending(n => n, StringComparer.Ordinal), All(r, "Numer").Where(n => n.StartsWith("FA/")));
        var f = Call("DajFaktura", Z(d, $"<FakturaId>{d.fa1}</FakturaId>"));
        Assert.Empty(All(Call("DajFaktura", Z(Dane(), $"<FakturaId>{d.fa1}</FakturaId>")), "Ilosc"));
        Assert.Equal(("400.00", "492.00", 2), (All(f, "Netto")[0], All(f, "Brutto").Single(), f.Descendants(XName.Get("SerwisPozycja", Ns)).Count()));
        var x = Call("WyszukajFaktura", Z(d, $"<NumerFaktury>{d.fk}</NumerFaktury>"));
        // Looking up the correction's number as an invoice fails with a message.
        Assert.Equal(("false", "Nie znaleziono FA"), (All(x, "Sukces").Single(), All(x, "Wiadomosc").Single()));
    }

    [Fact]
    public void Job9_PortalCorrections()
    {
        var d = Dane();
        var r = Call("DajKorekty", Zadanie(d));
        // Expects one correction, linked to the first invoice and worth -1 × 100.
        Assert.Equal(("1", d.fk, d.fa[0], "-100.00"), (All(r, "IloscKorekt").Single(), All(r, "Numer").Single(), All(r, "Powiazany").Single(), All(r, "Netto").Single()));
        var k = Call("WyszukajKorekta", Z(d, $"<NumerKorekty>{d.fk}</NumerKorekty>"));
        Assert.Equal(("-1.000", "-100.00"), (All(k, "Ilosc").Single(), All(k, "Netto")[1]));
        // The Id read back from WyszukajKorekta is requested here with another contractor's
        // credentials.
        Assert.Empty(All(Call("DajKorekta", Z(Dane(), $"<KorektaId>{All(k, "Id").Single()}</KorektaId>")), "Ilosc"));
        // An unknown Motonet number makes the call report Sukces false.
        Assert.Equal("false", All(Call("DajKorekty", Zadanie(d).Replace(d.mot, "000000")), "Sukces").Single());
    }

    [Fact]
    public void Job10_PortalGoodsIssues()
    {
        var d = Dane();
        // Limit 1 returns one issue while IloscWz still counts both. Its net is 2 lines × 3 × 50 =
        // 300.
        var r = Call("DajWzLista", Zadanie(d).Replace("<Limit>0", "<Limit>1"));
        Assert.Equal(("2", 1, "300.00"), (All(r, "IloscWz").Single(), All(r, "Numer").Length, All(r, "Netto").Single()));
        var w = Call("DajWzSzczegoly", Z(d, $"<WzId>{d.wz1}</WzId>"));
        Assert.Single(w.Descendants(XName.Get("SerwisPozycja", Ns)));
        Assert.Empty(All(Call("DajWzSzczegoly", Z(Dane(), $"<WzId>{d.wz1}</WzId>")), "Ilosc"));
    }

    [Fact]
    public void Job12_DocumentDownload()
    {
        var d = Dane();
        string K = $"<fiks>{d.fiks}</fiks><motonet>{d.mot}</motonet>";
        var fa = Call("PobierzFaktury", K);
        // Downloads take the skonto of 10 off: 400 net becomes 360, a 200 line becomes 180, and
        // 360 net comes out as 442.80 gross.
        Assert.Equal((string.Join(",", d.fa), true, true), (string.Join(",", All(fa, "Numer")), All(fa, "Netto").Contains("360.00") && All(fa, "Netto").Contains("180.00"), All(fa, "Brutto").Contains("442.80")));
        Assert.Equal(new[] { d.fk }, All(Call("PobierzKorekty", K), "Numer"));
        string Wz(bool a) => string.Join(",", All(Call("PobierzWydanieMagazynowe", K + $"<aktualizujStatusPobrania>{a.ToString().ToLower()}</aktualizujStatusPobrania>"), "ID"));
        // The first call, with the status update, lists both issues and marks them, so the
        // following call without it finds none.
        Assert.Equal(2, Wz(true).Split(',').Length);
        Assert.Equal("", Wz(false));
        var bez = Dane("N");
        // A contractor with pobieranie_faktur 'N' gets an exception whose message mentions
        // pobierania.
        Assert.Contains("pobierania", Assert.ThrowsAny<Exception>(() => Call("PobierzFaktury", $"<fiks>{bez.fiks}</fiks><motonet>{bez.mot}</motonet>")).Message);
    }
}

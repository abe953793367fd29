/*
 * Tests the warehouse, staff-turnover and receivables reports of the WSRaport SOAP service against
 * a live database. Each test inserts its own rows through SQL, keyed by a unique prefix, user or
 * contractor, then calls report methods and checks the returned fields against totals worked out
 * from those rows. Call and Rows fix the service name and namespace. Art creates articles with
 * purchase price 2, which every expected value and margin below depends on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class RaportMagazynTests
{
    const string Service = "WSRaport", Ns = "http://parts-service.example/";
    /// <summary>
    /// Both bounds of Okres are today's date, so the period covers a single day.
    /// </summary>
    static readonly string D = $"{DateTime.Today:yyyy-MM-dd}", Okres = $"<dataOd>{D}</dataOd><dataDo>{D}</dataDo>";
    static XElement Call(string method, string body) => Soap.Call(Service, Ns, method, body);
    /// <summary>
    /// Rows turns the response into one field dictionary per returned row; the tests read fields by
    /// column name.
    /// </summary>
    static Dictionary<string, string>[] Rows(string method, string body) => Soap.Rows(Call(method, body));
    /// <summary>
    /// Returns the new art_id as text. The article is named n plus its index, so index 2 appears as
    /// n2 in the expected report lines.
    /// </summary>
    static string Art(string p, string i) => Sql($"insert into artykul (prefiks, indeks, nazwa, cena_zakupu) values ('{p}', '{i}', 'n{i}', 2) returning art_id");

    [Fact]
    public void Obroty_pracownikow()
    {
        var (p, u) = (Soap.Unique("O"), Sql($"insert into uzytkownik (login) values ('{Soap.Unique("u")}') returning uzyt_id"));
        var (a1, a2) = (Art(p, "1"), Art(p, "2"));
        // A second FA document for the same user is marked w_przygotowaniu = 'T' and gets no
        // positions. The report below still expects a document count of 1.
        var d = Sql($"insert into dokument (typ, uzyt_id) values ('FA', {u}) returning dok_id; insert into dokument (typ, uzyt_id, w_przygotowaniu) values ('FA', {u}, 'T')");
        var wz = Sql($"insert into dokument_magazynowy (rodzaj, uzyt_id, filia_id) values ('WZ', {u}, 1) returning dokmag_id");
        // The sales total is 2*10 + 1*5 = 25.00. The margin of 9.00 is 2*3 for the first position
        // plus 1*(5 - 2) for the second, whose marza is null, using purchase price 2. The WZ
        // issues 4 more of a1, and its wydanie row has status 2.
        Sql($"insert into dokument_pozycja (dok_id, art_id, ilosc, cena, marza) values ({d}, {a1}, 2, 10, 3), ({d}, {a2}, 1, 5, null); insert into dokmag_pozycja " +
            $"(dokmag_id, art_id, ilosc, cena) values ({wz}, {a1}, 4, 10); insert into wydanie (dokmag_id, uzyt_id, status, czas_statusu) values ({wz}, {u}, 2, now())");
        string Q(int id) => $"<query><DateFrom>{D}</DateFrom><DateTo>{D}</DateTo><BranchId>0</BranchId><UserId>{id}</UserId></query>";
        // Expects exactly one line: the user id, a login starting with u, one document, 25.00
        // turnover and 9.00 margin.
        Assert.Matches($@"^{u}\|u\w+\|1\|25\.00\|9\.00$", Assert.Single(Soap.Strings(Call("RaportObrotyPracownikow", Q(int.Parse(u))))));
        var ix = Call("RaportObrotyPracownikowIndeksy", $"<data_od>{D}</data_od><data_do>{D}</data_do><tryb>0</tryb><wz_nieprzypisane>true</wz_nieprzypisane>" +
            $"<wz_przypisane>false</wz_przypisane><korekty>false</korekty><filia_id>0</filia_id><prefiks>{p}</prefiks><uzyt_id>{u}</uzyt_id>").Elements();
        // Only unassigned WZ issues are included. a1 totals 2 from the invoice plus 4 from the WZ,
        // which is 6.000; a2 has only its invoice quantity of 1.000.
        Assert.Equal(new[] { "6.000", "1.000" }, ix.Select(e => e.Element(XName.Get("Ilosc", Ns)).Value));
        Assert.Equal("4.000", Rows("RaportWydanieTowaru", Okres + $"<uzytkownik_id>{u}</uzytkownik_id><filia_id>1</filia_id>").Single()["ilosc"]);
    }

    [Fact]
    public void Wierzytelnosci_i_platnosci()
    {
        var k = Sql($"insert into kontrahent (skrot) values ('{Soap.Unique("W")}') returning kontr_id");
        // Receivable A is 100, of which 30 is paid, and it fell due five days ago. Receivable B is
        // 40, fully paid, and falls due today.
        var w = Sql($"insert into wierzytelnosc (kontr_id, filia_id, nr_dokumentu, kwota, zaplacono, termin_platnosci) values ({k}, 1, 'A', 100, 30, current_date - 5), " +
            $"({k}, 1, 'B', 40, 40, current_date) returning wierz_id");
        // Adds one repayment per receivable equal to its zaplacono, so the repayments match what
        // the receivables record as paid.
        Sql($"insert into splata (wierz_id, kwota, kwota_pln, data) select wierz_id, zaplacono, 0, current_date from wierzytelnosc where kontr_id = {k}");
        var f = $"{Okres}<terminPlat>{D}</terminPlat><kontr_id>{k}</kontr_id><opcjaSplacenia>2</opcjaSplacenia><filia><int>1</int></filia><aktywni_wszyscy>true</aktywni_wszyscy>" +
            "<nr_obslugi>0</nr_obslugi><warunek>false</warunek><sposob_plat>0</sposob_plat>";
        // With opcjaSplacenia 2 only the unpaid receivable A is returned: 100 - 30 = 70.00
        // remaining, 5 days overdue.
        var r = Rows("Wierzytelnosci", f).Single();
        Assert.Equal(("A", "70.00", "5"), (r["nr_dokumentu"], r["pozostalo"], r["dni_po_terminie"]));
        // Reuses the filter but sets opcjaSplacenia to 0 and renames the warunek element to
        // wgDatySplaty. With both receivables included, kwota is 100 + 40 = 140.00 and zaplacono
        // is 30 + 40 = 70.00.
        var s = Rows("WierzytelnosciStanNaDzien", f.Replace("a>2", "a>0").Replace("warunek", "wgDatySplaty") + $"<dzien>{D}</dzien><parametrAgragacji>1</parametrAgragacji>" +
            "<wszystkiefilieKontrahenta>false</wszystkiefilieKontrahenta><iloscDniPrzeterminowanychOd>0</iloscDniPrzeterminowanychOd><iloscPrzeterminowanychDo>0</iloscPrzeterminowanychDo>").Single();
        Assert.Equal(("140.00", "70.00"), (s["kwota"], s["zaplacono"]));
        // Each of the two repayments counts as one payment document.
        Assert.Equal(2, Rows("ZwrocDokumentyPlatnosci", $"{Okres}<kontr_id>{k}</kontr_id><sposobPlatnosci>0</sposobPlatnosci>").Length);
        // Only A is past due, so the overdue sum is its remaining 70.00.
        Assert.Equal("70.00", Rows("ZwrocWierzytelnosciZestawienieRaport", $"<kontr_id>{k}</kontr_id><aktywni_wszyscy>true</aktywni_wszyscy><nr_obslugi>0</nr_obslugi>").Single()["przeterminowane"]);
    }

    [Fact]
    public void Stany_i_lokalizacje()
    {
        var (p, m) = (Soap.Unique("M"), Sql("insert into magazyn (filia_id) values (1) returning nr_mag"));
        var (a1, a2) = (Art(p, "1"), Art(p, "2"));
        // Sets stock of 5 for a1 and 3 for a2 and makes a2 a substitute of a1. Puts all 5 of a1 on
        // location Z1-R2-P3. Issues 1 of a1 on a WZ, which leaves a2 as the only article without
        // movement.
        Sql($"insert into stan_magazynowy (art_id, nr_mag, stan) values ({a1}, {m}, 5), ({a2}, {m}, 3); insert into zamiennik values ({a1}, {a2}, 1); with l as (insert into " +
            $"lokalizacja (nr_mag, nazwa) values ({m}, 'Z1-R2-P3') returning lok_id) insert into artykul_lokalizacja (art_id, lok_id, stan) select {a1}, lok_id, 5 from l; with w as " +
            $"(insert into dokument_magazynowy (rodzaj, nr_mag) values ('WZ', {m}) returning dokmag_id) insert into dokmag_pozycja (dokmag_id, art_id, ilosc) select dokmag_id, {a1}, 1 from w");
        Assert.Equal(a2, Rows("RaportNierotujaceArtykuly", $"{Okres}<prefiks>{p}</prefiks><tylko_niezerowe>true</tylko_niezerowe><nrMag>{m}</nrMag>").Single()["art_id"]);
        var s = Rows("RaportMagazynPodsumowanie", $"<prefiks>{p}</prefiks><nrMag>{m}</nrMag><niezerowe>true</niezerowe>").Single();
        // There are 2 articles, 5 + 3 = 8 units, valued at 8 * 2 = 16.00.
        Assert.Equal(("2", "8.000", "16.00"), (s["liczba_artykulow"], s["stan"], s["wartosc"]));
        var z = Rows("RaportStrefyRegalyMagazyn", $"<prefiks>{p}</prefiks><tylkoAktywne>true</tylkoAktywne><tylkoNiezerowe>true</tylkoNiezerowe>{Soap.Array("listaStref", "Z1")}").Single();
        // Zone Z1 and rack R2 come from the parts of the location name; only a1 is stored there.
        Assert.Equal(("Z1", "R2", "1"), (z["strefa"], z["regal"], z["liczba_artykulow"]));
        Assert.Equal(2, Rows("RaportTowarNaLokalizacje", $"<idMag>{m}</idMag><lokalizacja_nazwa>Z1</lokalizacja_nazwa><pokazujTylkoNiezerowe>true</pokazujTylkoNiezerowe>" +
            "<nonLocationReleasedArticlesFlag>true</nonLocationReleasedArticlesFlag>").Length);
        Assert.Equal($"{p}.2|n2|{m}|3.000|0.000||6.00", Soap.Strings(Call("GenerateStockReport", $"<query><DepotId>{m}</DepotId><Prefix>{p}</Prefix><OnlyNonZero>true</OnlyNonZero></query>"))[1]);
        Assert.Contains(Rows("ZwrocZastepniki", ""), r => r["indeks"] == $"{p}.1" && r["indeks_zam"] == $"{p}.2");
    }

    [Fact]
    public void Remanent()
    {
        var p = Soap.Unique("R");
        var (a1, a2, d) = (Art(p, "1"), Art(p, "2"), Sql("insert into dokument_magazynowy (rodzaj, nr_mag) values ('-R', 1) returning dokmag_id"));
        // a1 gets two positions of 2 and 1 at price 3; a2 gets one of 4 at price 1. A wrong
        // barcode is also recorded against a2.
        Sql($"insert into dokmag_pozycja (dokmag_id, art_id, ilosc, cena) values ({d}, {a1}, 2, 3), ({d}, {a1}, 1, 3), ({d}, {a2}, 4, 1);" +
            $"insert into remanent_bledny_kod (art_id, kod, powod) values ({a2}, '{p}x', 'inny artykuł')");
        // Positions are summed per article and signed negative for the -R document: a1 gives
        // -3.000 and -9.00 (3 * 3), a2 gives -4.000 and -4.00.
        Assert.Equal(new[] { $"{a1}|{p}.1|n1|1|-3.000|-9.00|0", $"{a2}|{p}.2|n2|1|-4.000|-4.00|0" }, Soap.Strings(Call("RaportRemanent", $"<filtr>{d}</filtr><prefiks>{p}</prefiks>")));
        Assert.Contains($"{p}x|{p}.2|n2|inny artykuł", Soap.Strings(Call("ZwrocRemanentBledneKodyKreskowe", "")));
    }
}

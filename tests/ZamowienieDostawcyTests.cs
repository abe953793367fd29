/*
 * Tests the supplier-side methods of WSZamowienie: order proposals from min/max stock, online
 * supplier settings, supplier account numbers and saved line responses. Each test builds its own
 * branch, warehouse, article or contractor with SQL, passes parameters as name/value pairs, and
 * checks the stored rows with SQL aggregates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class ZamowienieDostawcyTests
{
    const string Service = "WSZamowienie", Ns = "http://services.example/";

    static string Call(string method, params object[] p) => Soap.Call(Service, Ns, method, X(p)).Value;
    static Dictionary<string, string>[] Rows(string method, params object[] p) => Soap.Rows(Soap.Call(Service, Ns, method, X(p)));
    static string Art() => Sql($"insert into artykul (prefiks, indeks) values ('{Soap.Unique("ZD")}', 'X') returning art_id");
    static string Kontr() => Sql($"insert into kontrahent (skrot) values ('{Soap.Unique("ZD")}') returning kontr_id");
    static string Filia() => Sql($"insert into filia (skrot) values ('{Soap.Unique("ZD")}') returning filia_id");

    [Fact]
    public void ProposalsComeFromMinMaxStock()
    {
        string f = Filia(), m = Sql($"insert into magazyn (filia_id) values ({f}) returning nr_mag"), a = Art(), b = Art();
        // Article a comes in packs of four and has 1 unit on WZ; b comes in single units with
        // nothing on WZ.
        Sql($"update artykul set opakowanie = 4 where art_id = {a}; " +
           $"insert into stan_magazynowy (art_id, nr_mag, stan, stan_min, stan_max, stan_wz) values ({a}, {m}, 2, 5, 10, 1), ({b}, {m}, 1, 3, 6, 0)");
        Dictionary<string, string>[] Lista(string prefiks) => Rows("ZwrocListeZamowieniaMinMax", "nr_mag", m, "prefiks", prefiks, "uwzglednij_opakowanie", "true",
            "zam_do_max", "true", "uwzglednij_wz", "true", "dataOd", "2024-01-01T00:00:00", "dataDo", "2030-01-01T00:00:00", "filiId", f);
        // For a, stock 2 minus 1 on WZ, filled to max 10, needs 9, which rounds up to packs of 4
        // as 12. For b, stock 1 filled to max 6 needs 5.
        Assert.Equal($"{a}:12.000 {b}:5.000", string.Join(" ", Lista("").OrderBy(r => int.Parse(r["art_id"])).Select(r => r["art_id"] + ":" + r["ilosc"])));
        // A prefix that no article has gives an empty list.
        Assert.Empty(Lista("NIEMA"));
    }

    [Fact]
    public void OnlineSupplierIsSavedReadAndDeleted()
    {
        string f = Filia(), k = Kontr();
        Assert.Equal("true", Call("ZapiszDostawceOnline", "dost_id", k, "ws1", "a", "aktywny", 84, "pobierzDok", 78, "filia_id", f,
            "ediMpRef", "E1", "sprawdzStanCene", 84, "k_pin", "P1"));
        var r = Rows("ZwrocDaneDostawcyOnline", "dost_id", k, "filia_id", f).Single();
        // The read-back shows sprawdz_stan_cene stored as T.
        Assert.Equal("a|E1|P1|T", $"{r["adres_ws1"]}|{r["edi_mp_ref"]}|{r["pin"]}|{r["sprawdz_stan_cene"]}");
        string Usun() => Call("UsunDostawceOnline", "dos_id", r["dos_id"]);
        // Repeating the delete answers 2 the first time and 0 the second, once the row is gone.
        Assert.Equal("2 0", $"{Usun()} {Usun()}");
    }

    [Fact]
    public void SupplierAccountNumbersAreSavedAndMainSet()
    {
        string dos = Sql($"insert into dostawca_online (kontr_id, filia_id, rodzaj) values ({Kontr()}, {Filia()}, 'I') returning dos_id");
        // Sends the numbers as a DataSet diffgram with an inline schema for table N and two rows,
        // fiks A and C.
        string Zapisz(object d) => Soap.Call(Service, Ns, "ZapiszNumeryDostawcyOnLine", X("dos_id", d) + "<dtNumery><xs:schema xmlns:xs=\"http://www.w3.org/2001/XMLSchema\" " +
            "xmlns:msdata=\"urn:schemas-microsoft-com:xml-msdata\"><xs:element name=\"D\" msdata:IsDataSet=\"true\" msdata:MainDataTable=\"N\"><xs:complexType><xs:choice maxOccurs=\"unbounded\">" +
            "<xs:element name=\"N\"><xs:complexType><xs:sequence>" + string.Concat("dostnumery_id fiks motonet pin glowne".Split().Select(c => $"<xs:element name=\"{c}\" type=\"xs:string\" minOccurs=\"0\"/>")) +
            "</xs:sequence></xs:complexType></xs:element></xs:choice></xs:complexType></xs:element></xs:schema><diffgr:diffgram xmlns:diffgr=\"urn:schemas-microsoft-com:xml-diffgram-v1\">" +
            "<D xmlns=\"\"><N><fiks>A</fiks></N><N><fiks>C</fiks></N></D></diffgr:diffgram></dtNumery>").Value;
        // Saving for the unknown dos_id -1 answers false.
        Assert.Equal("true false", $"{Zapisz(dos)} {Zapisz(-1)}");
        // Marks the second saved number as the main one.
        Assert.Equal("true", Call("UstawGlowneNumery", "dos_id", dos, "dostnumery_id", Rows("ZwrocNumeryDostawcyOnline", "dos_id", dos)[1]["dostnumery_id"]));
        // Afterwards A is not main and C is.
        Assert.Equal("A|N,C|T", Sql($"select string_agg(fiks || '|' || glowne, ',' order by dostnumery_id) from dostawca_numery where dos_id = {dos}"));
    }

    [Fact]
    public void OnlineOrderResponsesAreSavedPerLine()
    {
        // High random line ids keep these rows apart from other tests' rows. Response i gets PozId
        // p+i and quantity i+2.
        int p = new Random().Next(100000000, int.MaxValue - 10);
        string Zapisz(params string[] o) => Call("ZapiszSzczegolyOdpowiedziPozycji", "odpowiedzi", string.Concat(o.Select((k, i) =>
            $"<ZamowienieSzczegolyOdpowiedziDto>{X("PozId", p + i, "Ilosc", i + 2, "Cena", 9.5, "DataDostawy", "2024-05-06T00:00:00", "Komunikat", k)}</ZamowienieSzczegolyOdpowiedziDto>")));
        // An empty list of responses is refused with false.
        Assert.Equal("true false", $"{Zapisz("ok", "brak")} {Zapisz()}");
        Assert.Equal("2.000 ok 9.50,3.000 brak 9.50", Sql($"select string_agg(ilosc || ' ' || komunikat || ' ' || cena, ',' order by poz_id) " +
            $"from zamowienie_odpowiedz where poz_id in ({p}, {p + 1})"));
    }
}

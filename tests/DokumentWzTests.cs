/*
 * Tests the WSDokument service on WZ documents. The cases cover scan counting and the scanned
 * flag, listing WZs for invoicing, splitting lines onto a new WZ, changing a document's contractor
 * with repricing, and finding PZ lines that can still go back to a supplier. Each test seeds its
 * own rows with SQL through small factories that return the new key, then calls the service and
 * checks either the response or the database. Soap.Unique keeps the short names and prefixes of
 * separate runs apart.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class DokumentWzTests
{
    /// <summary>
    /// Every call in this class goes to this service name and namespace.
    /// </summary>
    const string Service = "WSDokument", Ns = "http://selrotro.example/";

    static XElement Call(string method, string body) => Soap.Call(Service, Ns, method, body);
    /// <summary>
    /// Returns one column from each row of a table-shaped response, in response order.
    /// </summary>
    static string[] Pole(XElement tabela, string pole) => Soap.Rows(tabela).Select(r => r[pole]).ToArray();
    /// <summary>
    /// The NIP defaults to empty, and the unique short name keeps contractors from different tests
    /// apart.
    /// </summary>
    static string Kontr(string nip = "") => Soap.Sql($"insert into kontrahent (skrot, nip) values ('{Soap.Unique("DW")}', '{nip}') returning kontr_id");
    static string Art() => Soap.Sql($"insert into artykul (prefiks, indeks) values ('{Soap.Unique("DW")}', 'X') returning art_id");
    /// <summary>
    /// Status defaults to N and docelowo to empty, while branch and warehouse are always 1.
    /// </summary>
    static string Dok(string rodzaj, object kontr, string status = "N", string docelowo = "") => Soap.Sql("insert into dokument_magazynowy (rodzaj, " +
        $"kontr_id, status, docelowo, filia_id, nr_mag) values ('{rodzaj}', {kontr}, '{status}', '{docelowo}', 1, 1) returning dokmag_id");
    /// <summary>
    /// The price is always 10, and a given zrodlo links the line to an earlier line through
    /// pozmag_id_zrodlo; otherwise it is SQL null.
    /// </summary>
    static string Poz(object dok, object art, object ilosc, object zrodlo = null) => Soap.Sql("insert into dokmag_pozycja (dokmag_id, art_id, " +
        $"ilosc, cena, pozmag_id_zrodlo) values ({dok}, {art}, {ilosc}, 10, {zrodlo ?? "null"}) returning pozmag_id");

    [Fact]
    public void WzScanCountsPositionsMarksTheWzAndDropsItsOpenShortages()
    {
        // Lines a (5) and b (2) belong to the WZ, while pz sits on a PZ, so the test can show that
        // non-WZ lines are not counted.
        string k = Kontr(), wz = Dok("WZ", k), a = Poz(wz, Art(), 5), b = Poz(wz, Art(), 2), pz = Poz(Dok("PZ", k), Art(), 1);
        // Scans add up per line: a gets 2 + 1.5 = 3.5 and b gets 1, while the pz scan later reads
        // 0.
        foreach (var (poz, q) in new[] { (a, "2"), (a, "1.5"), (b, "1"), (pz, "1") })
            Call("DoliczArtykulNaLiscieZeskanowanychPozycjiWz", X("pozId", poz, "ilosc", q, "uzytId", 4));
        // These calls carry 9 for line a and a trailing null, yet a still reads 3.500 and the WZ
        // stays unscanned, so neither call may change state.
        foreach (var m in new[] { "DoliczArtykulNaLiscieZeskanowanychPozycjiWz", "OznaczWzJakoZeskanowany" })
            Soap.Call(Service, Ns, m, X("pozId", a, "ilosc", 9, "uzytId", 4, "dokmagId", wz), null);
        // Each entry joins the line id with its count, and a line never scanned comes back as
        // plain 0 rather than 0.000.
        Assert.Equal(new[] { $"{a}3.500", $"{b}1.000", $"{pz}0" }, Call("ZwrocIloscZeskanowanychDlaPozycjiWz", Ints("pozycjeWz", a, b, pz)).Elements().Select(e => e.Value));
        string Skan() => Call("SprawdzCzySkanowany", X("dokmagId", wz)).Value;
        Assert.Equal("false", Skan());
        // Marking with a user id flips the flag read by Skan from false to true.
        Call("OznaczWzJakoZeskanowany", X("dokmagId", wz, "uzytId", 7));
        Assert.Equal("true", Skan());
    }

    [Fact]
    public void WzsAreListedForInvoicingSplitOntoNewWzsAndRepriced()
    {
        // w1 and w2 belong to two contractors who share one NIP, both with status N and docelowo
        // F, and only w1 gets a line (p1, quantity 2).
        string nip = Soap.Unique("N"), k = Kontr(nip), w1 = Dok("WZ", k, "N", "F"), w2 = Dok("WZ", Kontr(nip), "N", "F"), p1 = Poz(w1, Art(), 2);
        // These decoys have docelowo P or status A, and the listing below must leave them out.
        Dok("WZ", k, "N", "P"); Dok("WZ", k, "A", "F");
        // With nipx set, w2 of the other contractor is listed next to w1, exactly these two and in
        // this order.
        Assert.Equal(new[] { w1, w2 }, Pole(Call("ZaladujWZDoFakturowania", X("kontr_id", k, "docelowo_in", "FX", "filia_id", 1, "nipx", nip)), "dokmag_id"));
        // The response text is split on '|': the first part is the new WZ id and the second must
        // match what WydzielNowaWZ returns.
        string Nowa(object kontr) => Call("UtworzNowaWZPrzeniesienie", X("kontr_id", kontr, "uzyt_id", 4, "kurs", 2, "nr_waluty", 1, "nr_magazynu", 1, "filia_id", 1)).Value;
        var n = Nowa(k).Split('|');
        // An unknown contractor (-1) yields an empty string.
        Assert.Equal("", Nowa(-1));
        Assert.Equal(n[1], Call("WydzielNowaWZ", Ints("lista_pozid", p1) + X("dokmag_id_new", n[0], "sposob_podsum", 0, "uzyt_id", 4, "filia_id", 1, "kontr_id", k)).Value);
        // p1 now sits on the new WZ, whose number starts with WZ/, and carries the kurs of 2 given
        // to Nowa, stored with four decimals.
        Assert.Equal($"{n[0]} 2.0000", Soap.Sql($"select dokmag_id || ' ' || kurs from dokmag_pozycja join dokument_magazynowy using (dokmag_id) where pozmag_id = {p1} and numer like 'WZ/%'"));
    }

    [Fact]
    public void ContractorOfDocumentsPzAndReservationsIsChanged()
    {
        // fa (type FA) and pg (type PG) are both documents of k, and the WZ is tied to fa below
        // through doksp_id.
        string k = Kontr(), k2 = Kontr(), a = Art(), fa = Soap.Sql($"insert into dokument (kontr_id, typ) values ({k}, 'FA') returning dok_id"),
            pg = Soap.Sql($"insert into dokument (kontr_id, typ) values ({k}, 'PG') returning dok_id"), wz = Dok("WZ", k);
        Poz(wz, a, 1); Poz(wz, Art(), 2);
        // The special price of 21 for article a and contractor k2 is valid today, so repricing for
        // k2 gives line a the price 21.
        Soap.Sql($"update dokument_magazynowy set doksp_id = {fa} where dokmag_id = {wz}; insert into cena_specjalna values ({a}, {k2}, 21, current_date, current_date)");
        string Zmien(object dok, string rodzaj) => Call("ZmienKontrahentaDokumentu", X("dok_id", dok, "rodzaj", rodzaj, "przelicz_ceny", "true", "kontr_id", k2,
            "uzyt_id", 4, "sposob_podsumowania", 0, "kontrKasaPG", "false")).Value;
        // Changing the FA succeeds while the PG change returns false, and both run in that order
        // because the interpolation is evaluated left to right.
        Assert.Equal("true false", $"{Zmien(fa, "FA")} {Zmien(pg, "PG")}");
        // The WZ follows its FA to k2, line a is repriced from 10 to 21.00, the other line becomes
        // 0.00, and zmienil holds the user id 4.
        Assert.Equal($"{k2}:21.00,0.00:4", Soap.Sql("select concat_ws(':', kontr_id, (select string_agg(cena::text, ',' order by pozmag_id) from dokmag_pozycja p " +
            $"where p.dokmag_id = d.dokmag_id), zmienil) from dokument_magazynowy d where dokmag_id = {wz}"));
    }

    [Fact]
    public void SupplierReturnSourcesLeaveOutReturnedAndCorrectedQuantities()
    {
        // p1 has 10 of a on pz1, p2 has 5 of a on pz2, and pr has 3 of article r on pz2.
        string s = Kontr(), a = Art(), r = Art(), pz1 = Dok("PZ", s), pz2 = Dok("PZ", s), p1 = Poz(pz1, a, 10), p2 = Poz(pz2, a, 5), pr = Poz(pz2, r, 3);
        // Article r is registered as a regeneracja of a.
        Soap.Sql($"insert into regeneracja (reg_id, artzr_id) values ({r}, {a})");
        // A WZD line of 4 sourced from p1 leaves 10 - 4 = 6 to return.
        Poz(Dok("WZD", s), a, 4, p1);
        // A PZK correction of -5 on p2 leaves nothing, so p2 must vanish from the list.
        Poz(Dok("PZK", s), a, -5, p2);
        string[] Zrodla(object art, string reg) => Soap.Rows(Call("ZwrocDokumentyPZDoZwrotu", X("art_id", art, "kontr_id", s, "nr_mag", 0, "regeneracja", reg,
            "zwrotMM", "false"))).Select(w => w["pozmag_id"] + ":" + w["do_zwrotu"]).ToArray();
        Assert.Equal(new[] { $"{p1}:6.000" }, Zrodla(a, "false"));
        // With regeneracja true for r, both the 6 left on p1 and the 3 on pr are offered.
        Assert.Equal(new[] { $"{p1}:6.000", $"{pr}:3.000" }, Zrodla(r, "true"));
        // p1 is not a regenerated line, so no data comes back for it.
        Assert.Empty(Soap.Rows(Call("ZwrocDanePozycjiRegenerowanejDoZwrotu", X("pozreg_id", p1))));
    }
}

/*
 * Runs WSPozycje methods that edit existing positions: WZ edits that move stock to a returns
 * location, quantity and price corrections on a correction document, and tracing of scanned and
 * removed WZ positions. Replies are flattened by L into the space-joined values of their leaf
 * elements, so each result is compared as a single string. Positions are created directly in the
 * tables with price 10, and their keys are passed to the service.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class PozycjeEdycjaTests
{
    const string Service = "WSPozycje", Ns = "http://vendor.example/";

    static XElement R(string method, params object[] p) => Soap.Respond(Service, Ns, method, X(p));
    static string V(string method, params object[] p) => R(method, p).Elements().First().Value;
    /// <summary>
    /// Only leaf elements contribute values. skip drops leading leaves, such as a flag that
    /// precedes the data.
    /// </summary>
    static string L(XElement e, int skip = 0) => string.Join(" ", e.Descendants().Where(d => !d.HasElements).Skip(skip).Select(d => d.Value));
    static string Art() => Sql($"insert into artykul (prefiks, indeks) values ('PE', '{Soap.Unique("")}') returning art_id");
    static string Dok(string rodzaj, object mag = null, char st = 'N') => Sql($"insert into dokument_magazynowy (rodzaj, status, nr_mag) values ('{rodzaj}', '{st}', {mag ?? "null"}) returning dokmag_id");
    /// <summary>
    /// t and id let the same helper write into dokument_pozycja: t ends at the table's key prefix
    /// and the helper appends _id.
    /// </summary>
    static string Poz(object dok, object art, int ilosc, string t = "dokmag_pozycja (dokmag", string id = "pozmag") =>
        Sql($"insert into {t}_id, art_id, ilosc, cena) values ({dok}, {art}, {ilosc}, 10) returning {id}_id");
    /// <summary>
    /// Everything except quantity and price is fixed, so each call changes only those two values.
    /// </summary>
    static string Wz(object poz, int ilosc, int cena) => L(R("UpdatePozycjiNaWz", "poz_id", poz, "cena", cena, "vat", 8, "rabat", 5, "ilosc", ilosc, "nazwa", "N", "sztywna_cena", 84,
        "docelowo", 70, "uzyt_id", 3, "sposob_podsumowania", 0, "filia_id", 1, "automat", "false"));

    [Fact]
    public void WzPositionsAreEdited()
    {
        // The location is flagged zwroty T and is where units taken off a WZ are expected to go.
        string m = Sql("insert into magazyn default values returning nr_mag"), lok = Sql($"insert into lokalizacja (nr_mag, nazwa, zwroty) values ({m}, 'ZW', 'T') returning lok_id");
        string a = Art(), wz = Dok("WZ", m), p = Poz(wz, a, 5), q = Poz(wz, a, 4);
        // Lowering p from 5 to 3 returns 1, the article, 2.000 units, and location lok named ZW.
        // Editing a position on a status A document returns 0.
        Assert.Equal(($"1 {a} 2.000 {lok} ZW", "0"), (Wz(p, 3, 12), Wz(Poz(Dok("WZ", m, 'A'), a, 1), 1, 1)));
        Wz(q, 3, 9);
        // q dropped from 4 to 3, so the location holds 2 + 1 = 3.000.
        Assert.Equal("3.000:12.00,3.000:9.00 3.000", Sql($"select string_agg(ilosc || ':' || cena, ',' order by pozmag_id) || ' ' || (select stan from artykul_lokalizacja where lok_id = {lok}) from dokmag_pozycja where dokmag_id = {wz}"));
    }

    [Fact]
    public void EntriesAreCorrectedInPreparedCorrection()
    {
        // kor is a correction of fa that is still in preparation.
        string fa = Sql("insert into dokument default values returning dok_id"), kor = Sql($"insert into dokument (dok_id_korygowany, w_przygotowaniu) values ({fa}, 'T') returning dok_id");
        string p = Poz(fa, Art(), 5, "dokument_pozycja (dok", "poz");
        // m[5..] removes the leading Entry, so EntryQuantity sends a quantity element and
        // EntryPrice a price element. skip 1 drops the first leaf of the reply.
        string Kor(string m, object dok, object v) => L(R("Correct" + m, "correctionDocumentId", dok, "correctedDocumentId", fa, "correctedEntryId", p, m[5..].ToLower(), v,
            "recalculateExchangeRate", "false", "userId", 3), 1);
        // Using fa itself as the correction gives an empty result. Quantity 5 to 3 gives -2 × 10 =
        // -20. Price 10 to 8 on the remaining 3 gives 3 × -2 = -6.
        Assert.Equal(("", "-2.000 10.00 -20.00000", "3.000 -2.00 -6.00000"), (Kor("EntryQuantity", fa, 1), Kor("EntryQuantity", kor, 3), Kor("EntryPrice", kor, 8)));
        // After both corrections the position stands at 8.00 for 3.000 units.
        Assert.Equal("true 8.00 3.000", L(R("ZwrocCeneIloscPoKorektach", "poz_id", p, "ostatnia", "true")));
    }

    [Fact]
    public void ScannedPositionsAndRemovedWzPositionsAreTraced()
    {
        string wz = Dok("WZ"), a = Poz(wz, Art(), 2), b = Poz(wz, Art(), 3);
        // a is scanned twice, one unit each time. b is never scanned.
        Sql($"insert into skanowanie_wz (pozmag_id, ilosc) values ({a}, 1), ({a}, 1)");
        Assert.Equal("true false", V("SprawdzCzyPozycjaZeskanowana", "poz_id", a) + " " + V("SprawdzCzyPozycjaZeskanowana", "poz_id", b));
        Wz(a, 0, 15); Wz(b, 0, 10);
        // Today's date in sortable format bounds the search. Both zeroed positions appear: a with
        // 2.000 scanned and b with 0.000.
        Assert.Equal($"{a}:2.000,{b}:0.000", string.Join(",", Soap.Rows(R("ZaladujSkasowanePozycjeWZ", "dataod", $"{DateTime.Today:s}", "datado", $"{DateTime.Today:s}").Elements().First())
            .Where(w => w["dokmag_id"] == wz).Select(w => w["pozmag_id"] + ":" + w["zeskanowano"])));
    }
}

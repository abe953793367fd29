/*
 * Tests WZ position deletion with reasons, sales corrections, and removal of quantities from -R
 * documents. R flattens each response into space-separated words. Fixtures are inserted straight
 * into the database, and Ins returns the first column of the new row.
 */
using System.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class SprzedazKorektyTests
{
    const string Service = "WSSprzedaz", Ns = "http://erp-service.example/";

    /// <summary>
    /// Each child of the response becomes one word. Its children's values are joined by commas; a
    /// child with its own children gives their values joined by colons; a childless element gives
    /// its own text. For example,
    /// &lt;a&gt;&lt;i&gt;1&lt;/i&gt;&lt;i&gt;2&lt;/i&gt;&lt;/a&gt;&lt;b&gt;x&lt;/b&gt; yields "1,2
    /// x".
    /// </summary>
    static string R(string method, params object[] p) => string.Join(" ", Soap.Respond(Service, Ns, method, X(p)).Elements()
        .Select(e => string.Join(",", e.Elements().Select(i => i.HasElements ? string.Join(":", i.Elements().Select(v => v.Value)) : i.Value).DefaultIfEmpty(e.Value))));
    static string Ins(string sql) => Sql($"insert into {sql} returning *").Split('|')[0];
    static string Art() => Ins($"artykul (prefiks, indeks) values ('SK', '{Soap.Unique("")}')");
    static string Poz(object d, object a, int ilosc) => Ins($"dokmag_pozycja (dokmag_id, art_id, ilosc) values ({d}, {a}, {ilosc})");
    /// <summary>
    /// Sets m to a new warehouse that has a returns location.
    /// </summary>
    static string Lok(out string m) => (m = Sql("insert into magazyn (nazwa) values ('SK') returning nr_mag")) + Sql($"insert into lokalizacja (nr_mag, nazwa, zwroty) values ({m}, 'ZW', 'T') returning ''");

    [Fact]
    public void WzPositionsAreDeletedWithReasons()
    {
        Lok(out string m);
        string wz = Ins($"dokument_magazynowy (rodzaj, nr_mag) values ('WZ', {m})"), p1 = Poz(wz, Art(), 2), p2 = Poz(wz, Art(), 3);
        string Skasuj(object sp, string powody) => R("SkasujPozycjeWZPowodUsuniecia", "poz_lista", $"<int>{p1}</int><int>{p2}</int>", "doksp_id_lista", $"<int>{sp}</int>",
            "dokmag_id", wz, "uzyt_id", 5, "automat", "false", "powodUsunieciaPozZWzZeskanowanej", powody);
        // With a linked sales document and no reasons, the answer is 0 followed by an empty word.
        Assert.Equal("0 ", Skasuj(Ins("dokument default values"), ""));
        Assert.StartsWith("2 ", Skasuj(0, "<string>zly</string><string>brak</string>"));
        // Reasons pair with positions in order: the quantity 2 position gets zly and the quantity
        // 3 one gets brak, both under user 5.
        Assert.Equal("2.000 zly,3.000 brak", Sql($"select string_agg(ilosc || ' ' || powod, ',' order by pozmag_id) from dokmag_pozycja_usunieta where dokmag_id = {wz} and uzyt_id = 5"));
    }

    [Fact]
    public void CorrectionsArePreparedAndIssued()
    {
        string k = Ins($"kontrahent (skrot) values ('{Soap.Unique("SK")}')"), nr = Soap.Unique("FA");
        Lok(out string m);
        string fa = Ins($"dokument (kontr_id, nr_dokumentu, nr_mag) values ({k}, '{nr}', {m})"), pa = Ins($"dokument_pozycja (dok_id, art_id, ilosc, cena) values ({fa}, {Art()}, 5, 10)");
        // The receivable of 86.10 is the 70 of both positions times 1.23.
        string pb = Ins($"dokument_pozycja (dok_id, art_id, ilosc, cena) values ({fa}, {Art()}, 2, 10)") + Sql($"insert into wierzytelnosc (kontr_id, nr_dokumentu, kwota, termin_platnosci) values ({k}, '{nr}', 86.10, now()) returning ''");
        string kor = R("UtworzDokumentKorektaPrzygot", "drukowanie_uwag", 78, "termin_plat", "2030-01-01", "data_fakt_dost", "2030-01-01", "doksp_id_koryg", fa, "kontr_id", k, "nr_waluty", 1, "tytul_korekty", "zwrot");
        string Importuj(params string[] w) => R("ImportujPozycjeKorekty", "doksp_id", fa, "listapoz", string.Concat(w.Select(x => $"<string>{x}</string>")), "doksp_id_kor", kor);
        // The line taking 3 from pb, which holds only 2, comes back. The later lines are accepted
        // and give empty text.
        Assert.Equal(($"{pb}|-3", ""), (Importuj($"{pb}|-3"), Importuj($"{pa}|-2", $"{pb}|-1")));
        R("WystawKorekte", "doksp_id_przyg", kor, "stacja", "S", "korektyZbiorcze", "false");
        string Kwota() => Sql($"select kwota from wierzytelnosc where nr_dokumentu = '{nr}'");
        // After the correction, 86.10 − (2 + 1) × 10 × 1.23 = 49.20 remains. Correcting the whole
        // invoice answers true and leaves 0.00.
        Assert.Equal("49.20 true 0.00", $"{Kwota()} {R("WystawKorekteNaCalosc", "doksp_id_fa", fa, "termin_plat", "2030-01-01")} {Kwota()}");
    }

    [Fact]
    public void MinusRPositionsAreDeleted()
    {
        string a = Art(), r = Ins("dokument_magazynowy (rodzaj) values ('-R')"), p1 = Poz(r, a, 5), p2 = Poz(r, a, 2);
        string Usun(string poz, string art, int q) => R("UsunPozycjeZMinusR", "art_id", art, "poz_id", poz, "ilosc", q, "dok_id", r);
        // Taking 2 from p1 leaves 3, taking 2 from p2 removes it, and a mismatched article answers
        // false.
        Assert.Equal("true true false", $"{Usun(p1, a, 2)} {Usun(p2, a, 2)} {Usun(p1, Art(), 1)}");
        Assert.Equal($"{p1}:3.000", Sql($"select string_agg(pozmag_id || ':' || ilosc, ',') from dokmag_pozycja where dokmag_id = {r}"));
    }
}

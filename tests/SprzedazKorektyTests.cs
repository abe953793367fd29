using System.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class SprzedazKorektyTests
{
    const string Service = "WSSprzedaz", Ns = "http://erp-service.example/";

    static string S(string sql) => Soap.Sql(sql);
    static string X(params object[] p) => string.Concat(p.Chunk(2).Select(c => $"<{c[0]}>{c[1]}</{c[0]}>"));
    /// <summary>Result and out parameters joined by " ": a list's items by ",", an item's fields by ":".</summary>
    static string R(string method, params object[] p) => string.Join(" ", Soap.Respond(Service, Ns, method, X(p)).Elements()
        .Select(e => string.Join(",", e.Elements().Select(i => i.HasElements ? string.Join(":", i.Elements().Select(v => v.Value)) : i.Value).DefaultIfEmpty(e.Value))));
    static string Ins(string sql) => S($"insert into {sql} returning *").Split('|')[0];
    static string Art() => Ins($"artykul (prefiks, indeks) values ('SK', '{Soap.Unique("")}')");
    static string Lok(out string m) => (m = S("insert into magazyn (nazwa) values ('SK') returning nr_mag")) + S($"insert into lokalizacja (nr_mag, nazwa, zwroty) values ({m}, 'ZW', 'T') returning ''");

    [Fact]
    public void WzPositionsAndWzsAreDeletedWithReasons()
    {
        Lok(out string m);
        string a = Art(), b = Art(), wz = Ins($"dokument_magazynowy (rodzaj, nr_mag) values ('WZ', {m})"), fa = Ins("dokument default values");
        string p1 = Ins($"dokmag_pozycja (dokmag_id, art_id, ilosc) values ({wz}, {a}, 2)"), p2 = Ins($"dokmag_pozycja (dokmag_id, art_id, ilosc) values ({wz}, {b}, 3)");
        Ins($"dokmag_pozycja (dokmag_id, art_id, ilosc) values ({wz}, {a}, 1)");
        string Poz(object sp, string powody) => R("SkasujPozycjeWZPowodUsuniecia", "poz_lista", $"<int>{p1}</int><int>{p2}</int>", "doksp_id_lista", $"<int>{sp}</int>",
            "dokmag_id", wz, "uzyt_id", 5, "automat", "false", "powodUsunieciaPozZWzZeskanowanej", powody);
        string lok = S($"select lok_id || ':ZW' from lokalizacja where nr_mag = {m}");
        Assert.Equal(("0 ", $"2 {a}:2.000:{lok},{b}:3.000:{lok}"), (Poz(fa, ""), Poz(0, "<string>zly</string><string>brak</string>")));
        Assert.Equal(("false ", $"true {a}:1.000:{lok}"), (R("SkasujWZ", "dokmag_id", Ins($"dokument_magazynowy (rodzaj, doksp_id) values ('WZ', {fa})")),
            R("SkasujWZKontrolaSkanu", "dokmag_id", wz, "uzyt_id", 5, "powod", "anulowana")));
        Assert.Equal("2.000 zly,3.000 brak,1.000 anulowana|0", S($"select string_agg(ilosc || ' ' || powod, ',' order by pozmag_id) || '|' || " +
            $"(select count(*) from dokument_magazynowy where dokmag_id = {wz}) from dokmag_pozycja_usunieta where dokmag_id = {wz} and uzyt_id = 5"));
    }

    [Fact]
    public void CorrectionsArePreparedIssuedAndMadeForTheWhole()
    {
        string k = Ins($"kontrahent (skrot) values ('{Soap.Unique("SK")}')"), a = Art(), b = Art(), nr = Soap.Unique("FA");
        Lok(out string m);
        string fa = Ins($"dokument (kontr_id, nr_dokumentu, nr_mag) values ({k}, '{nr}', {m})"), pa = Ins($"dokument_pozycja (dok_id, art_id, ilosc, cena) values ({fa}, {a}, 5, 10)");
        string pb = Ins($"dokument_pozycja (dok_id, art_id, ilosc, cena) values ({fa}, {b}, 2, 10)") + S($"insert into wierzytelnosc (kontr_id, nr_dokumentu, kwota, termin_platnosci) values ({k}, '{nr}', 70, now()) returning ''");
        object[] D = { "drukowanie_uwag", 78, "termin_plat", "2030-01-01", "data_fakt_dost", "2030-01-01" };
        string kor = R("UtworzDokumentKorektaPrzygot", D.Concat(new object[] { "doksp_id_koryg", fa, "kontr_id", k, "nr_waluty", 1, "tytul_korekty", "zwrot" }).ToArray());
        string Importuj(params string[] w) => R("ImportujPozycjeKorekty", "doksp_id", fa, "listapoz", string.Concat(w.Select(x => $"<string>{x}</string>")), "doksp_id_kor", kor);
        string Usun() => R("UsunPozycjeZKorekty", "poz_id", S($"select coalesce(max(poz_id), 0) from dokument_pozycja where dok_id = {kor} and art_id = {b}"), "doksp_id", kor, "doksp_id_koryg", fa);
        Assert.Equal(($"{pb}|-3", "", "84 78"), (Importuj($"{pa}|-2", $"{pb}|-3"), Importuj($"{pb}|-1|9"), Usun() + " " + Usun()));
        Assert.Equal("true false -1", R("SprawdzCzyMoznaWystawicKorekte", "doksp_id", kor, "doksp_id_koryg", fa) + " " + R("SprawdzCzyMoznaWystawicKorekte", "doksp_id", fa, "doksp_id_koryg", kor)
            + " " + R("UtworzDokumentKorektaPrzygot", D.Concat(new object[] { "doksp_id_koryg", kor }).ToArray()));
        string w = R("WystawKorekte", "doksp_id_przyg", kor, "stacja", "S", "korektyZbiorcze", "false");
        string Kwota() => S($"select kwota from wierzytelnosc where nr_dokumentu = '{nr}'");
        Assert.Equal(($"{kor} {a}:2.000:{S($"select lok_id from lokalizacja where nr_mag = {m}")}:ZW", "50.00", " -1 ", " -1"), (w[(w.IndexOf(' ') + 1)..], Kwota(),
            R("WystawKorekte", "doksp_id_przyg", kor), R("WystawKorekteDostawy", "doksp_id_przyg", kor)));
        string Calosc() => R("WystawKorekteNaCalosc", "doksp_id_fa", fa, "termin_plat", "2030-01-01");
        Assert.Equal(("true false", $"0.00 {w.Split(' ')[0]} 1 -3.000,-2.000"), (Calosc() + " " + Calosc(), Kwota() + S($"select concat_ws(' ', '', (select nr_dokumentu || ' ' || count(*) " +
            $"from dokument k join kolejka_wydruku q on q.dok_id = k.dok_id and rodzaj = 'FK' where k.dok_id = {kor} group by nr_dokumentu), string_agg(ilosc::text, ',' order by art_id)) " +
            $"from dokument_pozycja where dok_id = (select max(dok_id) from dokument where dok_id_korygowany = {fa})")));
    }

    [Fact]
    public void MinusRPositionsAndOpenMinusRAreDeleted()
    {
        string a = Art(), r = Ins("dokument_magazynowy (rodzaj) values ('-R')"), z = Ins("dokument_magazynowy (rodzaj, status) values ('-R', 'Z')");
        string p1 = Ins($"dokmag_pozycja (dokmag_id, art_id, ilosc) values ({r}, {a}, 5)"), p2 = Ins($"dokmag_pozycja (dokmag_id, art_id, ilosc) values ({r}, {a}, 2)");
        string Usun(string poz, string art, int q) => R("UsunPozycjeZMinusR", "art_id", art, "poz_id", poz, "ilosc", q, "dok_id", r);
        Assert.Equal("true true false", $"{Usun(p1, a, 2)} {Usun(p2, a, 2)} {Usun(p1, Art(), 1)}");
        Assert.Equal($"{p1}:3.000", S($"select string_agg(pozmag_id || ':' || ilosc, ',') from dokmag_pozycja where dokmag_id = {r}"));
        Assert.Equal("true false 1", $"{R("SkasujMinusR", "dokmag_id", r)} {R("SkasujMinusR", "dokmag_id", z)} {S($"select count(*) from dokument_magazynowy where dokmag_id in ({r}, {z})")}");
    }
}

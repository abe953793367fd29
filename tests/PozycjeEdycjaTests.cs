using System;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class PozycjeEdycjaTests
{
    const string Service = "WSPozycje", Ns = "http://vendor.example/";

    static XElement R(string method, params object[] p) => Soap.Respond(Service, Ns, method, string.Concat(p.Chunk(2).Select(c => $"<{c[0]}>{c[1]}</{c[0]}>")));
    static string V(string method, params object[] p) => R(method, p).Elements().First().Value;
    static string L(XElement e, int skip = 0) => string.Join(" ", e.Descendants().Where(d => !d.HasElements).Skip(skip).Select(d => d.Value));
    static string S(string sql) => Soap.Sql(sql);
    static string Art() => S($"insert into artykul (prefiks, indeks) values ('PE', '{Soap.Unique("")}') returning art_id");
    static string Dok(string rodzaj, object mag = null, char st = 'N') => S($"insert into dokument_magazynowy (rodzaj, status, nr_mag) values ('{rodzaj}', '{st}', {mag ?? "null"}) returning dokmag_id");
    static string Poz(object dok, object art, int ilosc, string t = "dokmag_pozycja (dokmag", string id = "pozmag") =>
        S($"insert into {t}_id, art_id, ilosc, cena) values ({dok}, {art}, {ilosc}, 10) returning {id}_id");
    static string Wz(object poz, int ilosc, int cena) => L(R("UpdatePozycjiNaWz", "poz_id", poz, "cena", cena, "vat", 8, "rabat", 5, "ilosc", ilosc, "nazwa", "N", "sztywna_cena", 84,
        "docelowo", 70, "uzyt_id", 3, "sposob_podsumowania", 0, "filia_id", 1, "automat", "false"));

    [Fact]
    public void WzAndReservationPositionsAreEdited()
    {
        string m = S("insert into magazyn default values returning nr_mag"), lok = S($"insert into lokalizacja (nr_mag, nazwa, zwroty) values ({m}, 'ZW', 'T') returning lok_id");
        string a = Art(), wz = Dok("WZ", m), p = Poz(wz, a, 5), q = Poz(wz, a, 4), r = Poz(Dok("RZ"), a, 1);
        Assert.Equal(($"1 {a} 2.000 {lok} ZW", "0"), (Wz(p, 3, 12), Wz(Poz(Dok("WZ", m, 'A'), a, 1), 1, 1)));
        V("RozdzielPozycje", "poz_id", q, "stara_ilosc", 4, "nowa_ilosc", 1, "cena", 9, "stawka_vat", 23, "rabat", 0, "nazwa", "X", "sztywna_cena", 78, "docelowo", 70,
            "sposob_podsumowania", 0, "uzyt_id", 3, "filia_id", 1);
        string Multi(object poz) => V("EdytujPozycjeRezerwacjiMulti", "lista_poz_id", $"<string>{poz}</string>", "docelowo", 80, "sztywna_cena", 84, "uzyt_id", 3, "sposob_podsumowania", 0);
        Assert.Equal(("true", "false"), (Multi(r), Multi(p)));
        R("ZapiszUwagiPozycji", "poz_id", r, "uwagi", "pilne");
        var w = Soap.Rows(R("ZaladujPozycje", "poz_id", p).Elements().First())[0];
        Assert.Equal("3.000 12.00 3 WZ", $"{w["ilosc"]} {w["cena"]} {w["nr_stawki"]} {w["rodzaj"]}");
        Assert.Equal("3.000,1.000:9.00 P:T:pilne 2.000", S($"select string_agg(ilosc || coalesce(':' || nullif(cena, 10), ''), ',' order by pozmag_id) || ' ' || (select concat_ws(':', " +
            $"docelowo, sztywna_cena, uwagi) from dokmag_pozycja where pozmag_id = {r}) || ' ' || (select stan from artykul_lokalizacja where lok_id = {lok}) from dokmag_pozycja where dokmag_id = {wz} and pozmag_id <> {p}"));
    }

    [Fact]
    public void EntriesAreCorrectedInPreparedCorrection()
    {
        string fa = S("insert into dokument default values returning dok_id"), kor = S($"insert into dokument (dok_id_korygowany, w_przygotowaniu) values ({fa}, 'T') returning dok_id");
        string r = Art(), z = Art(), p = Poz(fa, r, 5, "dokument_pozycja (dok", "poz"), pz = Poz(fa, z, 1, "dokument_pozycja (dok", "poz");
        S($"insert into regeneracja (reg_id, artzr_id) values ({r}, {z})");
        string Kor(string m, object dok, object v) => L(R("Correct" + m, "correctionDocumentId", dok, "correctedDocumentId", fa, "correctedEntryId", p, m[5..].ToLower(), v,
            "recalculateExchangeRate", "false", "userId", 3), 1);
        Assert.Equal(("-2.000 10.00 -20.00000", "3.000 -2.00 -6.00000", "", pz), (Kor("EntryQuantity", kor, 3), Kor("EntryPrice", kor, 8), Kor("EntryQuantity", fa, 1), V("GetPositonForReg", "pozId", p)));
        string Po(string ost) => L(R("ZwrocCeneIloscPoKorektach", "poz_id", p, "ostatnia", ost));
        Assert.Equal(("true 8.00 3.000", "true 10.00 5.000", "true"), (Po("true"), Po("false"), V("CzyJestKorekta", "poz_id", p)));
        string Usun() => V("UsunPozycjeKorekty", "doksp_id", kor, "poz_id", p, "reg_id", pz, "uzyt_id", 3, "sposob_podsumowania", 0, "filia_id", 1);
        Assert.Equal(("true", "false", "false", "3"), (Usun(), Usun(), V("CzyJestKorekta", "poz_id", p), S($"select zmienil from dokument where dok_id = {kor}")));
    }

    [Fact]
    public void PositionHistoryScansAndRemovedWzPositions()
    {
        string wz = Dok("WZ"), a = Poz(wz, Art(), 2), b = Poz(wz, Art(), 3), u = S($"insert into uzytkownik (login) values ('{Soap.Unique("PE")}') returning uzyt_id");
        string lp = S($"insert into skanowanie_wz (pozmag_id, ilosc, uzyt_id) values ({a}, 1, {u}), ({a}, 1, {u}); with w as (insert into wydanie (dokmag_id) values ({wz}) returning wydanie_id), " +
            "l as (insert into lista_przewozowa default values returning doklp_id) insert into lista_przewozowa_pozycja (doklp_id, wydanie_id) select doklp_id, wydanie_id from w, l returning doklp_id");
        Assert.Equal(("true", "false", lp, "2"), (V("SprawdzCzyPozycjaZeskanowana", "poz_id", a), V("SprawdzCzyPozycjaZeskanowana", "poz_id", b), V("ZwrocNumerLp", "pozId", a),
            $"{R("ZwrocHistorieSkanowania", "pozId", a).Descendants(XName.Get("UzytId", Ns)).Count(e => e.Value == u)}"));
        Assert.StartsWith("2.000 2.000 20", L(R("ZwrocHistorieSkanowaniaWz", "poz_id", a)));
        Wz(a, 2, 15); Wz(a, 0, 15); Wz(b, 0, 10);
        var h = R("HistoriaPozycji", "poz_id", a).Elements();
        Assert.Contains("|cena|10.00|15.00", h.First().Value);
        Assert.Single(Soap.Rows(h.Last()));
        string Skas(string m) => string.Join(",", Soap.Rows(R(m, "dataod", $"{DateTime.Today:s}", "datado", $"{DateTime.Today:s}").Elements().First())
            .Where(w => w["dokmag_id"] == wz).Select(w => w["pozmag_id"] + ":" + w["zeskanowano"]));
        Assert.Equal(($"{a}:2.000,{b}:0.000", $"{a}:2.000"), (Skas("ZaladujSkasowanePozycjeWZ"), Skas("ZaladujSkasowanePozycjeWzSkanowane")));
    }
}

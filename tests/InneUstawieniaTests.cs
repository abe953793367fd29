/*
 * Exercises the WSInne service end to end against a live database. Each test seeds its own rows
 * with direct SQL through Q, calls service methods through C, V or W, and then checks either the
 * joined text of several replies or the database state. Keys from U keep one run's rows apart from
 * rows that earlier runs or other tests left behind. Because of that, no test cleans up after
 * itself.
 */
using System.Xml.Linq;
using Xunit;
namespace ProfiBiznesWS.Tests;
public class InneUstawieniaTests
{
    const string S = "WSInne", Ns = "http://erp-vendor.example/";
    /// <summary>
    /// Parameters are given as alternating names and values, for example "pole", k, "wartosc", "a",
    /// and are passed on to X unchanged.
    /// </summary>
    static XElement C(string m, params object[] p) => Soap.Call(S, Ns, m, X(p));
    static string V(string m, params object[] p) => C(m, p).Value;
    /// <summary>
    /// Calls the same method twice and joins both replies, so one assertion checks the first call
    /// and the repeat together. For example, "truefalse" means the first call succeeded and the
    /// repeated one was refused.
    /// </summary>
    static string W(string m, params object[] p) => V(m, p) + V(m, p);
    static string Q(string s) => Soap.Sql(s);
    static string U(string p) => Soap.Unique(p);
    [Fact] public void Ustawienia()
    {
        string k = U("I"), O = "OdczytajWartoscUstawienia";
        C("ZapiszWartoscUstawienia", "pole", k, "wartosc", "a");
        // on conflict do nothing lets the test rerun when an earlier run already inserted this
        // row.
        Q("insert into system_operacyjny values ('127.0.0.1', 'W') on conflict do nothing");
        Assert.Matches("^aH.*pbws.*T.*127", V(O, "pole", k.ToUpper()) + V(O, "pole", "brak") + V("ZwrocPolaczenie") + V("ZwrocAktualnaDate") + V("CheckIfUserInTableOperationSystem"));
        // For each logo kind, saving returns "true" and reading returns the same text that was
        // saved. A second save without a logo parameter returns "false".
        foreach (var l in new[] { "Firmy", "Wydrukow", "Krd" })
            Assert.Equal("trueAQIDfalse", V("ZapiszLogo" + l, "logo", "AQID") + V("ZwrocLogo" + l) + V("ZapiszLogo" + l));
    }
    [Fact] public void Diagnostyka()
    {
        // Key g tags a document without lines, a contractor with RODO consent, two ws_log rows and
        // an order. The order gets one line for the lowest art_id. p receives that line's poz_id.
        string g = U("D"), p = Q($"insert into dokument (nr_dokumentu) values ('{g}'); insert into kontrahent (skrot, zgoda_rodo) values ('{g}', 'T'); insert into ws_log (metoda, guid) values " +
            $"('Z1', '{g}'), ('Z2', '{g}'); with z as (insert into zamowienie (guid) values ('{g}') returning *) insert into zamowienie_pozycja select zam_id, min(art_id) from z, artykul group by 1 returning poz_id");
        C("OdswiezWidokiRODO");
        C("ZapiszBlad", "funkcja", g);
        // The cross join counts 1 only if the refreshed opt-in view holds exactly one row for the
        // contractor and log_bledow holds exactly one row written by ZapiszBlad.
        Assert.Equal("1", Q($"select count(*) from rodo_opt_in, log_bledow where skrot = '{g}' and funkcja = '{g}'"));
        // Both ws_log rows carrying the order's guid must come back, Z1 before Z2, when the order
        // line is asked for.
        Assert.Matches("Z1.*Z2", V("ZwrocLogZamowieniaPozycji", "poz_id", p));
        Assert.Contains(g, V("TestDokumentowBezPozycji"));
    }
    [Fact] public void Platnosci()
    {
        string n = U("S"), N = "nr_sposobu_platnosci";
        C("ZapiszNowySposobPlatnosci", "nazwa", n);
        C("ZapiszNowySposobPlatnosci", "nazwa", n + "b");
        int id = int.Parse(Q($"select sposob_plat_id from sposob_platnosci where nazwa = '{n}'"));
        C("EdytujSposobPlatnosci", N, id, "nazwa", n + "c", "zadluzajacy", 1, "odroczenie", 9);
        C("UstawPlatnoscGotowka", N, id);
        C("UstawPlatnoscPolcard", N, id + 1);
        // Expected rows: n+"b" has dni 0, zadluzajacy f, gotowka N and karta T; n+"c" has dni 9,
        // zadluzajacy t, gotowka T and karta N. So editing changes the name, debt flag and delay,
        // and each Ustaw call sets only its own flag on its own id.
        Assert.Equal($"{n}b0fNT|{n}c9tTN", Q($"select string_agg(concat(nazwa, dni, zadluzajacy, gotowka, karta_platnicza), '|' order by 1) from sposob_platnosci where nazwa like '{n}%'"));
    }
    [Fact] public void MuPa()
    {
        // k is the new contractor's kontr_id. The mupa flag 'T' is what places it among the
        // clients listed by ZaladujKlientowMuPa.
        string g = U("M"), k = Q($"insert into kontrahent (skrot, nazwa, mupa) values ('{g}', '{g}', 'T') returning kontr_id");
        // Creates two articles whose barcodes equal their indexes g1 and g2, and a WZ for
        // contractor k with 2 of each.
        Q($"with a as (insert into artykul (prefiks, indeks) values ('MU', '{g}1'), ('MU', '{g}2') returning *), c as (insert into kod_kreskowy select indeks, art_id from a), " +
            $"m as (insert into dokument_magazynowy (rodzaj, kontr_id) values ('WZ', {k}) returning *) insert into dokmag_pozycja (dokmag_id, art_id, ilosc) select dokmag_id, art_id, 2 from m, a");
        string Skan(int a, int n) => Soap.Respond(S, Ns, "ZapiszArtykulSkanMuPa", $"<kod>{g}{a}</kod><ilosc>{n}</ilosc>").Value;
        string s = Skan(1, 2);
        Skan(2, 1);
        // Scanning 2 of g1 and 1 of g2 must show in the pending and scanned lists. The contractor
        // must then follow in the client list.
        Assert.Matches($"{g}10{g}\\d+221.*{g}21{g}\\d+211.*{g}1{g}.*{g}", V("ZaladujPozycjeDoSkanowaniaMuPa") + V("ZaladujPozycjeZeskanowaneMuPa") + V("ZaladujKlientowMuPa"));
        Assert.Equal("truefalse", W("ZafakturujZeskanowaneMuPa", "kontr_id", k));
        Assert.Equal("truefalse", W("UsunSkanMuPa", "skan_id", s.Replace(g, "")));
    }
    [Fact] public void Filie()
    {
        string g = U("F"), I = "filiaId", N = "CzyFiliaJestNadrzedna",
            f = Q($"insert into filia (skrot, wms_rozdzielenie_wz) values ('{g}', 'T') returning filia_id"),
            b = Q($"insert into filia (skrot, filia_nadrzedna) values ('{g}b', {f}) returning filia_id; insert into wms_locations (nr_mag) values ({f})");
        // Expected in order: splitting on for f, no warehouse handling for f, parenthood in use, f
        // is a parent, b is not, and f's locations count as moved.
        Assert.Equal("truefalsetruetruefalsetrue", V("CzyRozdzielenieWZ", I, f) + V("CzyObslugaMagazynowa", I, f) + V("CzyUzywanaNadrzednosc") + V(N, I, f) + V(N, I, b) + V("SprawdzCzyLokalizacjePrzeniesione", "nrMagazynu", f));
        Assert.Matches($"{f}truefalse.*{g}b", V("ZwrocUstawieniaWMSFilii") + V("GetInformationsAboutCompany"));
    }
    [Fact] public void Ceny()
    {
        string p = U("P"), a = Q($"insert into artykul (prefiks, indeks, cena_zbytu, rot_id) values ('{p}', 'a', 100, 7), ('{p}', 'b', 50, 7) returning art_id");
        C("SavePriceModifier", "newValue", 10);
        // With a modifier of 10, regenerating prices for prefix p and synchronizing both articles
        // must both report true.
        Assert.Equal("10truetrue", V("GetPriceModifier") + V("GenerateNewPricesBasedOnDefaultOptions", "prefiks", p) + V("SynchronizationNewArticle", "art_ids", $"<int>{a}</int><int>{int.Parse(a) + 1}</int>"));
        Assert.Equal("falsefalse", Soap.Call(S, Ns, "GenerateNewPricesBasedOnDefaultOptions", X("prefiks", p), null).Value + Soap.Call(S, Ns, "SynchronizationNewArticle", X("art_ids", $"<int>{a}</int>"), null).Value);
        // Both prices rose by 10 percent while rotation 7 was kept. 100 becomes "110.00" plus "7",
        // and 50 becomes "55.00" plus "7".
        Assert.Equal("110.007|55.007", Q($"select string_agg(concat(cena_zbytu, id_rotacji), '|' order by indeks) from artykul where prefiks = '{p}'"));
    }
}

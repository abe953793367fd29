using System;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class DokumentPrzegladTests
{
    const string Service = "WSDokument", Ns = "http://selrotro.example/";
    static readonly string Dzis = DateTime.Today.ToString("s");

    static XElement Call(string method, string body = "") => Soap.Call(Service, Ns, method, body);
    static string X(params object[] p) => string.Concat(p.Chunk(2).Select(c => $"<{c[0]}>{(c[1] is bool b ? b.ToString().ToLower() : c[1])}</{c[0]}>"));
    static string[] Pole(XElement t, string pole) => Soap.Rows(t).Select(r => r[pole]).ToArray();
    static string[] Id(params int[] id) => id.Select(i => i.ToString()).ToArray();
    static string Int(string tag, params int[] id) => $"<{tag}>{string.Concat(id.Select(i => $"<int>{i}</int>"))}</{tag}>";

    record Baza(string P, int F, int M, int K, int A);

    /// <summary>A new branch with a warehouse, a contractor (FIKS = P) and an article.</summary>
    static Baza Nowa()
    {
        var p = Soap.Unique("D");
        var i = Soap.Sql($"with f as (insert into filia (skrot) values ('{p}') returning filia_id), m as (insert into magazyn (filia_id) select filia_id from f returning *), " +
            $"k as (insert into kontrahent (skrot, fiks) values ('{p}', '{p}') returning kontr_id), a as (insert into artykul (prefiks, indeks) values ('{p}', '1') returning art_id) " +
            "select concat_ws('|', filia_id, nr_mag, kontr_id, art_id) from m, k, a").Split('|').Select(int.Parse).ToArray();
        return new Baza(p, i[0], i[1], i[2], i[3]);
    }

    /// <summary>A document (numbered P/id, header columns then set) with one position of the article at price 2.</summary>
    static int Dok(Baza b, bool mag, string rodzaj, int ilosc, string set)
    {
        var (t, id, n, r) = mag ? ("dokument_magazynowy", "dokmag_id", "numer", "rodzaj") : ("dokument", "dok_id", "nr_dokumentu", "typ");
        var d = Soap.Sql($"with d as (insert into {t} ({r}, filia_id, nr_mag, kontr_id) values ('{rodzaj}', {b.F}, {b.M}, {b.K}) returning {id}) " +
            $"insert into {(mag ? "dokmag_pozycja" : "dokument_pozycja")} ({id}, art_id, ilosc, cena) select {id}, {b.A}, {ilosc}, 2 from d returning {id}");
        Soap.Sql($"update {t} set {n} = '{b.P}/{d}', {set} where {id} = {d}");
        return int.Parse(d);
    }

    static int Mag(Baza b, string rodzaj, int ilosc, string set = "status = 'Z'") => Dok(b, true, rodzaj, ilosc, set);
    static int Sp(Baza b, string typ, int ilosc, string set = "wydrukow = 0") => Dok(b, false, typ, ilosc, set);

    [Fact]
    public void ArticleTurnoverAndHistoryComeFromItsDocuments()
    {
        var b = Nowa();
        Mag(b, "PZ", 10); Mag(b, "WZ", 3); Mag(b, "WZ", 4, "status = 'A'"); Mag(b, "RZ", 2, "status = 'N'"); Mag(b, "WZD", 1, "status = 'N'");
        var fa = Sp(b, "FA", 3);
        Sp(b, "FK", -1, $"dok_id_korygowany = {fa}");
        var ruchy = Call("GetDocumentTurnoverInfos", X("fromDate", Dzis, "toDate", Dzis, "branchId", b.F, "depotId", b.M, "articleId", b.A));
        Assert.Equal(new[] { "10.000", "-3.000" }, ruchy.Elements().Select(e => e.Element(XName.Get("Quantity", Ns)).Value));
        string Oblicz(bool wz) => Call("ObliczPrzychodyRozchody", X("art_id", b.A, "nr_magazynu", b.M, "licz_przych_rozch", true, "licz_wz", wz,
            "licz_rz", true, "licz_pozostalo", true, "licz_wzd_braki", true)).Value;
        Assert.Equal("10.000|3.000|3.000|2.000|7.000|1.000", Oblicz(true));
        Assert.Equal("10.000|3.000||2.000|7.000|1.000", Oblicz(false));
        XElement Art(string metoda, bool skasowane) => Call(metoda, X("idArt", b.A, "rodzajMag", "PZ, WZ", "rodzajSp", "FA", "rodzajKor", "FK", "nrMag", b.M,
            "filia_id", 0, "dataOd", Dzis, "dataDo", Dzis, "status", "", "nr_obslugi", 0, "skasowane_poz", skasowane, "ceny_zakupu", true));
        Assert.Equal(new[] { "FA", "FK", "PZ", "WZ" }, Pole(Art("ZwrocDokumentyArt", false), "rodzaj").Order());
        Assert.Equal("7.000", Soap.Rows(Art("ZwrocDokumentyAnalizaRotacji", true)).Single(r => r["rodzaj"] == "WZ")["ilosc"]);
        string[] Pozycje(string pref) => Soap.Strings(Call("ZwrocPozycjeDokumentuRaportPrefiksObroty", X("idDok", fa, "pref", pref, "data", Dzis)));
        Assert.EndsWith($"|{b.P}.1||3.000|2.00|6.00000|2.000", Assert.Single(Pozycje(b.P)));
        Assert.Empty(Pozycje("X" + b.P));
    }

    [Fact]
    public void BrowserPagesFiltersAndFindsSalesDocumentsWithTheirWz()
    {
        var b = Nowa();
        var fa = new[] { Sp(b, "FA", 1, "skonto = 2, uwagi = 'pilne'"), Sp(b, "FA", 1, "skonto = 3"), Sp(b, "FA", 1, "wydrukow = 1") };
        var wz = Mag(b, "WZ", 1, $"doksp_id = {fa[0]}");
        var fk = Sp(b, "FK", -1, $"dok_id_korygowany = {fa[0]}");
        string Filtry() => X("filia_id", b.F, "data_od", Dzis, "data_do", Dzis);
        string Reszta(string uwagi = "") => X("filtr_uwagi", uwagi, "uzytkownik_id", 0, "ukryjSystemowe", true);
        int[] Ids(XElement w) => Soap.Strings(w).Select(r => int.Parse(r.Split('|')[0])).ToArray();
        int[] Strona(int dok, bool gora, int ile, string podtyp = "") => Ids(Call("ZaladujDokumentySpMag", X("kontr_id", b.K, "rodzaj", "FA", "podtyp", podtyp,
            "dok_id", dok, "gora_dol", gora, "rozmiar", ile, "status", "", "docelowo", "") + Filtry() + X("sort_kontr", 1) + Reszta()));
        Assert.Equal(fa, Strona(0, false, 9));
        Assert.Equal(fa[..2], Strona(fa[2], true, 5));
        Assert.Equal(new[] { fa[0] }, Strona(0, true, 9, "WZ"));
        string Jeden(string uwagi) => Call("ZaladujDokumentSpMag", X("dok_id", fa[0], "rodzaj", "FA", "podtyp", "", "filia_id", b.F, "sort_kontr", 0) + Reszta(uwagi)).Value;
        Assert.Equal($"{fa[0]}|FA|{b.P}/{fa[0]}|{Dzis[..10]}|{b.K}|{b.P}|{b.F}|{b.M}|||2.00000|{b.P}/{wz}|pilne", Jeden("PILN"));
        Assert.Equal("", Jeden("brak"));
        var wspolne = X("rodzaj", "FA", "podtyp", "", "rozmiar", 2, "status", "", "docelowo", "") + Filtry();
        Assert.Equal(fa[..2], Ids(Call("ZaladujDokumentSpMagKlawisz", X("filtr", b.P, "kontr_id", b.K) + wspolne + Reszta())));
        Assert.Equal(fa[1..], Ids(Call("ZaladujDokumentSpMag_Id", X("dok_id", fa[1], "kontr_id", b.K) + wspolne + X("sort_kontr", 0) + Reszta())));
        Assert.Equal(new[] { fk }, Ids(Call("ZaladujDokumentySpMagKorektyDlaFA", X("rodzaj", "", "podtyp", "", "dok_id", fa[0]))));
        Assert.Equal(Id(fa[0], fa[1]), Pole(Call("ZaladujNiewydrukowaneDokumentySp", X("kontr_id", b.K, "rodzaj", "FA", "filia_id", b.F)), "dok_id"));
        string[] Skonto(bool bez) => Soap.Strings(Call("ZaladujFakturySkontowe", X("bez_korekt", bez))).Where(r => r.Contains($"|{b.P}|")).ToArray();
        Assert.Equal(new[] { $"{fa[1]}|{b.P}/{fa[1]}|{Dzis[..10]}|{b.K}|{b.P}|3.00|2.00000" }, Skonto(true));
        Assert.Equal(2, Skonto(false).Length);
    }

    [Fact]
    public void CustomersDocumentsListApprovedWzReservationsAndWaitingLines()
    {
        var (a, c) = (Nowa(), Nowa());
        var wz = Id(Mag(a, "WZ", 1), Mag(c, "WZ", 1));
        Mag(a, "WZ", 1, "status = 'N'");
        Assert.Equal(wz, Pole(Call("ZaladujDokumentyWZKontrahenta", Int("kontr_id", a.K, c.K) + X("obsluga_id", 0)), "dokmag_id").OrderBy(int.Parse));
        Assert.Empty(Soap.Rows(Call("ZaladujDokumentyWZKontrahenta", Int("kontr_id", a.K) + X("obsluga_id", 2))));
        var rez = Soap.Sql($"insert into rezerwacja (kontr_id, indeks, termin) values ({a.K}, 'R1', current_date) returning rez_id");
        Call("UstawRezerwacjaReklamowa", X("rez_id", rez, "rek", true));
        Assert.Equal(new[] { "T" }, Pole(Call("ZaladujRezerwacjeKontrahenta", Int("kontr_id", a.K, c.K) + X("obsluga_id", 0)), "reklamowa"));
        int Otwarte() => int.Parse(Call("ZwrocLiczbeOtwartychRZInternetowych").Value);
        var przed = Otwarte();
        var rz = Mag(a, "RZ", 1, $"status = 'N', external_id = '{a.P}'");
        Assert.Equal(przed + 1, Otwarte());
        var poz = Soap.Sql($"insert into pozycja_oczekujaca (kontr_id, indeks, ilosc, cena) values ({c.K}, 'X2', 1, 1); " +
            $"insert into pozycja_oczekujaca (kontr_id, indeks, ilosc, cena) values ({a.K}, 'X1', 2, 5) returning poz_id");
        string[] Oczekujace(string numer) => Soap.Strings(Call("ZwrocPozycjeOczekujaceDlaRezerwacji", X("dokument_rezerwacja", numer)));
        Assert.Equal(new[] { $"{poz}|X1|2.000|5.00|1" }, Oczekujace($"{a.P}/{rz}"));
        Assert.Empty(Oczekujace("brak" + a.P));
    }

    [Fact]
    public void WzReportsFilterByBranchContractorFiksTargetAndPrinting()
    {
        var b = Nowa();
        var u = Soap.Sql($"with u as (insert into uzytkownik (login) values ('{b.P}') returning uzyt_id) " +
            $"insert into uzytkownik_filia (uzyt_id, filia_id) select uzyt_id, {b.F} from u returning uzyt_id");
        var k2 = Soap.Sql($"insert into kontrahent (skrot, fiks) values ('{b.P}2', '{b.P}') returning kontr_id");
        var wz = new[] { Mag(b, "WZ", 1, $"docelowo = 'F', uzyt_id = {u}"), Mag(b, "WZ", 1, $"docelowo = 'P', kontr_id = {k2}"), Mag(b, "WZ", 1, "wydrukow = 1, docelowo = 'F'") };
        Mag(b, "WZ", 1, "status = 'A'");
        string Okno(object uzyt, char docelowo) => X("dataOd", Dzis, "dataDo", Dzis, "uzyt_id", uzyt, "docelowo", (int)docelowo, "tylko_wazne", true);
        string[] Raport(int kontr, bool fiks, char docelowo, string sprzedawca = "") =>
            Pole(Call("ZwrocWzRaport", Okno(0, docelowo) + X("kontr_id", kontr, "fiks", fiks) + Int("filia", b.F) + sprzedawca), "dokmag_id");
        Assert.Equal(Id(wz), Raport(b.K, true, ' '));
        Assert.Equal(Id(wz[0], wz[2]), Raport(b.K, false, '\0'));
        Assert.Equal(Id(wz[0]), Raport(0, false, 'F', X("sprzedawca", u)));
        string[] Niewydrukowane(object uzyt) => Pole(Call("ZwrocWzNiewydrukowaneRaport", Okno(uzyt, '\0')), "dokmag_id");
        Assert.Equal(Id(wz[0], wz[1]), Niewydrukowane(u));
        Assert.Empty(Niewydrukowane(-5));
    }
}

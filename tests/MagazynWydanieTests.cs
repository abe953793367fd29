using System;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class MagazynWydanieTests
{
    const string Service = "WSMagazyn", Ns = "http://warehouse-service.example/";

    static XElement Call(string method, string body = "") => Soap.Call(Service, Ns, method, body);
    static string X(params object[] p) => string.Concat(p.Chunk(2).Select(c => $"<{c[0]}>{c[1]}</{c[0]}>"));
    static string[] Pole(XElement tabela, string pole) => Soap.Rows(tabela).Select(r => r[pole]).ToArray();
    static readonly string Dzis = X("dataOd", DateTime.Today.ToString("s"), "dataDo", DateTime.Today.ToString("s"));

    record Dok(string P, int Filia, int Mag, int Kontr, int Id, string[] Poz, string[] Art);

    /// <summary>A new branch, warehouse and contractor with a warehouse document of the kind, one new article per quantity.</summary>
    static Dok Dokument(string rodzaj, params int[] ilosci)
    {
        var p = Soap.Unique("M");
        var f = Soap.Sql($"with f as (insert into filia (skrot) values ('{p}') returning *), m as (insert into magazyn (filia_id) select filia_id from f returning *), " +
            $"k as (insert into kontrahent (skrot) values ('{p}') returning kontr_id), d as (insert into dokument_magazynowy (rodzaj, filia_id, nr_mag, kontr_id) " +
            $"select '{rodzaj}', filia_id, nr_mag, kontr_id from m, k returning *) select concat_ws('|', filia_id, nr_mag, kontr_id, dokmag_id) from d").Split('|').Select(int.Parse).ToArray();
        var poz = ilosci.Select((q, i) => Soap.Sql($"with a as (insert into artykul (prefiks, indeks) values ('{p}', '{i}') returning art_id) " +
            $"insert into dokmag_pozycja (dokmag_id, art_id, ilosc) select {f[3]}, art_id, {q} from a returning pozmag_id || '|' || art_id").Split('|')).ToArray();
        return new Dok(p, f[0], f[1], f[2], f[3], poz.Select(x => x[0]).ToArray(), poz.Select(x => x[1]).ToArray());
    }

    static int Wydanie(int dokmag)
    {
        Call("UtworzDokumentDoWydania", X("dokmag_id", dokmag, "uzyt_id", 4));
        return int.Parse(Call("SprawdzWydanieDokumentu", X("Dokmag_id", dokmag)).Value);
    }

    [Fact]
    public void WzIsIssuedThroughPickingAndVerification()
    {
        var d = Dokument("WZ", 5, 3);
        int w = Wydanie(d.Id);
        Assert.Equal(0, Wydanie(Dokument("PZ", 1).Id));
        Assert.Equal(new[] { $"{w}" }, Pole(Call("ZwrocDokumentyDoWydania", X("filia_id", d.Filia)), "wydanie_id"));
        Assert.Equal(d.Poz, Pole(Call("ZwrocPozycjeDoWydania", X("wydanie_id", w)), "pozmag_id"));
        Call("UstawStatusWydaniaDokumentu", X("status", 1, "wydanie_id", w));
        Assert.Empty(Soap.Strings(Call("WeryfikujDokumentWydania", X("wydanie_id", w, "status", 2, "uzyt_id", 5))));
        Assert.Empty(Soap.Rows(Call("ZwrocDokumentyDoWydania", X("filia_id", d.Filia))));
        Assert.Equal(new[] { "5" }, Pole(Call("ZwrocDokumentyWydaniaHistoryczne", Dzis + X("filia_id", d.Filia)), "weryfikowal"));
        Assert.Equal(d.P, Pole(Call("ZwrocSzczegolyDokumentuWydania", X("wydanie_id", w)), "skrot").Single());
        var u = Soap.Sql($"insert into uzytkownik (login, imie, nazwisko, kod_kreskowy) values ('{d.P}', 'Jan', 'Kos', '{d.P}') returning uzyt_id");
        Assert.Contains($"{u}|{d.P}|Jan Kos", Soap.Strings(Call("ZwrocSlownikUzytkownikKod")));
    }

    [Fact]
    public void ShortagesAreReportedThenMovedToTheShortageContractorOrDroppedWhenGoodsTurnUp()
    {
        var d = Dokument("WZ", 5, 3);
        int w = Wydanie(d.Id);
        var braki = Soap.Sql($"insert into kontrahent (skrot) values ('{d.P}B') returning kontr_id");
        var sp = Soap.Sql($"insert into dokument (kontr_id) values ({d.Kontr}) returning dok_id");
        var poz = Soap.Sql($"update dokument_magazynowy set doksp_id = {sp} where dokmag_id = {d.Id}; insert into dokument_pozycja (dok_id, art_id, ilosc) " +
            $"values ({sp}, {d.Art[1]}, 3) returning poz_id");
        var lok = Soap.Sql($"insert into lokalizacja (nr_mag, nazwa, zwroty) values ({d.Mag}, 'ZW', 'T') returning lok_id");
        void Zapisz(params string[] p) => Call("ZapiszBrakiWydania", Soap.Array("listaPoz", p) + X("wydanie_id", w, "uzyt_id", 4));
        Zapisz($"{d.Poz[0]}|1,5", $"{d.Poz[1]}|9");
        Assert.Equal(new[] { d.Poz[0] }, Pole(Call("WczytajBrakiDlaDokumentu", X("wydanie_id", w)), "pozmag_id"));
        Assert.Equal(new[] { "1.500" }, Pole(Call("ZwrocZgloszoneBrakiMagazynowe", Dzis + X("filia_id", d.Filia)), "ilosc"));
        string Wz(int sposob) => Call("UwzglednnijBrakiWZ", Soap.Array("lista_pozycji", $"{d.Poz[0]}|1,5") + X("dokmag_id", d.Id, "sposob_podsumowania", sposob,
            "uzyt_id", 4, "filia_id", d.Filia, "nr_magazynu", d.Mag, "nr_waluty", 2, "kontr_braki_id", braki)).Value;
        var b = Wz(1);
        Assert.Equal(b, Wz(1));
        Assert.NotEqual(b, Wz(0));
        Assert.Equal("0", Wz(0));
        Assert.Equal($"{braki}:3.000", Soap.Sql($"select max(kontr_id) || ':' || sum(ilosc) from dokmag_pozycja join dokument_magazynowy using (dokmag_id) where dokmag_id = {b}"));
        string[] Sp(int kontr) => Soap.Strings(Call("UwzglednnijBrakiSP", Soap.Array("lista_pozycji", $"{poz}|1") + X("doksp_id", sp, "numer", "FV1", "kontr_id", kontr,
            "skrot", d.P, "kontr_braki_id", braki, "sposob_podsumowania", 0, "uzyt_id", 4, "filia_id", d.Filia, "nr_magazynu", d.Mag)));
        Assert.Empty(Sp(0));
        Assert.EndsWith($"|{d.Art[1]}|1.000", Assert.Single(Sp(d.Kontr)));
        Zapisz($"{d.Poz[1]}|2");
        XElement[] Usun() => Soap.Respond(Service, Ns, "UsunBrakiDlaPozycjiPrzyjmowanychPodczasSprawdzania", X("dokspId", sp, "uzytId", 4)).Elements().ToArray();
        var z = Usun();
        Assert.Equal($"true {d.Art[1]}2.000{lok}ZW", z[0].Value + " " + z[1].Value);
        Assert.Equal("false", Usun()[0].Value);
    }

    [Fact]
    public void IssueReceiptAndCmrPrintsAreQueued()
    {
        var d = Dokument("WZ", 1);
        int w = Wydanie(d.Id), zw = int.Parse(Soap.Sql($"insert into zwrot (kontr_id, filia_id) values ({d.Kontr}, {d.Filia}) returning zwrot_id"));
        string Wydania(int id) => Call("WydrukujDokumentyWydania", X("wydanie_id", id, "dok_id", 0, "uzyt_id", 4, "filia_id", d.Filia, "pc_id", "PC1", "kopia_kierowcy", "true", "rodzaj", "WZ")).Value;
        string Przyjecia(int id) => Call("WydrukujDokumentyPrzyjecia", X("zwrot_id", id, "uzyt_id", 4, "filia_id", d.Filia, "kopia", "false", "pc", "PC3")).Value;
        Assert.Equal("true false", $"{Wydania(w)} {Wydania(-1)}");
        Call("WydrukujPonownieDokumentWydania", X("dokmag_id", d.Id, "priorytet", 9, "rodzaj_wz", "WZK", "filia_id", d.Filia, "pc_id", "PC2", "uzyt_id", 4));
        Assert.Equal("true false", $"{Przyjecia(zw)} {Przyjecia(-1)}");
        Call("DrukujDokumentCMR", X("dok_id", d.Id, "rodzaj", "WZ", "stacja", "PC4", "stan_przed", "A", "stan_po", "B", "uzyt_id", 4, "rodzaj_wydruku", "CMR", "znacznik", "X", "filia_wydruk", d.Filia));
        Assert.Equal($"{d.Id}:WZ:PC1:2:0:,{d.Id}:WZK:PC2:1:9:,{zw}:ZW:PC3:1:0:,{d.Id}:WZ:PC4:1:0:CMR|A|B|X", Soap.Sql("select string_agg(concat_ws(':', dok_id, rodzaj, " +
            $"stacja, kopie, priorytet, coalesce(parametry, '')), ',' order by druk_id) from kolejka_wydruku where filia_id = {d.Filia} and status = 'N'"));
    }

    [Fact]
    public void ReceivedReturnRaisesStockOnceAndACancelledReceivedPzTakesItBack()
    {
        var pz = Dokument("PZ", 4, 2);
        Soap.Sql($"insert into stan_magazynowy values ({pz.Art[0]}, {pz.Mag}, 1)");
        var zw = Soap.Sql($"with z as (insert into zwrot (kontr_id, filia_id) values ({pz.Kontr}, {pz.Filia}) returning zwrot_id) " +
            $"insert into zwrot_pozycja (zwrot_id, art_id, ilosc) select zwrot_id, art_id, ilosc from z, dokmag_pozycja where dokmag_id = {pz.Id} returning zwrot_id");
        var filia = X("filia_id", pz.Filia);
        Assert.Equal(new[] { zw }, Pole(Call("ZwrocDokumentyPrzyjecia", filia), "zwrot_id"));
        string[] Przyjmij() => Soap.Strings(Call("PrzyjmijTowarNaMagazyn", X("zwrot_id", zw, "status", 1, "uzyt_id", 4)));
        Assert.Equal(new[] { $"{pz.Art[0]}|{pz.P}.0|5.000", $"{pz.Art[1]}|{pz.P}.1|2.000" }, Przyjmij());
        Assert.Empty(Przyjmij());
        Assert.Empty(Soap.Rows(Call("ZwrocDokumentyPrzyjecia", filia)));
        Assert.Equal(new[] { "1" }, Pole(Call("ZwrocZatwierdzonePrzyjecia", Dzis + filia), "status_przyjecia"));
        Soap.Sql($"update dokument_magazynowy set status = 'Z' where dokmag_id = {pz.Id}");
        string Anuluj(int rodzaj) => Call("AnulujDokumentMagazynowy", X("rodzaj_dok", rodzaj, "dok_id", pz.Id, "uzyt_id", 4, "uwagi", "pomyłka")).Value;
        Assert.Equal("false true false", $"{Anuluj(1)} {Anuluj(2)} {Anuluj(2)}");
        Assert.Equal("1.000,0.000", Soap.Sql($"select string_agg(stan::text, ',' order by art_id) from stan_magazynowy where nr_mag = {pz.Mag}"));
        Assert.Equal(new[] { "pomyłka" }, Pole(Call("ZwrocAnulowaneDokumenty", Dzis.Replace("dataDo>", "DataDo>") + filia), "uwagi"));
    }
}

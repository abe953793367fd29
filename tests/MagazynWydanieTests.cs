/*
 * Tests the issue workflow of the warehouse service: a document becomes an issue, is picked and
 * verified, shortages are recorded and posted, prints are queued, and returns are received and
 * cancelled. Dokument builds a fresh branch, warehouse, contractor and document with one position
 * per quantity, and Wydanie turns a document into an issue and returns its id. As a result, every
 * test works on rows no other test touches.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class MagazynWydanieTests
{
    static XElement Call(string method, string body) => Soap.Call("WSMagazyn", "http://warehouse-service.example/", method, body);
    static string[] Pole(XElement tabela, string pole = "pozmag_id") => Soap.Rows(tabela).Select(r => r[pole]).ToArray();
    /// <summary>
    /// Limits history to today's issues; the branch filter then narrows it to this test's document.
    /// </summary>
    static readonly string Dzis = X("dataOd", DateTime.Today.ToString("s"), "dataDo", DateTime.Today.ToString("s"));

    record Dok(string P, int Filia, int Mag, int Kontr, int Id, string[] Poz, string[] Art);

    static Dok Dokument(string rodzaj, params int[] ilosci)
    {
        var p = Soap.Unique("M");
        // One statement inserts branch, warehouse, contractor and document through chained CTEs
        // and returns their four keys joined with pipes, parsed into f in that order.
        var f = Soap.Sql($"with f as (insert into filia (skrot) values ('{p}') returning *), m as (insert into magazyn (filia_id) select filia_id from f returning *), " +
            $"k as (insert into kontrahent (skrot) values ('{p}') returning kontr_id), d as (insert into dokument_magazynowy (rodzaj, filia_id, nr_mag, kontr_id) " +
            $"select '{rodzaj}', filia_id, nr_mag, kontr_id from m, k returning *) select concat_ws('|', filia_id, nr_mag, kontr_id, dokmag_id) from d").Split('|').Select(int.Parse).ToArray();
        // Each quantity gets its own article, indexed by its position in ilosci, and one document
        // position; each pozmag_id|art_id pair is split into Poz and Art.
        var poz = ilosci.Select((q, i) => Soap.Sql($"with a as (insert into artykul (prefiks, indeks) values ('{p}', '{i}') returning art_id) " +
            $"insert into dokmag_pozycja (dokmag_id, art_id, ilosc) select {f[3]}, art_id, {q} from a returning pozmag_id || '|' || art_id").Split('|')).ToArray();
        return new Dok(p, f[0], f[1], f[2], f[3], poz.Select(x => x[0]).ToArray(), poz.Select(x => x[1]).ToArray());
    }

    static int Wydanie(int dokmag)
    {
        Call("UtworzDokumentDoWydania", X("dokmag_id", dokmag, "uzyt_id", 4));
        // The check returns the issue's id, or 0 when no issue was made, as for the PZ in the
        // first test.
        return int.Parse(Call("SprawdzWydanieDokumentu", X("Dokmag_id", dokmag)).Value);
    }

    [Fact]
    public void WzIsIssuedThroughPickingAndVerification()
    {
        var d = Dokument("WZ", 5, 3);
        int w = Wydanie(d.Id);
        Assert.Equal(0, Wydanie(Dokument("PZ", 1).Id));
        Assert.Equal(d.Poz, Pole(Call("ZwrocPozycjeDoWydania", X("wydanie_id", w))));
        // Verifying with status 2 reports nothing back; verifier 5 then shows in today's history.
        Assert.Empty(Soap.Strings(Call("WeryfikujDokumentWydania", X("wydanie_id", w, "status", 2, "uzyt_id", 5))));
        Assert.Equal(new[] { "5" }, Pole(Call("ZwrocDokumentyWydaniaHistoryczne", Dzis + X("filia_id", d.Filia)), "weryfikowal"));
    }

    [Fact]
    public void ShortagesAreReportedThenMovedToTheShortageContractorOrDroppedWhenGoodsTurnUp()
    {
        var d = Dokument("WZ", 5, 3);
        int w = Wydanie(d.Id);
        var braki = Soap.Sql($"insert into kontrahent (skrot) values ('{d.P}B') returning kontr_id");
        // 1,5 is a comma decimal; the shortage of 9 on a position of 3 is not kept, so only the
        // first position reads back.
        Call("ZapiszBrakiWydania", Soap.Array("listaPoz", $"{d.Poz[0]}|1,5", $"{d.Poz[1]}|9") + X("wydanie_id", w, "uzyt_id", 4));
        Assert.Equal(new[] { d.Poz[0] }, Pole(Call("WczytajBrakiDlaDokumentu", X("wydanie_id", w))));
        string Wz() => Call("UwzglednnijBrakiWZ", Soap.Array("lista_pozycji", $"{d.Poz[0]}|1,5") + X("dokmag_id", d.Id, "sposob_podsumowania", 1,
            "uzyt_id", 4, "filia_id", d.Filia, "nr_magazynu", d.Mag, "nr_waluty", 2, "kontr_braki_id", braki)).Value;
        var b = Wz();
        // Posting the shortages again returns the same document instead of creating a second one.
        Assert.Equal(b, Wz());
        // The resulting document belongs to the shortage contractor and its positions total 3.
        Assert.Equal($"{braki}:3.000", Soap.Sql($"select max(kontr_id) || ':' || sum(ilosc) from dokmag_pozycja join dokument_magazynowy using (dokmag_id) where dokmag_id = {b}"));
    }

    [Fact]
    public void IssueReceiptAndCmrPrintsAreQueued()
    {
        var d = Dokument("WZ", 1);
        int w = Wydanie(d.Id);
        string Wydania(int id) => Call("WydrukujDokumentyWydania", X("wydanie_id", id, "uzyt_id", 4, "filia_id", d.Filia, "pc_id", "PC1", "kopia_kierowcy", "true", "rodzaj", "WZ")).Value;
        // A real issue is queued and returns true; the missing id -1 returns false.
        Assert.Equal("true false", $"{Wydania(w)} {Wydania(-1)}");
        // With the driver's copy requested, the WZ is queued for station PC1 with 2 copies.
        Assert.Equal($"{d.Id}:WZ:PC1:2", Soap.Sql($"select concat_ws(':', dok_id, rodzaj, stacja, kopie) from kolejka_wydruku where filia_id = {d.Filia} and status = 'N'"));
    }

    [Fact]
    public void ReceivedReturnRaisesStockOnceAndACancelledReceivedPzTakesItBack()
    {
        var pz = Dokument("PZ", 4, 2);
        // Existing stock of 1 for the first article, so receiving its 4 must add to it.
        Soap.Sql($"insert into stan_magazynowy values ({pz.Art[0]}, {pz.Mag}, 1)");
        var zw = Soap.Sql($"with z as (insert into zwrot (kontr_id, filia_id) values ({pz.Kontr}, {pz.Filia}) returning zwrot_id) " +
            $"insert into zwrot_pozycja (zwrot_id, art_id, ilosc) select zwrot_id, art_id, ilosc from z, dokmag_pozycja where dokmag_id = {pz.Id} returning zwrot_id");
        string[] Przyjmij() => Soap.Strings(Call("PrzyjmijTowarNaMagazyn", X("zwrot_id", zw, "status", 1, "uzyt_id", 4)));
        // Each received article is listed with prefix.index and its new stock: 1+4=5 and 0+2=2.
        Assert.Equal(new[] { $"{pz.Art[0]}|{pz.P}.0|5.000", $"{pz.Art[1]}|{pz.P}.1|2.000" }, Przyjmij());
        // A second receipt of the same return changes nothing and lists nothing.
        Assert.Empty(Przyjmij());
        Soap.Sql($"update dokument_magazynowy set status = 'Z' where dokmag_id = {pz.Id}");
        string Anuluj() => Call("AnulujDokumentMagazynowy", X("rodzaj_dok", 2, "dok_id", pz.Id, "uzyt_id", 4)).Value;
        // Cancelling the received PZ works once; the second call returns false.
        Assert.Equal("true false", $"{Anuluj()} {Anuluj()}");
        // The cancellation takes the PZ quantities back off: 5-4=1 and 2-2=0.
        Assert.Equal("1.000,0.000", Soap.Sql($"select string_agg(stan::text, ',' order by art_id) from stan_magazynowy where nr_mag = {pz.Mag}"));
    }
}

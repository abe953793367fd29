/*
 * Tests the scanning calls of WSDostawa on PZD deliveries. Articles can be scanned by prefix and
 * index or by barcode, and the shortages and surpluses are then read per delivery. Other cases
 * cover the terminal scanning queue with its collective-scan status, and supplier endpoints that
 * receive a confirmation once a scan is confirmed. Skanuj wraps the scan call, and the other
 * checks read service responses, the table, and a confirmation log file.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class DostawaSkanowanieTests
{
    const string Service = "WSDostawa", Ns = "http://service.example/";

    static XElement Call(string method, string body) => Soap.Call(Service, Ns, method, body);
    static string[] Pole(XElement tabela, string pole) => Soap.Rows(tabela).Select(r => r[pole]).ToArray();
    static string Kontr() => Sql($"insert into kontrahent (skrot) values ('{Soap.Unique("DS")}') returning kontr_id");
    static string Art(string indeks) => Sql($"insert into artykul (prefiks, indeks) values ('{Soap.Unique("DS")}', '{indeks}') returning art_id");
    /// <summary>
    /// The contractor id also fills filia_id, and the endpoint test relies on this when it saves
    /// and reads endpoints with branchId k.
    /// </summary>
    static string Pzd(object k) => Sql($"insert into dokument_magazynowy (rodzaj, kontr_id, filia_id, numer) values ('PZD', {k}, {k}, '{Soap.Unique("PZD")}') returning dokmag_id");
    static string Poz(object dok, object art, int ilosc) => Sql($"insert into dokmag_pozycja (dokmag_id, art_id, ilosc) values ({dok}, {art}, {ilosc}) returning pozmag_id");
    static string[] Skanuj(object art, string kod, int ilosc, object dost, bool potwierdz = false) => Soap.Strings(Call("SkanujPozycjeDostawy",
        X("prefiks", art == null ? "" : Sql($"select prefiks from artykul where art_id = {art}"), "indeks", "I", "kodKreskowy", kod, "iloscSkanowana", ilosc,
        "dostawaId", dost, "magUzytId", 0, "sposob_podsumowania", 0, "komis", "false", "potwierdzDostawe", potwierdz.ToString().ToLower())));

    [Fact]
    public void DeliveryLinesAreScannedAndShowShortagesAndSurpluses()
    {
        // Both articles have index I, but their unique prefixes tell them apart.
        string k = Kontr(), a = Art("I"), b = Art("I"), d = Pzd(k), kod = Soap.Unique("K");
        Poz(d, a, 5); Poz(d, b, 2);
        Soap.Sql($"insert into kod_kreskowy (kod, art_id) values ('{kod}', {b})");
        // Scans 2 of a by prefix and index, then 3 of b through its barcode.
        Skanuj(a, "", 2, d); Skanuj(null, kod, 3, d);
        // An unknown barcode returns no strings.
        Assert.Empty(Skanuj(null, "nieznany", 1, d));
        // a is short by 5 - 2 = 3 and b is over by 3 - 2 = 1.
        Assert.Equal(("3.000", "1.000"), (Pole(Call("ZwrocBrakiWDostawie", X("doksp_id", d)), "brak").Single(), Pole(Call("ZwrocPlusyWDostawie", X("doksp_id", d)), "plus").Single()));
    }

    [Fact]
    public void DeliveriesAreQueuedForTerminalsUntilTheirCollectiveScan()
    {
        string k = Kontr(), d1 = Pzd(k), d2 = Pzd(k);
        // Ignores queue entries below d1, so deliveries left by earlier tests do not disturb the
        // checks.
        int[] Kolejka() => Soap.Strings(Call("ZwrocAktualneDostawyDoSkanowaniaTerminal", "")).Select(int.Parse).Where(i => i >= int.Parse(d1)).ToArray();
        Call("ZapiszDostawyDoSkanowania", Ints("addItems", d1, d2) + Ints("removeItems"));
        // The upper bound d2 also drops entries added after this test began.
        Assert.Equal(new[] { d1, d2 }.Select(int.Parse), Kolejka().Where(i => i <= int.Parse(d2)));
        // Removes d1 together with an id of 0 that matches no delivery.
        Call("ZapiszDostawyDoSkanowania", Ints("addItems") + Ints("removeItems", d1, 0));
        Call("UstawStatusSkanowanieZbiorczeDostaw", X("dokstId", d2));
        Assert.DoesNotContain(int.Parse(d1), Kolejka());
        Assert.DoesNotContain(int.Parse(d2), Kolejka());
        // d1 was only removed from the queue and stays N, while the collective scan set d2 to T.
        Assert.Equal("N T", Sql($"select string_agg(skanowany, ' ' order by dokmag_id) from dokument_magazynowy where dokmag_id in ({d1}, {d2})"));
    }

    [Fact]
    public void SupplierEndpointsAreSavedAndGetTheScannedDeliveryConfirmed()
    {
        // The URL carries the contractor id, so each run finds only its own confirmation.
        string k = Kontr(), a = Art("I"), d = Pzd(k), url = $"http://127.0.0.1:8097/potwierdz/{k}";
        Poz(d, a, 3);
        string Adresy(object filia) => Call("ConfirmDeliveryGetEndpoints", X("contractorid", k, "branchId", filia)).Value;
        Call("ConfirmDeliverySaveExternalEndpoint", X("json", $"[\"{url}\"]", "contractorID", k, "branchId", k));
        // The endpoint saved for branch k comes back as a JSON array, and branch 0 gives an empty
        // one.
        Assert.Equal(($"[\"{url}\"]", "[]"), (Adresy(k), Adresy(0)));
        // Scanning all 3 units with potwierdzDostawe true sends the confirmation.
        Skanuj(a, "", 3, d, true);
        var numer = Sql($"select numer from dokument_magazynowy where dokmag_id = {d}");
        // Exactly one log line may mention this delivery's number.
        var potwierdzenie = File.ReadAllLines("/tmp/pbws-test-confirm.log").Single(l => l.Contains(numer));
        Assert.Contains("\"ilosc\" : 3.000, \"zeskanowano\" : 3.000", potwierdzenie);
    }
}

/*
 * Tests the pricing and shipping calls of WSDostawa. One test follows a PZD through sale margins,
 * article purchase prices and base prices stored on lines and on articles. Another checks a
 * contractor's logistic minimum against open reservations and sets expected shipping dates. Rows
 * are seeded through Sql with unique names, and the results are read back from the tables or from
 * the responses.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class DostawaCenyTests
{
    const string Service = "WSDostawa", Ns = "http://service.example/";

    static XElement Call(string method, string body) => Soap.Call(Service, Ns, method, body);
    static string Kontr() => Sql($"insert into kontrahent (skrot) values ('{Soap.Unique("DC")}') returning kontr_id");
    /// <summary>
    /// The status defaults to N, which the minimum check below treats as an open reservation.
    /// </summary>
    static string Dok(string rodzaj, object k, string status = "N") => Sql($"insert into dokument_magazynowy (rodzaj, kontr_id, status) values ('{rodzaj}', {k}, '{status}') returning dokmag_id");
    /// <summary>
    /// Every line has quantity 2, and the third argument is its price.
    /// </summary>
    static string Poz(object dok, object art, object cena) => Sql($"insert into dokmag_pozycja (dokmag_id, art_id, ilosc, cena) values ({dok}, {art}, 2, {cena}) returning pozmag_id");

    [Fact]
    public void DeliveryMarginsAndBasePricesReachLinesAndArticles()
    {
        // Both articles share the unique prefix p, with indexes A and B, and their PZD lines are
        // priced 10 and 20.
        string p = Soap.Unique("DC"), a = Sql($"insert into artykul (prefiks, indeks) values ('{p}', 'A') returning art_id"),
            b = Sql($"insert into artykul (prefiks, indeks) values ('{p}', 'B') returning art_id"), pzd = Dok("PZD", Kontr()), la = Poz(pzd, a, 10), lb = Poz(pzd, b, 20);
        // A margin of 25 turns the line prices into sale prices 10 × 1.25 = 12.50 and 20 × 1.25 =
        // 25.00.
        Call("UstawMarzeDlaDOstawy", X("marza", 25, "dokdost_id", pzd));
        Assert.Equal("12.50 25.00", Sql($"select string_agg(cena_zbytu::text, ' ' order by pozmag_id) from dokmag_pozycja where dokmag_id = {pzd}"));
        // The two lists pair by position: p.A gets 7.5 and p.B gets 8, while BRAK.X matches none
        // of the p articles checked below.
        Call("AktualizujCenyPzw", Soap.Array("listaMotonet", $"{p}.A", $"{p}.B", "BRAK.X") + "<listaCen><decimal>7.5</decimal><decimal>8</decimal><decimal>9</decimal></listaCen>");
        Assert.Equal("7.50 8.00", Sql($"select string_agg(cena_zakupu::text, ' ' order by art_id) from artykul where prefiks = '{p}'"));
        // Sets the base price 15 on line la and 30 on line lb.
        foreach (var (l, c) in new[] { (la, 15), (lb, 30) })
            Call("SetDeliveryNotePositionBasePrice", $"<deliveryPositionBasePriceDto>{X("PositionId", l, "BasePrice", c)}</deliveryPositionBasePriceDto>");
        // Child elements are read in the service namespace Ns.
        var lista = Call("GetAllBasePriceFromDeliveryNote", X("deliveryNoteId", pzd)).Elements().Select(e => $"{e.Element(XName.Get("ArticleId", Ns)).Value}:{e.Element(XName.Get("BasePrice", Ns)).Value}");
        Assert.Equal(new[] { $"{a}:15.00", $"{b}:30.00" }, lista);
        // Copies the line base prices onto the articles (a 15, b 30), and then b is overridden
        // with 33.
        Call("SetArticleBasePriceFromDeliveryNotePosition", X("deliveryNoteId", pzd));
        Call("SetArticleBasePrice", X("articleId", b, "basePrice", 33));
        string Cena(string m, object art) => Call(m, X("articleId", art)).Value;
        // a keeps 15, b's article price is 33 while its delivery-note price stays 30, and an
        // unknown article (-1) gives 0.
        Assert.Equal("15.00 33.00 30.00 0", $"{Cena("GetBasePrice", a)} {Cena("GetBasePrice", b)} {Cena("GetBasePriceFromDeliveryNoteArticle", b)} {Cena("GetBasePrice", -1)}");
    }

    [Fact]
    public void LogisticMinimumCountsOpenReservationsAndSetsShippingDates()
    {
        // r1 and r2 are open RZ reservations, while the third RZ below has status Z.
        string k = Kontr(), r1 = Dok("RZ", k), r2 = Dok("RZ", k), art = Sql($"insert into artykul (prefiks, indeks) values ('{Soap.Unique("DC")}', 'X') returning art_id");
        // With quantity 2, r1 is worth 30 and r2 40, and the status-Z reservation worth 1000 must
        // not count.
        Poz(r1, art, 15); Poz(r2, art, 20); Poz(Dok("RZ", k, "Z"), art, 500);
        // Two minimum rows, nr 0 and nr 1, both require 100, with 0 and 3 days.
        Soap.Sql($"insert into minimum_logistyczne (kontr_id, nr, wartosc, dni, data_utworzenia) values ({k}, 0, 100, 0, current_date), ({k}, 1, 100, 3, current_date)");
        string Sprawdz(object kontr, int wartosc) => Call("CheckLogiticsMinimum", $"<input>{X("ContractorId", kontr, "DocumentValue", wartosc)}</input>").Value;
        // Open value is 30 + 40 = 70, so 70 + 29 = 99 falls short and 70 + 30 = 100 meets the
        // minimum, while a contractor without minima needs none.
        Assert.Equal("NotPossible Possible NotRequired", $"{Sprawdz(k, 29)} {Sprawdz(k, 30)} {Sprawdz(Kontr(), 30)}");
        // Keeps only the first ten characters of the returned timestamp, that is, the date part.
        string Data(int wariant) => Call("GenerateExpectedShipmentDate", X("selectedItem", wariant, "contractorId", k, "selectedDate", "2025-01-01T10:00:00"))!.Value[..10];
        // Variant 1 (the 3-day row) lands on a later day than the selected one, while variant 0
        // keeps the selected day.
        Assert.Equal("2025-01-06 2025-01-01", $"{Data(1)} {Data(0)}");
        // Sends one ShipmentDateDetails block per reservation, each with its own date.
        Call("UpdateDocumentExpectedShippingDate", "<expectedDateDetails>" + string.Concat(new[] { (r1, "2025-02-03"), (r2, "2025-02-04") }
            .Select(d => $"<ShipmentDateDetails>{X("DocumentId", d.Item1, "ExpectedDate", d.Item2 + "T00:00:00")}</ShipmentDateDetails>")) + "</expectedDateDetails>");
        Assert.Equal("2025-02-03 2025-02-04", Sql($"select string_agg(data_wysylki::text, ' ' order by dokmag_id) from dokument_magazynowy where dokmag_id in ({r1}, {r2})"));
    }
}

/*
 * Runs WSPozycje methods that link sales positions to delivery positions, fill programme and
 * contest data on a document, and store returns made through PH. Helpers insert contractors,
 * articles with purchase price 4, FA documents and positions into either the document or the
 * warehouse position table. Each test then checks the resulting table rows or the lists the
 * service returns.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class PozycjeZrodlaTests
{
    const string Service = "WSPozycje", Ns = "http://vendor.example/";

    static XElement Call(string method, string body = "") => Soap.Call(Service, Ns, method, body);
    /// <summary>
    /// Reads one named field from each list element in the service namespace, giving null where the
    /// field is missing.
    /// </summary>
    static string[] Pole(XElement lista, string pole) => lista.Elements().Select(e => e.Element(XName.Get(pole, Ns))?.Value).ToArray();
    static string Kontr() => Sql($"insert into kontrahent (skrot) values ('{Soap.Unique("PZ")}') returning kontr_id");
    /// <summary>
    /// flaga names a column that is set to T. It defaults to aktywny and is motoprofit for
    /// programme articles.
    /// </summary>
    static string Art(string prefiks, string flaga = "aktywny") => Sql($"insert into artykul (prefiks, indeks, cena_zakupu, {flaga}) values ('{prefiks}', '{Soap.Unique("I")}', 4, 'T') returning art_id");
    static string Dok(object k) => Sql($"insert into dokument (kontr_id, typ, filia_id) values ({k}, 'FA', 1) returning dok_id");
    /// <summary>
    /// mag selects the warehouse position table and its pozmag_id key; otherwise the document
    /// position table with poz_id is used.
    /// </summary>
    static string Poz(object dok, object art, object ilosc, object cena, bool mag = false) => Sql($"insert into {(mag ? "dokmag_pozycja (dokmag_id" : "dokument_pozycja (dok_id")}, " +
        $"art_id, ilosc, cena) values ({dok}, {art}, {ilosc}, {cena}) returning {(mag ? "pozmag_id" : "poz_id")}");
    static string Mag(string rodzaj, object k) => Sql($"insert into dokument_magazynowy (rodzaj, kontr_id, filia_id) values ('{rodzaj}', {k}, 1) returning dokmag_id");

    [Fact]
    public void SalesPositionsAreLinkedToTheirDeliveryPositionsWithMargin()
    {
        string a = Art("PZA"), b = Art("PZA"), pz = Mag("PZ", Kontr()), fa = Dok(Kontr());
        // Deliveries: a with 10 at 6, b with 5 at 3. Sales: 4 of a at 10, 2 of b at 5.
        string pa = Poz(pz, a, 10, 6, true), pb = Poz(pz, b, 5, 3, true), xa = Poz(fa, a, 4, 10), xb = Poz(fa, b, 2, 5);
        string Przypnij(object poz, object dost) => Call("AktualizujPowiazaniePozycjiZDostawaIAktualizujMarze", X("pozycjaId", poz, "pozycjaDostawyId", dost, "userId", 7)).Element(XName.Get("HasError", Ns)).Value;
        // Linking xb, an article b sale, to pa, an article a delivery, reports HasError true.
        // Linking it to pb succeeds.
        Assert.Equal("false true false", $"{Przypnij(xa, pa)} {Przypnij(xb, pa)} {Przypnij(xb, pb)}");
        // The margin is the unit price difference: 10 − 6 = 4.00 for xa and 5 − 3 = 2.00 for xb.
        Assert.Equal($"{xa}:{pa}:4.00,{xb}:{pb}:2.00", Sql($"select string_agg(poz_id || ':' || pozmag_id_dost || ':' || marza, ',' order by poz_id) from dokument_pozycja where dok_id = {fa}"));
    }

    [Fact]
    public void ProgrammeArticlesGetMotoProfitDataAndContestMarksOnce()
    {
        string p = Soap.Unique("K"), a1 = Art(p, "motoprofit"), d = Dok(Kontr()), x1 = Poz(d, a1, 2, 10), x2 = Poz(d, Art(p), 1, 5);
        // This position's prefix KX is outside the contest's prefix list.
        Poz(d, Art("KX"), 1, 1);
        Call("UpdatePositionMotoProfit", X("DokId", d, "kontrahentSegment", "S1", "kontrahentMnoznik", 1.5));
        // The doubled braces produce a single-element array literal holding p.
        var konkurs = Sql($"insert into konkurs (nazwa, data_od, data_do, prefiksy) values ('{p}', current_date - 1, current_date + 1, '{{{p}}}') returning konkurs_id");
        Call("AddContestsMarksForDocument", X("documentId", d));
        // The second call must not add marks a second time.
        Call("AddContestsMarksForDocument", X("documentId", d));
        // Only x1, the motoprofit article, gets segment S1 and multiplier 1.5000. Contest marks
        // are 2 × 10 = 20.00 for x1 and 1 × 5 = 5.00 for x2.
        Assert.Equal($"{x1}:S1:1.5000 {x1}:20.00,{x2}:5.00", Sql($"select string_agg(poz_id || ':' || motoprofit_segment || ':' || motoprofit_mnoznik, ',') from dokument_pozycja where dok_id = {d}")
            + " " + Sql($"select string_agg(poz_id || ':' || wartosc, ',' order by poz_id) from konkurs_znacznik where konkurs_id = {konkurs}"));
    }

    [Fact]
    public void PhReturnsAreSavedAndFilteredByStatus()
    {
        string k = Kontr(), art = Art("PH"), wzd = Mag("WZD", k), w1 = Poz(wzd, art, 3, 1, true), w2 = Poz(wzd, art, 1, 1, true);
        // Each return is for 2 units with status 1.
        string Zwrot(object poz) => X("PositionReturnPHDto", X("WzdId", wzd, "PositionId", poz, "ContractorId", k, "ArticleId", art, "Quantity", 2, "Status", 1));
        Call("InsertPositionReturnsPH", $"<positions>{Zwrot(w1)}{Zwrot(w2)}</positions>");
        var id = Pole(Call("GetPositionReturnsPHByWzdId", X("wzdId", wzd)), "Id");
        Call("UpdatePositionReturnsPH", $"<positions>{X("PositionReturnPHDto", X("Id", id[1], "Status", 9))}</positions>");
        // Status 9 is passed as bad, so only the return that kept status 1 is listed.
        Assert.Equal(new[] { id[0] }, Pole(Call("GetAllPositionReturnsPHWithCorrectStatuses", X("badStatuses", "<int>9</int>", "contractorId", k)), "Id"));
    }
}

/*
 * Tests the discount dictionary: groups, profiles, per-group values, price-shaping positions,
 * synchronisation and contractor discounts. Grupa and Profil create a record through the service
 * and assert it was accepted. They then read its generated number from the table by name, so later
 * calls can pass numeric ids. Positions travel as JSON text escaped for XML, and some methods
 * answer T or N as character codes instead of true or false.
 */
using System.Linq;
using System.Security;
using System.Text.Json;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class SlownikiRabatyTests
{
    const string Ns = "http://dictionaries.example/";
    /// <summary>
    /// Character codes as decimal text: 'T' gives "84" and 'N' gives "78".
    /// </summary>
    static readonly string T = ((int)'T').ToString(), N = ((int)'N').ToString();

    static XElement Call(string method, string body = "") => Soap.Call("WSSlowniki", Ns, method, body);
    static string Value(string method, string body = "") => Call(method, body).Value;
    static JsonElement Json(string method, string body = "") => JsonDocument.Parse(Value(method, body)).RootElement;
    /// <summary>
    /// Doubled braces give literal braces, so Pos(5) yields
    /// {"DiscoutGroup":5,"SubGroup":0,"Rotation":0,"PriceInterval":0}. Escape turns each quote into
    /// &amp;quot; so the JSON can sit inside an XML element.
    /// </summary>
    static string Pos(int g, int sg = 0) => SecurityElement.Escape($"{{\"DiscoutGroup\":{g},\"SubGroup\":{sg},\"Rotation\":0,\"PriceInterval\":0}}");

    static int Grupa(string nazwa)
    {
        Assert.Equal("true", Value("ZapiszGrupeRabatowa", $"<nazwaGrupy>{nazwa}</nazwaGrupy>"));
        // int.Parse needs exactly one row with this name; a second save under the same name is
        // refused, as the first test shows.
        return int.Parse(Soap.Sql($"select baza from baza_rabatowa where nazwa = '{nazwa}'"));
    }

    static int Profil(string nazwa, string znacznik = "")
    {
        Assert.Equal("true", Value("DodajProfilRabatowy", $"<nazwa>{nazwa}</nazwa><znacznik>{znacznik}</znacznik>"));
        return int.Parse(Soap.Sql($"select nr_prof from profil_rabatowy where nazwa = '{nazwa}'"));
    }

    [Fact]
    public void DiscountGroupsAreNamedUniquelyAndDeletedOnlyWithoutLinks()
    {
        var nazwa = Soap.Unique("G");
        var (g, h) = (Grupa(nazwa), Grupa(nazwa + "h"));
        Assert.Equal("false", Value("ZapiszGrupeRabatowa", $"<nazwaGrupy>{nazwa}</nazwaGrupy>"));
        Assert.Equal("true", Value("EdytujGrupeRabatowa", $"<nrGrupy>{g}</nrGrupy><nazwaGrupy>{nazwa}x</nazwaGrupy>"));
        var grupy = Soap.Strings(Call("ZwrocSlownikGrupyRabatowe", "<baza>0</baza>"));
        Assert.Contains($"{g}|{nazwa}x", grupy);
        // Giving g a value in a new profile links it, so its delete below must fail.
        Value("EdytujWartoscRabatu", $"<nrGrupy>{g}</nrGrupy><nrProfilu>{Profil(Soap.Unique("P"))}</nrProfilu><wartosc>5</wartosc>");
        // Deleting the linked g answers N, while h has no links and answers T.
        Assert.Equal((N, T), (Value("UsunGrupeRabatowa", $"<nrGrupy>{g}</nrGrupy>"), Value("UsunGrupeRabatowa", $"<nrGrupy>{h}</nrGrupy>")));
    }

    [Fact]
    public void DiscountProfilesKeepNamesUniqueAndMarkersForTheBasket()
    {
        var u = Soap.Unique("");
        // Only a gets a marker. The basket list holds id|name|marker entries for marked profiles
        // and none for b.
        var a = Profil("A" + u, "K");
        var b = Profil("B" + u);
        // The duplicate name is refused even with a different marker.
        Assert.Equal("false", Value("DodajProfilRabatowy", $"<nazwa>A{u}</nazwa><znacznik>X</znacznik>"));
        var koszyk = Soap.Strings(Call("ZwrocProfileRabatoweDlaKoszyka"));
        Assert.Contains($"{a}|A{u}|K", koszyk);
        Assert.DoesNotContain(koszyk, k => k.StartsWith(b + "|"));
        // With odwrocony true and indeks nazwa, the list is sorted by name descending, so B comes
        // before A. Filtering on the shared suffix u drops all other profiles.
        Assert.Equal(new[] { $"{b}|B{u}", $"{a}|A{u}" }, Soap.Strings(Call("ZwrocProfileRabatowe", "<odwrocony>true</odwrocony><indeks>nazwa</indeks>")).Where(s => s.EndsWith(u)));
    }

    [Fact]
    public void DiscountValuesAreKeptPerGroupAndProfile()
    {
        var g = Grupa(Soap.Unique("G"));
        var (p1, p2) = (Profil(Soap.Unique("P")), Profil(Soap.Unique("P")));
        // The value goes in as group|value with a decimal comma (7,4) and comes back as
        // group|profile|7.40 with two decimals.
        Assert.Equal(new[] { $"{g}|{p1}|7.40" }, Soap.Strings(Call("ZapiszRabatyDoProfilu", $"<prof_id>{p1}</prof_id>" + Soap.Array("lista", $"{g}|7,4"))));
        Assert.Equal("true", Value("EdytujWartoscRabatu", $"<nrGrupy>{g}</nrGrupy><nrProfilu>{p2}</nrProfilu><wartosc>3</wartosc>"));
        // The stored 7.40 is returned as 7, without its fraction.
        Assert.Equal("7", Value("ZwrocWartoscRabatu", $"<nr_grupy_rabatowej>{g}</nr_grupy_rabatowej><nr_profilu>{p1}</nr_profilu>"));
        Assert.Equal(new[] { $"{g}|{p2}|3.00" }, Soap.Strings(Call("ZwrocWartoscRabatowDlaProfilu", $"<nrProf>{p2}</nrProf>")));
    }

    [Fact]
    public void PriceShapingDictionaryBuildsPositionsFromTheirParent()
    {
        var g = Grupa(Soap.Unique("G"));
        var (p1, p2) = (Profil(Soap.Unique("P")), Profil(Soap.Unique("P")));
        var pod = Soap.Unique("S");
        var sg = int.Parse(Soap.Sql($"insert into podgrupa_rabatowa (nazwa) values ('{pod}') returning id"));
        // additionalData is escaped because it may hold JSON; positionId carries the escaped
        // position from Pos.
        string Nowa(string dane, int typ, string pos) => Value("SaveNewBasedOnParentValue", $"<additionalData>{SecurityElement.Escape(dane)}</additionalData><positionType>{typ}</positionType><positionId>{pos}</positionId>");
        // Type 0 on a group position: the JSON maps profile numbers to values, 10 for p1 and 20
        // for p2.
        Assert.Equal("true", Nowa($"{{\"{p1}\":10,\"{p2}\":20}}", 0, Pos(g)));
        // Type 1 on the subgroup position under g, with data 4, which is later read back as its
        // minimum margin.
        Assert.Equal("true", Nowa("4", 1, Pos(g, sg)));
        // Group g + 1000 has no parent position saved in this test, and the save answers false.
        Assert.Equal("false", Nowa("4", 1, Pos(g + 1000, sg)));

        var wynik = Json("GetPositionByDiscoutName", $"<discoutName>{pod}</discoutName>");
        Assert.Equal(1, wynik.GetProperty("Key").GetInt32());
        // The subgroup's values, 10 and 20, are the ones saved on its parent group position. Key
        // is 1, the type given when it was saved.
        Assert.Equal(new[] { 10m, 20m }, wynik.GetProperty("Value").EnumerateArray().Select(u => u.GetProperty("Value").GetDecimal()));
        Assert.Equal("4.00", Value("GetMinMarginByPosition", $"<position>{Pos(g, sg)}</position>"));
    }

    [Fact]
    public void SynchronizationGivesEveryGroupAValueInEveryProfile()
    {
        var g = Grupa(Soap.Unique("G"));
        var p = Profil(Soap.Unique("P"));
        Value("EdytujWartoscRabatu", $"<nrGrupy>{g}</nrGrupy><nrProfilu>{p}</nrProfilu><wartosc>8</wartosc>");
        // Before synchronising, the dictionary reports false. Afterwards it reports true, and the
        // value 8 set for g in p survives.
        Assert.Equal("false", Value("IsProfileDictionarySynchronized"));
        Call("SynchronizeProfileDictionary");
        Assert.Equal("true", Value("IsProfileDictionarySynchronized"));
        Assert.Equal(8m, Json("GetValuesFrom_slowniki_grupy_rabatowe", $"<profileId>{p}</profileId>").EnumerateArray()
            .Single(u => u.GetProperty("Position").GetProperty("DiscoutGroup").GetInt32() == g).GetProperty("Value").GetDecimal());
    }

    [Fact]
    public void ContractorDiscountsForAllOptionAndMinMarginControl()
    {
        var g = Grupa(Soap.Unique("G"));
        // Saves a group position with value 10 in a fresh profile, then sets a minimum margin of 6
        // on the group.
        Value("SaveNewBasedOnParentValue", $"<additionalData>{{\"{Profil(Soap.Unique("P"))}\":10}}</additionalData><positionType>0</positionType><positionId>{Pos(g)}</positionId>");
        Value("s_EdytujMinMarzeNaGrupie", $"<nr_grupy>{g}</nr_grupy><marza>6</marza>");
        var c = int.Parse(Soap.Sql($"insert into kontrahent (skrot) values ('{Soap.Unique("K")}') returning kontr_id"));
        string Kontr(string extra = "") => $"<contractorId>{c}</contractorId>{extra}";

        // The position carries only DiscoutGroup; the contractor then has exactly one discount,
        // 6.5.
        Assert.Equal("true", Value("EditContractorDiscoutValue", $"<position>{SecurityElement.Escape($"{{\"ContractorId\":{c},\"Position\":{{\"DiscoutGroup\":{g}}},\"Value\":6.5}}")}</position>"));
        Assert.Equal(6.5m, Json("GetAllContractorDiscouts", Kontr()).EnumerateArray().Single().GetProperty("Value").GetDecimal());

        // True while g appears among the contractor's groups without minimum-margin control.
        bool BezKontroli() => Json("GetGroupsWithoutMinMarginControl", Kontr()).EnumerateArray().Any(m => m.GetProperty("Position").GetProperty("DiscoutGroup").GetInt32() == g);
        Assert.True(BezKontroli());
        // Inserting the position for this contractor takes g off that list.
        Assert.Equal("true", Value("InsertUpdateDiscoutPosition", Kontr($"<dgp>{Pos(g)}</dgp>")));
        Assert.False(BezKontroli());
        // The margin of 6 set on the group shows as the contractor's only profile margin.
        Assert.Equal(6m, Json("GetAllProfileMargins", Kontr()).EnumerateArray().Single().GetProperty("MinMargin").GetDecimal());
        Assert.Equal("false", Value("RemovePosition", $"<contractorId>0</contractorId><dgp>{Pos(g)}</dgp>"));
    }
}

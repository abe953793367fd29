using System;
using System.Linq;
using System.Security;
using System.Text.Json;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

/// <summary>WSSlowniki: discount groups, profiles, their values and the price-shaping dictionary.</summary>
public class SlownikiRabatyTests
{
    const string Ns = "http://dictionaries.example/";
    static readonly string T = ((int)'T').ToString(), N = ((int)'N').ToString();

    static XElement Call(string method, string body = "") => Soap.Call("WSSlowniki", Ns, method, body);
    static string Value(string method, string body = "") => Call(method, body).Value;
    static JsonElement Json(string method, string body = "") => JsonDocument.Parse(Value(method, body)).RootElement;
    static string Pos(int g, int sg = 0) => SecurityElement.Escape($"{{\"DiscoutGroup\":{g},\"SubGroup\":{sg},\"Rotation\":0,\"PriceInterval\":0}}");

    static int Grupa(string nazwa)
    {
        Assert.Equal("true", Value("ZapiszGrupeRabatowa", $"<nazwaGrupy>{nazwa}</nazwaGrupy>"));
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
        var g = Grupa(nazwa);
        Assert.Equal("false", Value("ZapiszGrupeRabatowa", $"<nazwaGrupy>{nazwa}</nazwaGrupy>"));
        Assert.True(int.Parse(Value("CountNewDiscountGroups")) >= 1);
        Assert.Equal("true", Value("EdytujGrupeRabatowa", $"<nrGrupy>{g}</nrGrupy><nazwaGrupy>{nazwa}x</nazwaGrupy>"));
        Assert.Equal("true", Value("EdytujGrupeRabatowaPrawo", $"<nrGrupy>{g}</nrGrupy><prawoEdycji>{(int)'N'}</prawoEdycji>"));
        Assert.Equal("true", Value("EdytujMinMarzeNaGrupie", $"<nr_grupy>{g}</nr_grupy><marza>12.5</marza>"));
        Assert.Contains($"{g}|{nazwa}x", Soap.Strings(Call("ZwrocSlownikGrupyRabatowe", "<baza>0</baza>")));
        var wiersz = Soap.Rows(Call("ZwrocGrupyRabatoweKsztaltowanieCeny")).Single(r => r["baza"] == g.ToString());
        Assert.Equal(("N", "12.50"), (wiersz["prawo_edycji"], wiersz["min_marza"]));

        var p = Profil(Soap.Unique("P"));
        Value("EdytujWartoscRabatu", $"<nrGrupy>{g}</nrGrupy><nrProfilu>{p}</nrProfilu><wartosc>5</wartosc>");
        Assert.Equal("parametry_profili;", Value("SprawdzPodpiecieGrupyRabatowej", $"<nrGrupy>{g}</nrGrupy>"));
        Assert.Equal(N, Value("UsunGrupeRabatowa", $"<nrGrupy>{g}</nrGrupy>"));
        Value("EdytujWartoscRabatu", $"<nrGrupy>{g}</nrGrupy><nrProfilu>{p}</nrProfilu><wartosc>0</wartosc>");
        Call("UpdateAllNewDiscountGroups");
        Assert.Equal("0", Value("CountNewDiscountGroups"));
        Assert.Equal(T, Value("UsunGrupeRabatowa", $"<nrGrupy>{g}</nrGrupy>"));
    }

    [Fact]
    public void DiscountProfilesKeepNamesUniqueAndMarkersForTheBasket()
    {
        var u = Soap.Unique("");
        var a = Profil("A" + u, "K");
        var b = Profil("B" + u);
        Assert.Equal("false", Value("DodajProfilRabatowy", $"<nazwa>A{u}</nazwa><znacznik>X</znacznik>"));
        Assert.Equal("false", Value("EdytujProfilRabatowy", $"<nrProfRab>{b}</nrProfRab><nazwa>A{u}</nazwa><znacznik></znacznik>"));
        Assert.Contains($"{a}|A{u}|K", Soap.Strings(Call("ZwrocProfileRabatoweZeZnacznikiem")));
        var koszyk = Soap.Strings(Call("ZwrocProfileRabatoweDlaKoszyka"));
        Assert.Contains($"{a}|A{u}|K", koszyk);
        Assert.DoesNotContain(koszyk, k => k.StartsWith(b + "|"));
        string[] Kolejnosc(bool odwrocony) => Soap.Strings(Call("ZwrocProfileRabatowe", $"<odwrocony>{odwrocony.ToString().ToLower()}</odwrocony><indeks>nazwa</indeks>"))
            .Where(s => s.EndsWith(u)).ToArray();
        Assert.Equal(new[] { $"{a}|A{u}", $"{b}|B{u}" }, Kolejnosc(false));
        Assert.Equal(new[] { $"{b}|B{u}", $"{a}|A{u}" }, Kolejnosc(true));
        Assert.Equal("K", Value("ZwrocZnacznik", $"<nazwa>A{u}</nazwa>"));
        Assert.Equal("true", Value("UsunProfilRabatowy", $"<nrProfRab>{a}</nrProfRab>"));
        Assert.Null(Call("ZwrocZnacznik", $"<nazwa>A{u}</nazwa>"));
    }

    [Fact]
    public void DiscountValuesAreKeptPerGroupAndProfile()
    {
        var g = Grupa(Soap.Unique("G"));
        var (p1, p2) = (Profil(Soap.Unique("P")), Profil(Soap.Unique("P")));
        Assert.Equal(new[] { $"{g}|{p1}|7.40" }, Soap.Strings(Call("ZapiszRabatyDoProfilu", $"<prof_id>{p1}</prof_id>" + Soap.Array("lista", $"{g}|7,4"))));
        Assert.Equal("true", Value("EdytujWartoscRabatu", $"<nrGrupy>{g}</nrGrupy><nrProfilu>{p2}</nrProfilu><wartosc>3</wartosc>"));
        Assert.Equal("7", Value("ZwrocWartoscRabatu", $"<nr_grupy_rabatowej>{g}</nr_grupy_rabatowej><nr_profilu>{p1}</nr_profilu>"));
        Assert.Equal(new[] { $"{g}|{p2}|3.00" }, Soap.Strings(Call("ZwrocWartoscRabatowDlaProfilu", $"<nrProf>{p2}</nrProf>")));
        Assert.Equal(2, Soap.Strings(Call("ZwrocWartoscRabatowDlaProfili")).Count(s => s.StartsWith(g + "|")));
    }

    [Fact]
    public void PriceShapingDictionaryBuildsPositionsFromTheirParent()
    {
        var g = Grupa(Soap.Unique("G"));
        var (p1, p2) = (Profil(Soap.Unique("P")), Profil(Soap.Unique("P")));
        var pod = Soap.Unique("S");
        var sg = int.Parse(Soap.Sql($"insert into podgrupa_rabatowa (nazwa) values ('{pod}') returning id"));
        string Nowa(string dane, int typ, string pos) => Value("SaveNewBasedOnParentValue", $"<additionalData>{SecurityElement.Escape(dane)}</additionalData><positionType>{typ}</positionType><positionId>{pos}</positionId>");
        Assert.Equal("true", Nowa($"{{\"{p1}\":10,\"{p2}\":20}}", 0, Pos(g)));
        Assert.Equal("true", Nowa("4", 1, Pos(g, sg)));
        Assert.Equal("false", Nowa("4", 1, Pos(g + 1000, sg)));

        var wynik = Json("GetPositionByDiscoutName", $"<discoutName>{pod}</discoutName>");
        Assert.Equal(1, wynik.GetProperty("Key").GetInt32());
        Assert.Equal(new[] { 10m, 20m }, wynik.GetProperty("Value").EnumerateArray().Select(u => u.GetProperty("Value").GetDecimal()));
        Assert.Equal("4.00", Value("GetMinMarginByPosition", $"<position>{Pos(g, sg)}</position>"));

        string Jednostka(int p, int wartosc) => $"<Position><DiscoutGroup>{g}</DiscoutGroup><SubGroup>{sg}</SubGroup><Rotation>0</Rotation><PriceInterval>0</PriceInterval></Position><ProfileNo>{p}</ProfileNo><Value>{wartosc}</Value><MinMargin>5</MinMargin>";
        Assert.Equal("true", Value("EdytujWartoscRabatu_ksztaltowanieCeny", $"<unit>{Jednostka(p1, 15)}</unit>"));
        Call("ZapiszRabatyDoProfilu_ksztaltowanieCeny", $"<lista><DiscoutGroupsUnit>{Jednostka(p2, 25)}</DiscoutGroupsUnit></lista>");
        decimal Wartosc(string method, string profil) => Json(method, profil).EnumerateArray().Single(u => u.GetProperty("Name").GetString() == pod).GetProperty("Value").GetDecimal();
        Assert.Equal(15m, Wartosc("GetValuesFrom_slowniki_grupy_rabatowe", $"<profileId>{p1}</profileId>"));
        Assert.Equal(25m, Wartosc("GetAllContractorProfilesValues", $"<profileNo>{p2}</profileNo>"));
        Assert.Equal(4, Json("DiscoutGroupsUnit").EnumerateArray().Count(u => u.GetProperty("Position").GetProperty("DiscoutGroup").GetInt32() == g));

        Call("RemoveDiscoutGroupFromDictionary", $"<positionId>{Pos(g, sg)}</positionId><positionType>SubGroup</positionType>");
        Assert.Equal(-1, Json("GetPositionByDiscoutName", $"<discoutName>{pod}</discoutName>").GetProperty("Key").GetInt32());
    }

    [Fact]
    public void SynchronizationGivesEveryGroupAValueInEveryProfile()
    {
        var g = Grupa(Soap.Unique("G"));
        var p = Profil(Soap.Unique("P"));
        Value("EdytujWartoscRabatu", $"<nrGrupy>{g}</nrGrupy><nrProfilu>{p}</nrProfilu><wartosc>8</wartosc>");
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
        var (p1, p2) = (Profil(Soap.Unique("P")), Profil(Soap.Unique("P")));
        Value("SaveNewBasedOnParentValue", $"<additionalData>{{\"{p1}\":10}}</additionalData><positionType>0</positionType><positionId>{Pos(g)}</positionId>");
        Value("s_EdytujMinMarzeNaGrupie", $"<nr_grupy>{g}</nr_grupy><marza>6</marza>");
        var c = int.Parse(Soap.Sql($"insert into kontrahent (skrot) values ('{Soap.Unique("K")}') returning kontr_id"));
        string Kontr(string extra = "") => $"<contractorId>{c}</contractorId>{extra}";

        Call("EditContractorProfile", $"<profileNo>{p1}</profileNo>" + Kontr());
        Assert.Equal(p1.ToString(), Soap.Sql($"select nr_profilu from kontrahent where kontr_id = {c}"));
        Assert.Equal("true", Value("EditContractorDiscoutValue", $"<position>{SecurityElement.Escape($"{{\"ContractorId\":{c},\"Position\":{{\"DiscoutGroup\":{g}}},\"Value\":6.5}}")}</position>"));
        Assert.Equal(6.5m, Json("GetAllContractorDiscouts", Kontr()).EnumerateArray().Single().GetProperty("Value").GetDecimal());

        Assert.Equal("true", Value("UpdateContractorForAllField", Kontr($"<dgp>{Pos(g)}</dgp><profileNo>{p1}</profileNo><isOn>true</isOn>")));
        Call("UpdateProfileNoForAllFields", Kontr($"<profileNo>{p2}</profileNo>"));
        var opcja = Json("GetAllPositionsWithMarkedForAllOption", Kontr()).EnumerateArray().Single(u => u.GetProperty("Position").GetProperty("DiscoutGroup").GetInt32() == g);
        Assert.Equal((true, p2), (opcja.GetProperty("ForAll").GetBoolean(), opcja.GetProperty("ProfileNo").GetInt32()));

        bool BezKontroli() => Json("GetGroupsWithoutMinMarginControl", Kontr()).EnumerateArray().Any(m => m.GetProperty("Position").GetProperty("DiscoutGroup").GetInt32() == g);
        Assert.True(BezKontroli());
        Assert.Equal("true", Value("InsertUpdateDiscoutPosition", Kontr($"<dgp>{Pos(g)}</dgp>")));
        Assert.False(BezKontroli());
        Assert.Equal(6m, Json("GetAllProfileMargins", Kontr()).EnumerateArray().Single().GetProperty("MinMargin").GetDecimal());
        Assert.Equal("true", Value("EditProfileMargin", $"<position>{SecurityElement.Escape($"{{\"Position\":{{\"DiscoutGroup\":{g}}},\"MinMargin\":9}}")}</position>" + Kontr()));
        Assert.Equal(9m, Json("GetAllProfileMargins", Kontr()).EnumerateArray().Single().GetProperty("MinMargin").GetDecimal());
        Assert.Equal("true", Value("RemovePosition", Kontr($"<dgp>{Pos(g)}</dgp>")));
        Assert.True(BezKontroli());
        Assert.Equal("false", Value("RemovePosition", $"<contractorId>0</contractorId><dgp>{Pos(g)}</dgp>"));

        Call("RemoveContractorDiscoutGroup", Kontr($"<discoutPosition>{Pos(g)}</discoutPosition>"));
        Assert.Equal(0, Json("GetAllContractorDiscouts", Kontr()).GetArrayLength());
        Assert.Throws<Exception>(() => Soap.Call("WSSlowniki", Ns, "RemovePosition", Kontr($"<dgp>{Pos(g)}</dgp>"), cookie: null));
    }
}

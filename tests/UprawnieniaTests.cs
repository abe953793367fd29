using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class UprawnieniaTests
{
    const string Ns = "http://selrotro.example/";

    static XElement Call(string method, string body = "") => Soap.Call("WSUprawnienia", Ns, method, body);
    static string[] Lista(string method, string body = "") => Soap.Strings(Call(method, body));
    static bool Tak(string method, string body) => bool.Parse(Call(method, body).Value);
    static string Pole(XElement e, string nazwa) => e.Element(XName.Get(nazwa, Ns)).Value;
    static string Uzytkownik() => Soap.Sql($"insert into uzytkownik (login) values ('{Soap.Unique("upr")}') returning uzyt_id");

    /// <summary>A new branch, given to the user unless null.</summary>
    static string Filia(string uzyt) => Soap.Sql($"with f as (insert into filia (skrot) values ('{Soap.Unique("F")}') returning filia_id), " +
        $"u as (insert into uzytkownik_filia (uzyt_id, filia_id) select uzyt_id, filia_id from f, uzytkownik where uzyt_id = {uzyt ?? "null"}) select filia_id from f");

    static string Profil(string nazwa = null)
    {
        nazwa ??= Soap.Unique("Profil");
        Assert.True(Tak("ZapiszProfilUprawnien", $"<nazwa>{nazwa}</nazwa>"));
        return Soap.Sql($"select nr_profilu from profil_uprawnien where nazwa = '{nazwa}'");
    }

    static bool ZapiszProfil(string nr, string[] dodane, params string[] usuniete) => Tak("ZapiszUprawnienia",
        Soap.Array("listaDodanych", dodane) + Soap.Array("listaUsunietych", usuniete) + $"<nrProfilu>{nr}</nrProfilu><idZapisujacego>7</idZapisujacego>");

    [Fact]
    public void DictionariesListTheSeededPermissions()
    {
        var pelny = Lista("ZwrocSlownikUprawnien");
        Assert.Contains("3|ARTYKULY|Edycja artykułów", pelny);
        Assert.Equal(pelny.Select(s => string.Join("|", s.Split('|')[..2])), Lista("ZwrocSlownikNrKodUprawnienia"));
        Assert.Contains("4|Zmiana cen", Lista("ZwrocSlownikNumerNazwaUprawnienia"));
        Assert.Equal(pelny.Length, Call("QueryPermissions").Elements().Count());
        Assert.Equal(pelny.Length, Call("GetAllPermissionFromDb").Elements().Count());
        var ceny = Call("QueryPermissionsBy", "<filter>cEn</filter>").Elements().Single();
        Assert.Equal(("4", "CENY", "Zmiana cen"), (Pole(ceny, "Id"), Pole(ceny, "Code"), Pole(ceny, "Name")));
        Assert.Empty(Call("QueryPermissionsBy", "<filter>' or ''='</filter>").Elements());
    }

    [Fact]
    public void ProfilesKeepUniqueNamesAndTheirCodes()
    {
        var nazwa = Soap.Unique("Profil");
        var nr = Profil(nazwa);
        var inny = Profil();
        Assert.False(Tak("ZapiszProfilUprawnien", $"<nazwa>{nazwa}</nazwa>"));
        Assert.False(Tak("EdytujProfilUprawnien", $"<nr_profilu>{inny}</nr_profilu><nazwa>{nazwa}</nazwa>"));
        Assert.True(Tak("EdytujProfilUprawnien", $"<nr_profilu>{nr}</nr_profilu><nazwa>{nazwa}X</nazwa>"));
        Assert.True(ZapiszProfil(nr, new[] { "ARTYKULY", "CENY", "NIEMA" }));
        Assert.True(ZapiszProfil(nr, new[] { "RABATY" }, "CENY"));
        Assert.Equal($"{nazwa}X|ARTYKULY,RABATY|7", Soap.Sql($"select nazwa || '|' || string_agg(kod, ',' order by kod) || '|' || zmienil " +
            $"from profil_uprawnien join profil_uprawnien_kod using (nr_profilu) where nr_profilu = {nr} group by nazwa, zmienil"));
        Assert.True(Tak("UsunProfilUprawnien", $"<nr_profilu>{nr}</nr_profilu>"));
        Assert.False(Tak("UsunProfilUprawnien", $"<nr_profilu>{nr}</nr_profilu>"));
        Assert.False(ZapiszProfil(nr, new[] { "ADMIN" }));
    }

    [Fact]
    public void UserPermissionsPerBranchJoinTheProfileCodes()
    {
        var uzyt = Uzytkownik();
        string f1 = Filia(uzyt), f2 = Filia(uzyt), obca = Filia(null), nr = Profil();
        ZapiszProfil(nr, new[] { "RAPORTY" });
        bool Zapisz(string uzytid, string[] dodane, params string[] usuniete) => Tak("ZapiszUprawnieniaUzytkownika",
            Soap.Array("listaDodanych", dodane) + Soap.Array("listaUsunietych", usuniete) + $"<uzytid>{uzytid}</uzytid>");
        Assert.True(Zapisz(uzyt, new[] { $"{f1}|ARTYKULY", $"{f1}|CENY", $"{f2}|CENY", $"{obca}|ZAKUP", $"{f1}|NIEMA" }));
        Assert.True(Zapisz(uzyt, new string[0], $"{f1}|CENY"));
        string[] Kody(string filia) => Lista("ZwrocKodyUprawnien", $"<uzyt_id>{uzyt}</uzyt_id><nrProfilu>{nr}</nrProfilu><filiaId>{filia}</filiaId>");
        Assert.Equal(new[] { "ARTYKULY", "RAPORTY" }, Kody(f1));
        Assert.Equal(new[] { "ZAKUP" }, Kody(obca));
        var lista = Call("ZwrocListeUprawnien", $"<uzytId>{uzyt}</uzytId><nrProfilu>{nr}</nrProfilu>").Elements()
            .Select(e => $"{Pole(e, "FiliaId")}|{Pole(e, "Kod")}|{Pole(e, "ZProfilu")}").ToArray();
        Assert.Equal(new[] { $"{f1}|ARTYKULY|false", $"{f1}|RAPORTY|true", $"{f2}|CENY|false", $"{f2}|RAPORTY|true", $"{obca}|ZAKUP|false" }, lista);
        string[] Filie(string kod, bool admin) => Lista("ZwrocFilieZUprawnieniem",
            $"<uzytId>{uzyt}</uzytId><nrProfilu>{nr}</nrProfilu><kodUprawnienia>{kod}</kodUprawnienia><admin>{(admin ? "true" : "false")}</admin>").Select(s => s.Split('|')[0]).ToArray();
        Assert.Equal(new[] { f1, f2 }, Filie("RAPORTY", false));
        Assert.Equal(new[] { f2 }, Filie("CENY", false));
        Assert.Equal(Soap.Sql("select count(*) from filia"), Filie("CENY", true).Length.ToString());
        Assert.True(Tak("UsunUprawnieniaUzytkownika", $"<uzytId>{uzyt}</uzytId>"));
        Assert.Empty(Kody(obca));
    }

    [Fact]
    public void PrefixPermissionsAreReplacedByTheSavedList()
    {
        string uzyt = Uzytkownik(), a = Soap.Unique("PA"), b = Soap.Unique("PB");
        Soap.Sql($"insert into prefiks (prefiks) values ('{a}'), ('{b}')");
        bool Zapisz(params string[] p) => Tak("ZapiszUprawnieniaPrefiks", $"<uzytId>{uzyt}</uzytId>" + Soap.Array("prefiksy", p));
        string[] Prefiksy() => Lista("ZwrocUprawnieniaPrefiks", $"<uzytId>{uzyt}</uzytId>");
        Assert.True(Zapisz(b, a, "NIEMA"));
        Assert.Equal(new[] { a, b }, Prefiksy());
        Assert.True(Zapisz(b));
        Assert.Equal(new[] { b }, Prefiksy());
    }

    [Fact]
    public void ChangeHistoryKeepsEachChangeWithItsSaver()
    {
        string uzyt = Uzytkownik(), nr = Profil();
        Assert.True(Tak("ZapiszHistorieZmianUzytkownika", $"<idUzytkownika>{uzyt}</idUzytkownika><idZapisujacego>5</idZapisujacego>" + Soap.Array("zmiany", "dodano CENY", "usunięto ZAKUP")));
        Assert.True(Tak("ZapiszHistorieZmianGrupUprawnien", $"<idGrupy>{nr}</idGrupy><idZapisujacego>6</idZapisujacego>" + Soap.Array("zmiany", "nazwa A na B")));
        Assert.False(Tak("ZapiszHistorieZmianGrupUprawnien", $"<idGrupy>{nr}</idGrupy><idZapisujacego>6</idZapisujacego><zmiany/>"));
        Assert.Equal("dodano CENY;usunięto ZAKUP|5", Soap.Sql($"select string_agg(zmiana, ';' order by hist_id) || '|' || max(zapisujacy_id) from uprawnienie_hist where uzyt_id = {uzyt}"));
        Assert.Equal("nazwa A na B|6", Soap.Sql($"select zmiana || '|' || zapisujacy_id from uprawnienie_hist where nr_profilu = {nr} and uzyt_id is null"));
    }

    [Fact]
    public void EditorSavesGroupAndUserPermissions()
    {
        string g1 = Profil(), g2 = Profil(), uzyt = Uzytkownik(), f1 = Filia(uzyt), f2 = Filia(uzyt);
        string Zmiana(string g, string kod, string jest) => $"<ModifiedGroupPermissions><GroupId>{g}</GroupId><Code>{kod}</Code><Granted>{jest}</Granted></ModifiedGroupPermissions>";
        Call("SaveGroupPermissionInDb", $"<modifiedGroupPermissions>{Zmiana(g1, "ADMIN", "true")}{Zmiana(g1, "CENY", "true")}{Zmiana(g2, "MAGAZYN", "true")}{Zmiana(g1, "NIEMA", "true")}</modifiedGroupPermissions>");
        Call("SaveGroupPermissionInDb", $"<modifiedGroupPermissions>{Zmiana(g1, "ADMIN", "false")}</modifiedGroupPermissions>");
        var grupy = Call("GetGroupPermissions").Elements().ToDictionary(g => Pole(g, "GroupId"), g => string.Join(",", Soap.Strings(g.Element(XName.Get("Permissions", Ns)))));
        Assert.Equal(("CENY", "MAGAZYN"), (grupy[g1], grupy[g2]));
        string Obiekt(string kod, params string[] filie) => $"<PermissionObject><Code>{kod}</Code><BranchIds>{string.Concat(filie.Select(f => $"<int>{f}</int>"))}</BranchIds></PermissionObject>";
        Assert.True(Tak("SaveUserPermissionInDb", $"<result>{Obiekt("CENY", f1, f2)}{Obiekt("ZAKUP", f2)}{Obiekt("NIEMA", f1)}</result><id>{uzyt}</id>"));
        Assert.True(Tak("SaveUserPermissionInDb", $"<result>{Obiekt("CENY", f2)}</result><id>{uzyt}</id>"));
        var obiekty = Call("GetAllUserPermissions", $"<userId>{uzyt}</userId><groupId>{g1}</groupId>").Elements()
            .ToDictionary(o => Pole(o, "Code"), o => Pole(o, "FromGroup") + "|" + string.Join(",", Soap.Strings(o.Element(XName.Get("BranchIds", Ns)))));
        Assert.Equal(($"true|{f2}", $"false|{f2}", "false|"), (obiekty["CENY"], obiekty["ZAKUP"], obiekty["ADMIN"]));
    }
}

/*
 * Checks the permission service: the permission dictionary, named profiles and their codes, and
 * per-branch user permissions merged with profile codes. It also covers prefix permissions, change
 * history, and the group and user editor calls. Helpers create users, branches linked to a user,
 * and profiles, while Tak turns boolean replies into bool.
 */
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
    /// <summary>
    /// The child element is required here, because a missing field makes .Value throw
    /// NullReferenceException.
    /// </summary>
    static string Pole(XElement e, string nazwa) => e.Element(XName.Get(nazwa, Ns)).Value;
    static string Uzytkownik() => Soap.Sql($"insert into uzytkownik (login) values ('{Soap.Unique("upr")}') returning uzyt_id");

    /// <summary>
    /// Creates a branch, links it to the user in uzytkownik_filia and returns the branch id.
    /// </summary>
    static string Filia(string uzyt) => Soap.Sql($"with f as (insert into filia (skrot) values ('{Soap.Unique("F")}') returning filia_id) " +
        $"insert into uzytkownik_filia (uzyt_id, filia_id) select {uzyt}, filia_id from f returning filia_id");

    /// <summary>
    /// Saves the profile through the service, asserting success, then reads its number back by
    /// name, which relies on names being unique.
    /// </summary>
    static string Profil(string nazwa = null)
    {
        nazwa ??= Soap.Unique("Profil");
        Assert.True(Tak("ZapiszProfilUprawnien", $"<nazwa>{nazwa}</nazwa>"));
        return Soap.Sql($"select nr_profilu from profil_uprawnien where nazwa = '{nazwa}'");
    }

    /// <summary>
    /// Sends the added and removed codes as two arrays, always recording saver 7.
    /// </summary>
    static bool ZapiszProfil(string nr, string[] dodane, params string[] usuniete) => Tak("ZapiszUprawnienia",
        Soap.Array("listaDodanych", dodane) + Soap.Array("listaUsunietych", usuniete) + $"<nrProfilu>{nr}</nrProfilu><idZapisujacego>7</idZapisujacego>");

    [Fact]
    public void DictionariesListTheSeededPermissions()
    {
        Assert.Contains("3|ARTYKULY|Edycja artykułów", Lista("ZwrocSlownikUprawnien"));
        // The filter cEn matches CENY regardless of case, and it matches nothing else.
        Assert.Equal(new[] { "4", "CENY", "Zmiana cen" }, Soap.Strings(Call("QueryPermissionsBy", "<filter>cEn</filter>").Elements().Single()));
        // A filter made of quotes and an equality matches no permission.
        Assert.Empty(Call("QueryPermissionsBy", "<filter>' or ''='</filter>").Elements());
    }

    [Fact]
    public void ProfilesKeepUniqueNamesAndTheirCodes()
    {
        var nazwa = Soap.Unique("Profil");
        var nr = Profil(nazwa);
        // Saving an existing name again returns false.
        Assert.False(Tak("ZapiszProfilUprawnien", $"<nazwa>{nazwa}</nazwa>"));
        Assert.True(Tak("EdytujProfilUprawnien", $"<nr_profilu>{nr}</nr_profilu><nazwa>{nazwa}X</nazwa>"));
        // NIEMA still gives true, but the query below shows it is not stored.
        Assert.True(ZapiszProfil(nr, new[] { "ARTYKULY", "CENY", "NIEMA" }));
        Assert.True(ZapiszProfil(nr, new[] { "RABATY" }, "CENY"));
        // After RABATY is added and CENY removed, the profile holds ARTYKULY,RABATY, carries the X
        // suffix and is marked as changed by 7.
        Assert.Equal($"{nazwa}X|ARTYKULY,RABATY|7", Soap.Sql($"select nazwa || '|' || string_agg(kod, ',' order by kod) || '|' || zmienil " +
            $"from profil_uprawnien join profil_uprawnien_kod using (nr_profilu) where nr_profilu = {nr} group by nazwa, zmienil"));
        Assert.True(Tak("UsunProfilUprawnien", $"<nr_profilu>{nr}</nr_profilu>"));
    }

    [Fact]
    public void UserPermissionsPerBranchJoinTheProfileCodes()
    {
        var uzyt = Uzytkownik();
        string f1 = Filia(uzyt), f2 = Filia(uzyt), nr = Profil();
        ZapiszProfil(nr, new[] { "RAPORTY" });
        bool Zapisz(string[] dodane, params string[] usuniete) => Tak("ZapiszUprawnieniaUzytkownika",
            Soap.Array("listaDodanych", dodane) + Soap.Array("listaUsunietych", usuniete) + $"<uzytid>{uzyt}</uzytid>");
        // Entries are branch|code, and the unknown NIEMA does not make the save fail.
        Assert.True(Zapisz(new[] { $"{f1}|ARTYKULY", $"{f1}|CENY", $"{f2}|CENY", $"{f1}|NIEMA" }));
        Assert.True(Zapisz(new string[0], $"{f1}|CENY"));
        string[] Kody() => Lista("ZwrocKodyUprawnien", $"<uzyt_id>{uzyt}</uzyt_id><nrProfilu>{nr}</nrProfilu><filiaId>{f1}</filiaId>");
        // For f1, CENY was removed and NIEMA was never kept, so ARTYKULY remains alongside the
        // profile's RAPORTY.
        Assert.Equal(new[] { "ARTYKULY", "RAPORTY" }, Kody());
        string[] Filie(string kod) => Lista("ZwrocFilieZUprawnieniem",
            $"<uzytId>{uzyt}</uzytId><nrProfilu>{nr}</nrProfilu><kodUprawnienia>{kod}</kodUprawnienia><admin>false</admin>").Select(s => s.Split('|')[0]).ToArray();
        // The profile code counts in every branch the user has.
        Assert.Equal(new[] { f1, f2 }, Filie("RAPORTY"));
        Assert.True(Tak("UsunUprawnieniaUzytkownika", $"<uzytId>{uzyt}</uzytId>"));
        // Deleting the user's own permissions leaves only the profile code.
        Assert.Equal(new[] { "RAPORTY" }, Kody());
    }

    [Fact]
    public void PrefixPermissionsAreReplacedByTheSavedList()
    {
        string uzyt = Uzytkownik(), a = Soap.Unique("PA"), b = Soap.Unique("PB");
        Soap.Sql($"insert into prefiks (prefiks) values ('{a}'), ('{b}')");
        bool Zapisz(params string[] p) => Tak("ZapiszUprawnieniaPrefiks", $"<uzytId>{uzyt}</uzytId>" + Soap.Array("prefiksy", p));
        string[] Prefiksy() => Lista("ZwrocUprawnieniaPrefiks", $"<uzytId>{uzyt}</uzytId>");
        Assert.True(Zapisz(b, a, "NIEMA"));
        // The unknown prefix NIEMA is dropped, and the rest come back sorted.
        Assert.Equal(new[] { a, b }, Prefiksy());
        Assert.True(Zapisz(b));
        // Saving replaces the whole list, so a disappears.
        Assert.Equal(new[] { b }, Prefiksy());
    }

    [Fact]
    public void ChangeHistoryKeepsEachChangeWithItsSaver()
    {
        string uzyt = Uzytkownik();
        bool Zapisz(params string[] zmiany) => Tak("ZapiszHistorieZmianUzytkownika", $"<idUzytkownika>{uzyt}</idUzytkownika><idZapisujacego>5</idZapisujacego>" + Soap.Array("zmiany", zmiany));
        Assert.True(Zapisz("dodano CENY", "usunięto ZAKUP"));
        // An empty change list returns false and adds no row.
        Assert.False(Zapisz());
        // Changes keep their order by hist_id and carry saver 5.
        Assert.Equal("dodano CENY;usunięto ZAKUP|5", Soap.Sql($"select string_agg(zmiana, ';' order by hist_id) || '|' || max(zapisujacy_id) from uprawnienie_hist where uzyt_id = {uzyt}"));
    }

    [Fact]
    public void EditorSavesGroupAndUserPermissions()
    {
        string g1 = Profil(), uzyt = Uzytkownik(), f1 = Filia(uzyt), f2 = Filia(uzyt);
        string Zmiana(string g, string kod, string jest) => $"<ModifiedGroupPermissions><GroupId>{g}</GroupId><Code>{kod}</Code><Granted>{jest}</Granted></ModifiedGroupPermissions>";
        Call("SaveGroupPermissionInDb", $"<modifiedGroupPermissions>{Zmiana(g1, "ADMIN", "true")}{Zmiana(g1, "CENY", "true")}{Zmiana(g1, "NIEMA", "true")}</modifiedGroupPermissions>");
        Call("SaveGroupPermissionInDb", $"<modifiedGroupPermissions>{Zmiana(g1, "ADMIN", "false")}</modifiedGroupPermissions>");
        var grupa = Call("GetGroupPermissions").Elements().Single(g => Pole(g, "GroupId") == g1);
        // Revoking ADMIN leaves CENY as the group's only permission, and NIEMA is not kept.
        Assert.Equal(new[] { "CENY" }, Soap.Strings(grupa.Element(XName.Get("Permissions", Ns))));
        string Obiekt(string kod, params string[] filie) => $"<PermissionObject><Code>{kod}</Code><BranchIds>{string.Concat(filie.Select(f => $"<int>{f}</int>"))}</BranchIds></PermissionObject>";
        Assert.True(Tak("SaveUserPermissionInDb", $"<result>{Obiekt("CENY", f1, f2)}{Obiekt("ZAKUP", f2)}{Obiekt("NIEMA", f1)}</result><id>{uzyt}</id>"));
        // The second save names only CENY and narrows it to f2, while ZAKUP, which is not
        // mentioned, keeps f2.
        Assert.True(Tak("SaveUserPermissionInDb", $"<result>{Obiekt("CENY", f2)}</result><id>{uzyt}</id>"));
        // ToDictionary needs each code to appear only once in the reply.
        var obiekty = Call("GetAllUserPermissions", $"<userId>{uzyt}</userId><groupId>{g1}</groupId>").Elements()
            .ToDictionary(o => Pole(o, "Code"), o => Pole(o, "FromGroup") + "|" + string.Join(",", Soap.Strings(o.Element(XName.Get("BranchIds", Ns)))));
        // FromGroup is true for CENY, which the group grants. ADMIN, revoked from the group, is
        // still listed with false and no branches.
        Assert.Equal(($"true|{f2}", $"false|{f2}", "false|"), (obiekty["CENY"], obiekty["ZAKUP"], obiekty["ADMIN"]));
    }
}

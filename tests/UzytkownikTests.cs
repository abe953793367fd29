/*
 * Exercises the WSUzytkownik SOAP service from end to end. Each test creates its own users and
 * branches, either through the service or through direct SQL, then calls service methods and
 * checks both the responses and the database rows. The helpers wrap Soap.Call with the service
 * name and namespace, so a test supplies only a method name and an XML body built from string
 * fragments. Yes/no results come back as the numeric code of the character T or N. Because the
 * tests share one database, logins and short names come from Soap.Unique, and assertions filter by
 * the ids each test created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class UzytkownikTests
{
    const string Ns = "http://selrotro.example/";
    /// <summary>
    /// Holds the codes of T and N as decimal text, since the service reports such flags as numbers.
    /// For example, (int)'T' gives 84, which becomes "84".
    /// </summary>
    static readonly string T = ((int)'T').ToString(), N = ((int)'N').ToString();

    static XElement Call(string method, string body = "") => Soap.Call("WSUzytkownik", Ns, method, body);
    /// <summary>
    /// Parses the body text of the response, so it suits only methods that answer true or false;
    /// any other text makes bool.Parse throw FormatException.
    /// </summary>
    static bool Bool(string method, string body) => bool.Parse(Call(method, body).Value);
    static Dictionary<string, string>[] Rows(string method, string body = "") => Soap.Rows(Call(method, body));
    static string[] Strings(string method, string body = "") => Soap.Strings(Call(method, body));
    /// <summary>
    /// Builds the uzyt_id element that most calls put at the start or end of their body.
    /// </summary>
    static string UzytId(int id) => $"<uzyt_id>{id}</uzyt_id>";

    /// <summary>Saves a user with the given fields (imie, nazwisko, typ, aktywny, win_login, roles…) and returns (status, id).</summary>
    static (string status, int id) Zapisz(string login, string haslo, params object[] pola)
    {
        // Uses Soap.Respond because the answer has two children. The first holds the status code
        // and the last holds the new id, which is -1 when the save is refused, as the duplicate
        // login test shows.
        var odpowiedz = Soap.Respond("WSUzytkownik", Ns, "ZapiszUzytkownika", Soap.Array("ListaInsert", pola) + $"<login>{login}</login><haslo>{haslo}</haslo>");
        return (odpowiedz.Elements().First().Value, int.Parse(odpowiedz.Elements().Last().Value));
    }

    /// <summary>
    /// Fails the test unless the status is the code of T, so callers only ever get a usable id.
    /// </summary>
    static int NowyUzytkownik(string login, string haslo, params object[] pola)
    {
        var (status, id) = Zapisz(login, haslo, pola);
        Assert.Equal(T, status);
        return id;
    }

    /// <summary>
    /// Returns the login of the matching row, or null when nothing matches. SingleOrDefault also
    /// fails the test if the sign-in yields more than one row.
    /// </summary>
    static string Zaloguj(string login, string winLogin, string haslo) =>
        Rows("ZwrocDaneUzytkownika", $"<login>{login}</login><winLogin>{winLogin}</winLogin><haslo>{haslo}</haslo>").SingleOrDefault()?["login"];

    /// <summary>
    /// Looks the id up by short name because ZapiszFilie answers only with the status code. This
    /// relies on the short name being unique, which the duplicate check in the branch test
    /// enforces.
    /// </summary>
    static int NowaFilia(string skrot, params object[] pola)
    {
        Assert.Equal(T, Call("ZapiszFilie", Soap.Array("lista_insert", pola) + $"<skrot>{skrot}</skrot>").Value);
        return int.Parse(Soap.Sql($"select filia_id from filia where skrot = '{skrot}'"));
    }

    [Fact]
    public void SignInChecksPasswordOrWindowsLogin()
    {
        var login = Soap.Unique("jan");
        // The fifth field is the Windows login, made from the login plus a domain suffix; the last
        // assertion signs in with it and no password.
        NowyUzytkownik(login, "tajne1", "Jan", "Nowak", "A", "T", login + "@DOMENA");
        Call("TestMB");
        Assert.Equal(login, Zaloguj(login, "", "tajne1"));
        // A wrong password yields no row, so Zaloguj returns null.
        Assert.Null(Zaloguj(login, "", "zle"));
        Assert.Equal(login, Zaloguj("", login + "@DOMENA", ""));
    }

    [Fact]
    public void DesktopSessionRegisterEndsTheReplacedSession()
    {
        var uzyt = NowyUzytkownik(Soap.Unique("ses"), "x", "Ewa", "Sesja", "A", "T");
        // Registers a desktop session under a computer name and guid. The returned rows describe
        // the session it replaced.
        Dictionary<string, string>[] Zapisz(string guid) => Rows("ZapiszSprawdzLogowanieUzytkownika", UzytId(uzyt) + $"<uzytkownik>ewa</uzytkownik><nazwaKomp>PC-{guid}</nazwaKomp><guid>{guid}</guid>");
        bool Ubity(string guid) => Bool("CzyUzytkownikUbity", UzytId(uzyt) + $"<guid>{guid}</guid>");

        // No session exists yet, so nothing is replaced.
        Assert.Empty(Zapisz("g1"));
        Assert.True(int.Parse(Call("PoliczZalogowanychUzytkownikow").Value) >= 1);
        // Registering g2 replaces g1, so the returned row carries the old guid g1.
        Assert.Equal("g1", Zapisz("g2").Single()["guid"]);
        // From then on g1 reports as ended while g2 does not.
        Assert.True(Ubity("g1"));
        Assert.False(Ubity("g2"));
        // The blocked list now shows the user on the computer of the newer session.
        Assert.Contains(Rows("ZaladujZablokowanychUzytkownikow"), r => r["uzyt_id"] == uzyt.ToString() && r["nazwa_komp"] == "PC-g2");
        Call("UsunLogowanieUzytkownika", UzytId(uzyt));
        // Removing the user's login entry makes even the current session g2 report as ended.
        Assert.True(Ubity("g2"));
    }

    [Fact]
    public void LoginHistoryOfTheDesktopClientRecordsInAndOut()
    {
        var uzyt = NowyUzytkownik(Soap.Unique("pb"), "x", "Adam", "Log", "A", "T");
        // The returned value is the id of the log entry, which the sign-out call must name.
        var logId = Call("ZapiszZalogowanieDoPB", $"<idUzytk>{uzyt}</idUzytk><Uzytkownik>adam</Uzytkownik><Wersja>7.1</Wersja><NazwaKomp>PC1</NazwaKomp><systemOperacyjny>Win11</systemOperacyjny>").Value;
        Call("ZapiszWylogowanieZPB", $"<log_id>{logId}</log_id>");
        var dzis = DateTime.Today.ToString("yyyy-MM-dd");
        // Using today's date for both bounds finds the entry just written; a single row is
        // expected because the user is new.
        var wpis = Rows("ZwrocListeLogowaniaDoPB", UzytId(uzyt) + $"<data_od>{dzis}</data_od><data_do>{dzis}</data_do>").Single();
        Assert.Equal((logId, "7.1", "Win11"), (wpis["log_id"], wpis["wersja"], wpis["system_operacyjny"]));
        Assert.True(wpis.ContainsKey("data_wylogowania"));
    }

    [Fact]
    public void UserMaintenanceKeepsLoginsUniqueAndCopiesPermissions()
    {
        var login = Soap.Unique("u");
        var uzyt = NowyUzytkownik(login, "stare", "Ola", "Kowal", "S", "T");
        var inny = NowyUzytkownik(Soap.Unique("u"), "x", "Piotr", "Inny", "S", "T");
        // A second save with an existing login is refused with status N and id -1.
        Assert.Equal((N, -1), Zapisz(login, "y", "X"));

        // Changes first and last name through ListaUpdate. Login and password are sent as well,
        // and sprawdzLoginHaslo decides whether they are checked.
        string Aktualizuj(int id, string nowyLogin, string sprawdz) => Call("AktualizujUzytkownika",
            Soap.Array("ListaUpdate", "Ola", "Nowa") + UzytId(id) + $"<login>{nowyLogin}</login><haslo>nowe</haslo><sprawdzLoginHaslo>{sprawdz}</sprawdzLoginHaslo>").Value;
        // With the check off the update succeeds. The later sign-in with the old password shows
        // that the sent login and password were not applied.
        Assert.Equal(T, Aktualizuj(uzyt, "ignorowany", "false"));
        // With the check on, giving another user an existing login is refused.
        Assert.Equal(N, Aktualizuj(inny, login, "true"));
        Assert.Equal("Nowa", Rows("ZwrocUzytkownika", UzytId(uzyt)).Single()["nazwisko"]);
        Assert.Equal(login, Zaloguj(login, "", "stare"));

        Assert.True(Bool("ZmienHasloUzytkownika", UzytId(uzyt) + "<noweHaslo>haslo2</noweHaslo>"));
        Assert.Equal(login, Zaloguj(login, "", "haslo2"));

        // The code is also stored on the user, as the read-back below confirms.
        var kod = Call("GenerujKodKreskowy", $"<uzytId>{uzyt}</uzytId>").Value;
        Assert.Equal(13, kod.Length);
        // Checks the EAN-13 rule: digits weighted 1 and 3 alternately from the first must sum to a
        // multiple of ten. Example: 4006381333931 gives 4+0+0+18+3+24+1+9+3+9+9+9+1 = 90.
        Assert.Equal(0, kod.Select((c, i) => (c - '0') * (i % 2 == 0 ? 1 : 3)).Sum() % 10);
        Assert.Equal(kod, Rows("ZwrocUzytkownika", UzytId(uzyt)).Single()["kod_kreskowy"]);

        int f1 = NowaFilia(Soap.Unique("F")), f2 = NowaFilia(Soap.Unique("F"));
        // The source user gets two rights in f1, and the target gets one in f2 and one in f1, so
        // copied rights can be told apart from existing ones.
        Soap.Sql($"insert into uprawnienie_uzytkownika values ({uzyt}, {f1}, 'FAKTURY'), ({uzyt}, {f1}, 'KASA'), ({inny}, {f2}, 'STARE'), ({inny}, {f1}, 'INNA')");
        Assert.True(Bool("KopiujUprawnienia", $"<uzyt_id_z>{uzyt}</uzyt_id_z><uzyt_id_do>{inny}</uzyt_id_do><filiaIdZ>{f1}</filiaIdZ><filiaIdDo>{f2}</filiaIdDo>"));
        // Copying from f1 to f2 replaced STARE and left INNA in f1 untouched. Rows outside f2 sort
        // first, because false sorts before true, and then by code, giving INNA,FAKTURY,KASA.
        Assert.Equal("INNA,FAKTURY,KASA", Soap.Sql($"select string_agg(kod, ',' order by filia_id = {f2}, kod) from uprawnienie_uzytkownika where uzyt_id = {inny}"));

        Assert.True(Bool("UsunUzytkownika", UzytId(uzyt)));
        // A deleted user can no longer be read.
        Assert.Empty(Rows("ZwrocUzytkownika", UzytId(uzyt)));
    }

    [Fact]
    public void StaffListsFollowRolesAndActivity()
    {
        var prefiks = Soap.Unique("PM");
        // The fourth field is the activity flag, so the warehouse worker is inactive. The flags
        // after the empty Windows login are set the opposite way for the two users, and only the
        // salesperson gets the product manager prefix.
        var handlowiec = NowyUzytkownik(Soap.Unique("h"), "x", "Hanna", "Handel", "P", "T", "", "T", "T", "N", "T", "N", prefiks);
        var magazynier = NowyUzytkownik(Soap.Unique("m"), "x", "Marek", "Mag", "P", "N", "", "N", "N", "T", "N", "T");
        // Lists of this kind return entries as id|first name last name.
        string h = $"{handlowiec}|Hanna Handel", m = $"{magazynier}|Marek Mag";
        Assert.Contains(h, Strings("ZwrocSlownikUzytkownikow"));
        Assert.Contains(Rows("ZwrocSprzedawce"), r => r["uzyt_id"] == handlowiec.ToString());
        // Filtering by the fresh prefix leaves exactly this salesperson.
        Assert.Equal(new[] { h }, Strings("DajProductManagerow", $"<prefiks>{prefiks}</prefiks>"));
        Assert.Contains(h, Strings("ZwrocHandlowcow"));
        // The inactive warehouse worker appears only when inactive staff are requested.
        Assert.DoesNotContain(m, Strings("ZwrocPracownikowMagazynu", "<tylkoAktywni>true</tylkoAktywni>"));
        Assert.Contains(m, Strings("ZwrocPracownikowMagazynu", "<tylkoAktywni>false</tylkoAktywni>"));
        Assert.True(Bool("SprawdzObslugeKontrahetow", UzytId(handlowiec)));
        Assert.False(Bool("SprawdzObslugeKontrahetow", UzytId(magazynier)));
        Assert.True(Bool("SprawdzObslugeArtykulow", UzytId(magazynier)));
        // The type filter takes the code of P. Both users are type P, so the warehouse worker is
        // left out only because he is inactive.
        var typP = Rows("ZwrocUzytkownikow", $"<typ>{(int)'P'}</typ><tylko_aktywni>true</tylko_aktywni>").Select(r => r["uzyt_id"]);
        Assert.Contains(handlowiec.ToString(), typP);
        Assert.DoesNotContain(magazynier.ToString(), typP);
    }

    [Fact]
    public void BranchMaintenanceKeepsShortNamesUniqueAndTracksChildren()
    {
        var skrot = Soap.Unique("C");
        // The last field is the head office flag N. The subsidiary below passes the head office id
        // as its parent.
        var centrala = NowaFilia(skrot, "Centrala", "Długa 1", "00-001", "Warszawa", "5250000000", "N");
        var podrzedna = NowaFilia(Soap.Unique("P"), "Oddział", "Krótka 2", "30-001", "Kraków", "", "N", centrala.ToString());
        // A second branch with the same short name is refused with N.
        Assert.Equal(N, Call("ZapiszFilie", Soap.Array("lista_insert", "Inna") + $"<skrot>{skrot}</skrot>").Value);
        Assert.Equal(T, Call("AktualizujFilie", $"<filia_id>{centrala}</filia_id>" + Soap.Array("lista_update", "Centrala SA") + $"<skrot>{skrot}</skrot>").Value);
        Assert.Contains(Rows("ZwrocWszystkieFilie"), r => r["filia_id"] == centrala.ToString() && r["nazwa"] == "Centrala SA");

        // This method returns JSON text inside the SOAP element, parsed here into an array of
        // child branches.
        var dzieci = JsonDocument.Parse(Call("ZwrocFiliePodrzedne", $"<filiaId>{centrala}</filiaId>").Value).RootElement;
        Assert.Equal(podrzedna, dzieci.EnumerateArray().Single().GetProperty("FiliaId").GetInt32());
        Soap.Sql($"insert into magazyn (filia_id, nazwa) values ({centrala}, 'A'), ({centrala}, 'B')");
        // Exactly two warehouses were inserted for this new branch, so the count is 2.
        Assert.Equal("2", Call("ZwrocIloscMagazynowZFilii", $"<filiaID>{centrala}</filiaID>").Value);

        // Sql returns the new kontr_id as text, which matches the strings in the technical
        // contractor list.
        var kontrahent = Soap.Sql("insert into kontrahent (nazwa) values ('Techniczny') returning kontr_id");
        Call("PrzypiszKontrTechDoFilii", $"<filiaId>{podrzedna}</filiaId><kontrId>{kontrahent}</kontrId>");
        Assert.Contains(kontrahent, Strings("ZwrocKontrahentowTechnicznych"));
        Call("UsunFilie", $"<filia_id>{podrzedna}</filia_id>");
        Assert.DoesNotContain(Rows("ZwrocWszystkieFilie"), r => r["filia_id"] == podrzedna.ToString());
    }

    [Fact]
    public void UserBranchAssignmentMarksTheDefault()
    {
        int uzyt = NowyUzytkownik(Soap.Unique("f"), "x"), f1 = NowaFilia(Soap.Unique("F")), f2 = NowaFilia(Soap.Unique("F"));
        // Sends the assigned branch ids plus the default branch id, and returns the service's
        // true/false.
        bool Zapisz(object domyslna, params object[] lista) => Bool("ZapiszFilieDlaUzytkownika", Soap.Array("lista", lista) + UzytId(uzyt) + $"<domyslna_id>{domyslna}</domyslna_id>");
        IEnumerable<string> Filie(string admin) => Rows("ZwrocFilieDlaUzytkownika", UzytId(uzyt) + $"<admin>{admin}</admin>").Select(r => r["filia_id"] + "|" + r["domyslna"]);
        Assert.True(Zapisz(f2, f1, f2));
        // f2 was chosen as default, so only it is marked T.
        Assert.Equal(new[] { $"{f1}|N", $"{f2}|T" }, Filie("false"));
        // Saving again with only f1 replaces the previous assignment.
        Assert.True(Zapisz(f1, f1));
        // An unknown branch id -1 makes the call fail, and the next check shows that nothing from
        // that call was stored.
        Assert.ThrowsAny<Exception>(() => Zapisz(f2, f2, -1));
        Assert.Equal(new[] { $"{f1}|T" }, Filie("false"));
        // With admin true, every branch in the table is returned, assigned or not.
        Assert.Equal(Soap.Sql("select count(*) from filia"), Filie("true").Count().ToString());
    }

    [Fact]
    public void CompanyAndSystemInfoComeFromTheHeadOfficeAndSettings()
    {
        // Ensures at least one head office (flag T) exists. The service reports the one with the
        // lowest id, which may belong to another test.
        NowaFilia(Soap.Unique("HQ"), "Firma Sp. z o.o.", "Główna 1", "00-950", "Warszawa", "1234563218", "T");
        var dane = Call("ZwrocDaneOPodmiocie");
        Assert.Equal(Soap.Sql("select min(filia_id) from filia where centrala = 'T'"), dane.Element(XName.Get("FiliaId", Ns)).Value);
        Assert.Equal("T", dane.Element(XName.Get("Centrala", Ns)).Value);
        Assert.Equal(Soap.Sql("select wartosc from ustawienia where nazwa = 'wersja_bazy'"), Call("ZwrocWersjeBazyDanych").Value);
        Assert.Equal(Soap.Sql("select wartosc from ustawienia where nazwa = 'ksef_link'"), Call("GetKSeFLink").Value);
    }
}

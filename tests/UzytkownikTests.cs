using System;
using System.Linq;
using System.Text.Json;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class UzytkownikTests
{
    const string Ns = "http://selrotro.example/";

    static System.Xml.Linq.XElement Call(string method, string body = "") => Soap.Call("WSUzytkownik", Ns, method, body);

    /// <summary>Creates a user with the given fields (imie, nazwisko, typ, aktywny, win_login, roles…) and returns its id.</summary>
    static int NowyUzytkownik(string login, string haslo, params object[] pola)
    {
        var odpowiedz = Soap.Respond("WSUzytkownik", Ns, "ZapiszUzytkownika", Soap.Array("ListaInsert", pola) + $"<login>{login}</login><haslo>{haslo}</haslo>");
        Assert.Equal(((int)'T').ToString(), odpowiedz.Element(System.Xml.Linq.XName.Get("ZapiszUzytkownikaResult", Ns)).Value);
        return int.Parse(odpowiedz.Element(System.Xml.Linq.XName.Get("uzyt_id", Ns)).Value);
    }

    static string Zaloguj(string login, string winLogin, string haslo) =>
        Soap.Rows(Call("ZwrocDaneUzytkownika", $"<login>{login}</login><winLogin>{winLogin}</winLogin><haslo>{haslo}</haslo>")).SingleOrDefault()?["login"];

    static int NowaFilia(string skrot, params object[] pola)
    {
        Assert.Equal(((int)'T').ToString(), Call("ZapiszFilie", Soap.Array("lista_insert", pola) + $"<skrot>{skrot}</skrot>").Value);
        return int.Parse(Soap.Sql($"select filia_id from filia where skrot = '{skrot}'"));
    }

    [Fact]
    public void SignInChecksPasswordOrWindowsLogin()
    {
        var login = Soap.Unique("jan");
        NowyUzytkownik(login, "tajne1", "Jan", "Nowak", "A", "T", login + "@DOMENA");
        Call("TestMB");
        Assert.Equal(login, Zaloguj(login, "", "tajne1"));
        Assert.Null(Zaloguj(login, "", "zle"));
        Assert.Equal(login, Zaloguj("", login + "@DOMENA", ""));
    }

    [Fact]
    public void DesktopSessionRegisterEndsTheReplacedSession()
    {
        var uzyt = NowyUzytkownik(Soap.Unique("ses"), "x", "Ewa", "Sesja", "A", "T");
        string Zapisz(string guid) => $"<uzyt_id>{uzyt}</uzyt_id><uzytkownik>ewa</uzytkownik><nazwaKomp>PC-{guid}</nazwaKomp><guid>{guid}</guid>";
        bool Ubity(string guid) => bool.Parse(Call("CzyUzytkownikUbity", $"<uzyt_id>{uzyt}</uzyt_id><guid>{guid}</guid>").Value);

        Assert.Empty(Soap.Rows(Call("ZapiszSprawdzLogowanieUzytkownika", Zapisz("g1"))));
        Assert.True(int.Parse(Call("PoliczZalogowanychUzytkownikow").Value) >= 1);
        Assert.Equal("g1", Soap.Rows(Call("ZapiszSprawdzLogowanieUzytkownika", Zapisz("g2"))).Single()["guid"]);
        Assert.True(Ubity("g1"));
        Assert.False(Ubity("g2"));
        Assert.Contains(Soap.Rows(Call("ZaladujZablokowanychUzytkownikow")), r => r["uzyt_id"] == uzyt.ToString() && r["nazwa_komp"] == "PC-g2");
        Call("UsunLogowanieUzytkownika", $"<uzyt_id>{uzyt}</uzyt_id>");
        Assert.True(Ubity("g2"));
    }

    [Fact]
    public void LoginHistoryOfTheDesktopClientRecordsInAndOut()
    {
        var uzyt = NowyUzytkownik(Soap.Unique("pb"), "x", "Adam", "Log", "A", "T");
        var logId = Call("ZapiszZalogowanieDoPB", $"<idUzytk>{uzyt}</idUzytk><Uzytkownik>adam</Uzytkownik><Wersja>7.1</Wersja><NazwaKomp>PC1</NazwaKomp><systemOperacyjny>Win11</systemOperacyjny>").Value;
        Call("ZapiszWylogowanieZPB", $"<log_id>{logId}</log_id>");
        var dzis = DateTime.Today.ToString("yyyy-MM-dd");
        var wpis = Soap.Rows(Call("ZwrocListeLogowaniaDoPB", $"<uzyt_id>{uzyt}</uzyt_id><data_od>{dzis}</data_od><data_do>{dzis}</data_do>")).Single();
        Assert.Equal((logId, "7.1", "Win11"), (wpis["log_id"], wpis["wersja"], wpis["system_operacyjny"]));
        Assert.True(wpis.ContainsKey("data_wylogowania"));
        Assert.Empty(Soap.Rows(Call("ZwrocListeLogowaniaDoPB", $"<uzyt_id>{uzyt}</uzyt_id><data_od>2000-01-01</data_od><data_do>2000-01-02</data_do>")));
    }

    [Fact]
    public void UserMaintenanceKeepsLoginsUniqueAndPasswordsCheckable()
    {
        var login = Soap.Unique("u");
        var uzyt = NowyUzytkownik(login, "stare", "Ola", "Kowal", "S", "T");
        var inny = NowyUzytkownik(Soap.Unique("u"), "x", "Piotr", "Inny", "S", "T");
        var duplikat = Soap.Respond("WSUzytkownik", Ns, "ZapiszUzytkownika", Soap.Array("ListaInsert", "X") + $"<login>{login}</login><haslo>y</haslo>");
        Assert.Equal(((int)'N').ToString(), duplikat.Elements().First().Value);
        Assert.Equal("-1", duplikat.Elements().Last().Value);

        string Aktualizuj(int id, string nowyLogin, bool sprawdz) => Call("AktualizujUzytkownika",
            Soap.Array("ListaUpdate", "Ola", "Nowa") + $"<uzyt_id>{id}</uzyt_id><login>{nowyLogin}</login><haslo>nowe</haslo><sprawdzLoginHaslo>{sprawdz.ToString().ToLower()}</sprawdzLoginHaslo>").Value;
        Assert.Equal(((int)'T').ToString(), Aktualizuj(uzyt, "ignorowany", false));
        Assert.Equal(((int)'N').ToString(), Aktualizuj(inny, login, true));
        Assert.Equal("Nowa", Soap.Rows(Call("ZwrocUzytkownika", $"<uzyt_id>{uzyt}</uzyt_id>")).Single()["nazwisko"]);
        Assert.Equal(login, Zaloguj(login, "", "stare"));

        Assert.True(bool.Parse(Call("ZmienHasloUzytkownika", $"<uzyt_id>{uzyt}</uzyt_id><noweHaslo>haslo2</noweHaslo>").Value));
        Assert.Null(Zaloguj(login, "", "stare"));
        Assert.Equal(login, Zaloguj(login, "", "haslo2"));

        var kod = Call("GenerujKodKreskowy", $"<uzytId>{uzyt}</uzytId>").Value;
        Assert.Equal(13, kod.Length);
        Assert.Equal(0, kod.Select((c, i) => (c - '0') * (i % 2 == 0 ? 1 : 3)).Sum() % 10);
        Assert.Equal(kod, Soap.Rows(Call("ZwrocUzytkownika", $"<uzyt_id>{uzyt}</uzyt_id>")).Single()["kod_kreskowy"]);

        Assert.True(bool.Parse(Call("UsunUzytkownika", $"<uzyt_id>{uzyt}</uzyt_id>").Value));
        Assert.False(bool.Parse(Call("UsunUzytkownika", $"<uzyt_id>{uzyt}</uzyt_id>").Value));
        Assert.Empty(Soap.Rows(Call("ZwrocUzytkownika", $"<uzyt_id>{uzyt}</uzyt_id>")));
    }

    [Fact]
    public void CopyingPermissionsReplacesTheTargetBranchSet()
    {
        var z = NowyUzytkownik(Soap.Unique("z"), "x", "Z", "Z");
        var @do = NowyUzytkownik(Soap.Unique("do"), "x", "D", "D");
        var f1 = NowaFilia(Soap.Unique("F"));
        var f2 = NowaFilia(Soap.Unique("F"));
        Soap.Sql($"insert into uprawnienie_uzytkownika values ({z}, {f1}, 'FAKTURY'), ({z}, {f1}, 'KASA'), ({@do}, {f2}, 'STARE'), ({@do}, {f1}, 'INNA')");
        Assert.True(bool.Parse(Call("KopiujUprawnienia", $"<uzyt_id_z>{z}</uzyt_id_z><uzyt_id_do>{@do}</uzyt_id_do><filiaIdZ>{f1}</filiaIdZ><filiaIdDo>{f2}</filiaIdDo>").Value));
        Assert.Equal("FAKTURY,KASA", Soap.Sql($"select string_agg(kod, ',' order by kod) from uprawnienie_uzytkownika where uzyt_id = {@do} and filia_id = {f2}"));
        Assert.Equal("INNA", Soap.Sql($"select string_agg(kod, ',') from uprawnienie_uzytkownika where uzyt_id = {@do} and filia_id = {f1}"));
    }

    [Fact]
    public void StaffListsFollowRolesAndActivity()
    {
        var prefiks = Soap.Unique("PM");
        var handlowiec = NowyUzytkownik(Soap.Unique("h"), "x", "Hanna", "Handel", "P", "T", "", "T", "T", "N", "T", "N", prefiks);
        var magazynier = NowyUzytkownik(Soap.Unique("m"), "x", "Marek", "Mag", "P", "N", "", "N", "N", "T", "N", "T");
        Assert.Contains($"{handlowiec}|Hanna Handel", Soap.Strings(Call("ZwrocSlownikUzytkownikow")));
        Assert.Contains(Soap.Rows(Call("ZwrocSprzedawce")), r => r["uzyt_id"] == handlowiec.ToString());
        Assert.Equal(new[] { $"{handlowiec}|Hanna Handel" }, Soap.Strings(Call("DajProductManagerow", $"<prefiks>{prefiks}</prefiks>")));
        Assert.Contains($"{handlowiec}|Hanna Handel", Soap.Strings(Call("ZwrocHandlowcow")));
        Assert.DoesNotContain($"{magazynier}|Marek Mag", Soap.Strings(Call("ZwrocPracownikowMagazynu", "<tylkoAktywni>true</tylkoAktywni>")));
        Assert.Contains($"{magazynier}|Marek Mag", Soap.Strings(Call("ZwrocPracownikowMagazynu", "<tylkoAktywni>false</tylkoAktywni>")));
        Assert.True(bool.Parse(Call("SprawdzObslugeKontrahetow", $"<uzyt_id>{handlowiec}</uzyt_id>").Value));
        Assert.False(bool.Parse(Call("SprawdzObslugeKontrahetow", $"<uzyt_id>{magazynier}</uzyt_id>").Value));
        Assert.True(bool.Parse(Call("SprawdzObslugeArtykulow", $"<uzyt_id>{magazynier}</uzyt_id>").Value));
        var typP = Soap.Rows(Call("ZwrocUzytkownikow", $"<typ>{(int)'P'}</typ><tylko_aktywni>true</tylko_aktywni>"));
        Assert.Contains(typP, r => r["uzyt_id"] == handlowiec.ToString());
        Assert.DoesNotContain(typP, r => r["uzyt_id"] == magazynier.ToString());
    }

    [Fact]
    public void BranchMaintenanceKeepsShortNamesUniqueAndTracksChildren()
    {
        var skrot = Soap.Unique("C");
        var centrala = NowaFilia(skrot, "Centrala", "Długa 1", "00-001", "Warszawa", "5250000000", "N");
        var podrzedna = NowaFilia(Soap.Unique("P"), "Oddział", "Krótka 2", "30-001", "Kraków", "", "N", centrala.ToString());
        Assert.Equal(((int)'N').ToString(), Call("ZapiszFilie", Soap.Array("lista_insert", "Inna") + $"<skrot>{skrot}</skrot>").Value);
        Assert.Equal(((int)'T').ToString(), Call("AktualizujFilie", $"<filia_id>{centrala}</filia_id>" + Soap.Array("lista_update", "Centrala SA") + $"<skrot>{skrot}</skrot>").Value);
        Assert.Contains(Soap.Rows(Call("ZwrocWszystkieFilie")), r => r["filia_id"] == centrala.ToString() && r["nazwa"] == "Centrala SA");

        var dzieci = JsonDocument.Parse(Call("ZwrocFiliePodrzedne", $"<filiaId>{centrala}</filiaId>").Value).RootElement;
        Assert.Equal(podrzedna, dzieci.EnumerateArray().Single().GetProperty("FiliaId").GetInt32());

        Soap.Sql($"insert into magazyn (filia_id, nazwa) values ({centrala}, 'A'), ({centrala}, 'B')");
        Assert.Equal("2", Call("ZwrocIloscMagazynowZFilii", $"<filiaID>{centrala}</filiaID>").Value);

        var kontrahent = int.Parse(Soap.Sql("insert into kontrahent (nazwa) values ('Techniczny') returning kontr_id"));
        Call("PrzypiszKontrTechDoFilii", $"<filiaId>{podrzedna}</filiaId><kontrId>{kontrahent}</kontrId>");
        Assert.Contains(kontrahent.ToString(), Soap.Strings(Call("ZwrocKontrahentowTechnicznych")));

        Call("UsunFilie", $"<filia_id>{podrzedna}</filia_id>");
        Assert.DoesNotContain(Soap.Rows(Call("ZwrocWszystkieFilie")), r => r["filia_id"] == podrzedna.ToString());
    }

    [Fact]
    public void UserBranchAssignmentMarksTheDefault()
    {
        var uzyt = NowyUzytkownik(Soap.Unique("f"), "x", "F", "F");
        var f1 = NowaFilia(Soap.Unique("F"));
        var f2 = NowaFilia(Soap.Unique("F"));
        Assert.True(bool.Parse(Call("ZapiszFilieDlaUzytkownika", Soap.Array("lista", f1, f2) + $"<uzyt_id>{uzyt}</uzyt_id><domyslna_id>{f2}</domyslna_id>").Value));
        var filie = Soap.Rows(Call("ZwrocFilieDlaUzytkownika", $"<uzyt_id>{uzyt}</uzyt_id><admin>false</admin>"));
        Assert.Equal(new[] { (f1.ToString(), "N"), (f2.ToString(), "T") }, filie.Select(r => (r["filia_id"], r["domyslna"])));
        Assert.True(bool.Parse(Call("ZapiszFilieDlaUzytkownika", Soap.Array("lista", f1) + $"<uzyt_id>{uzyt}</uzyt_id><domyslna_id>{f1}</domyslna_id>").Value));
        Assert.Single(Soap.Rows(Call("ZwrocFilieDlaUzytkownika", $"<uzyt_id>{uzyt}</uzyt_id><admin>false</admin>")));
        Assert.ThrowsAny<Exception>(() => Call("ZapiszFilieDlaUzytkownika", Soap.Array("lista", f2, -1) + $"<uzyt_id>{uzyt}</uzyt_id><domyslna_id>{f2}</domyslna_id>"));
        Assert.Equal(f1.ToString(), Soap.Rows(Call("ZwrocFilieDlaUzytkownika", $"<uzyt_id>{uzyt}</uzyt_id><admin>false</admin>")).Single()["filia_id"]);
        Assert.Equal(Soap.Sql("select count(*) from filia"), Soap.Rows(Call("ZwrocFilieDlaUzytkownika", $"<uzyt_id>{uzyt}</uzyt_id><admin>true</admin>")).Length.ToString());
    }

    [Fact]
    public void CompanyAndSystemInfoComeFromTheHeadOfficeAndSettings()
    {
        NowaFilia(Soap.Unique("HQ"), "Firma Sp. z o.o.", "Główna 1", "00-950", "Warszawa", "1234563218", "T");
        var dane = Call("ZwrocDaneOPodmiocie");
        Assert.Equal(Soap.Sql("select min(filia_id) from filia where centrala = 'T'"), dane.Element(System.Xml.Linq.XName.Get("FiliaId", Ns)).Value);
        Assert.Equal("T", dane.Element(System.Xml.Linq.XName.Get("Centrala", Ns)).Value);
        Assert.Equal(Soap.Sql("select wartosc from ustawienia where nazwa = 'wersja_bazy'"), Call("ZwrocWersjeBazyDanych").Value);
        Assert.Equal(Soap.Sql("select wartosc from ustawienia where nazwa = 'ksef_link'"), Call("GetKSeFLink").Value);
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class KontrahentTests
{
    const string Ns = "http://partswholesale.example/";
    const int Nazwa = 1, Miejscowosc = 5, Kod = 6, Panstwo = 7, Nip = 8, Fiks = 13, Motonet = 14, Aktywny = 15, Rodzaj = 19, Obsluga = 22, Blokada = 26, Mpf = 27;
    static readonly string T = ((int)'T').ToString(), N = ((int)'N').ToString();

    static XElement Call(string method, string body = "") => Soap.Call("WSKontrahent", Ns, method, body);
    static string Value(string method, string body = "") => Call(method, body).Value;

    static string Pola(string tag, params (int pole, string wartosc)[] pola) =>
        $"<{tag}>{string.Concat(pola.Select(p => $"<{tag}Item><FieldId>{p.pole}</FieldId><Value>{p.wartosc}</Value></{tag}Item>"))}</{tag}>";

    static string Wstaw(params (int pole, string wartosc)[] pola) =>
        Pola("values", pola).Replace("valuesItem", "ContractorInsertParameterDto");

    /// <summary>Saves a contractor through ZapiszKontrahenta and returns (status, id).</summary>
    static (string status, int id) Zapisz(string skrot, string rabaty = "", params (int pole, string wartosc)[] pola)
    {
        var odpowiedz = Soap.Respond("WSKontrahent", Ns, "ZapiszKontrahenta", Wstaw(pola) + $"<skrot>{skrot}</skrot><rabaty>{rabaty}</rabaty><uzytid>0</uzytid>" +
            "<odbiorca><Nazwa>Odbiorca</Nazwa><Ulica>Polna 1</Ulica><KodPocztowy>00-001</KodPocztowy><Miejscowosc>Radom</Miejscowosc><Panstwo>PL</Panstwo></odbiorca>");
        return (odpowiedz.Elements().First().Value, int.Parse(odpowiedz.Elements().Last().Value));
    }

    static int Nowy(string skrot, params (int pole, string wartosc)[] pola)
    {
        var (status, id) = Zapisz(skrot, "", pola);
        Assert.Equal(T, status);
        return id;
    }

    static string Aktualizuj(int id, string skrot, string staryskrot, bool sprawdzaj, string fHist, params (int pole, string wartosc)[] pola) =>
        Value("AktualizujKontrahenta", $"<kontr_id>{id}</kontr_id>" + Pola("lista_update", pola).Replace("lista_updateItem", "ContractorUpdateParameterDto") +
            $"<skrot>{skrot}</skrot><stary_skrot>{staryskrot}</stary_skrot><sprawdzaj_skrot>{sprawdzaj.ToString().ToLower()}</sprawdzaj_skrot><record_update>0</record_update><uzyt_id>0</uzyt_id><f_hist>{fHist}</f_hist>");

    [Fact]
    public void ListsPageThroughContractorsBySortColumnAndFilter()
    {
        var p = Soap.Unique("L");
        var ids = new[] { "C", "A", "B" }.Select(s => Nowy(p + s, (Nazwa, "Lista " + p), (Miejscowosc, "Gdynia"), (Obsluga, "2"))).ToArray();
        var dostawca = Nowy(p + "D", (Nazwa, "Dostawca " + p), (Rodzaj, "D"), (Panstwo, "DE"), (Aktywny, "N"));
        string[] Strona(string wartosc, int id, bool dolGora, bool ostatnia) => Soap.Strings(Call("ZaladujKontrahentowStrona",
            $"<sort>skrot</sort><wartosc_sortu>{wartosc}</wartosc_sortu><kontr_id>{id}</kontr_id><ile>2</ile><dol_gora>{dolGora.ToString().ToLower()}</dol_gora><aktywni_wszyscy>true</aktywni_wszyscy>" +
            $"<typ>1</typ><nr_obslugi>2</nr_obslugi><ostatnia>{ostatnia.ToString().ToLower()}</ostatnia><filtr>{p}</filtr><searchCriteria><Miejscowosc>gdynia</Miejscowosc></searchCriteria>"))
            .Select(w => w.Split('|')[1]).ToArray();
        Assert.Equal(new[] { p + "A", p + "B" }, Strona("", 0, true, false));
        Assert.Equal(new[] { p + "C" }, Strona(p + "B", ids[2], true, false));
        Assert.Equal(new[] { p + "A" }, Strona(p + "B", ids[2], false, false));
        Assert.Equal(new[] { p + "B", p + "C" }, Strona("", 0, true, true));

        Assert.Equal(3, Soap.Rows(Call("ZaladujWszystkichKontrahentow", "<tylko_aktywni>true</tylko_aktywni><nr_obslugi>2</nr_obslugi>")).Count(r => r["skrot"].StartsWith(p)));
        Assert.Equal(3, Soap.Rows(Call("ZaladujNazwyWszystkichKontrahentow", "<nr_obslugi>2</nr_obslugi>")).Count(r => r["nazwa"] == "Lista " + p));
        Assert.Equal(4, Soap.Strings(Call("DajListeKontrahentow", $"<prefiks>{p}</prefiks>")).Length);
        Assert.Contains(Soap.Rows(Call("ZaladujKontrahentowRodzajKraj", "<rodzaj>D</rodzaj>")), r => r["kontr_id"] == dostawca.ToString());
        Assert.Contains(Soap.Rows(Call("ZwrocDostawcow", "<tylko_zagraniczni>true</tylko_zagraniczni>")), r => r["kontr_id"] == dostawca.ToString());
        Assert.Contains(dostawca.ToString(), Soap.Strings(Call("ZwrocListeKontr_id")));
        var eksport = Soap.Rows(Call("EksportKontrahentow", "<aktywni_wszyscy>true</aktywni_wszyscy><nr_obslugi>2</nr_obslugi><admin>false</admin>"));
        Assert.Equal(ids.OrderBy(i => i).Select(i => i.ToString()), eksport.Where(r => r["KONTR_SKROT"].StartsWith(p)).Select(r => r["KONTR_KONTR_ID"]));
    }

    [Fact]
    public void SingleContractorReadsItsFieldsAndRecipient()
    {
        var skrot = Soap.Unique("S");
        var id = Nowy(skrot, (Nazwa, "Jeden"), (Panstwo, "CZ"), (Nip, "123-456-32-18"));
        Assert.Equal("Jeden", Soap.Rows(Call("ZaladujKontrahenta", $"<kontr_id>{id}</kontr_id>")).Single()["nazwa"]);
        Assert.Equal(id.ToString(), Soap.Rows(Call("ZaladujKontrahentaPoSkrot", $"<skrot>{skrot}</skrot>")).Single()["kontr_id"]);
        Assert.Equal("CZ", Value("ZwrocKontrahentKraj", $"<kontr_id>{id}</kontr_id>"));
        Assert.Equal("123-456-32-18", Value("ZwrocKontrahentNIP", $"<kontr_id>{id}</kontr_id>"));
        Assert.Equal("T", Value("ZwrocKontrahentAktywny", $"<kontr_id>{id}</kontr_id>"));
        Assert.Equal("", Value("ZwrocKontrahentAktywny", "<kontr_id>-5</kontr_id>"));
        Assert.Equal("Radom", Call("ZwrocDaneOdbiorcy", $"<kontrId>{id}</kontrId>").Element(XName.Get("Miejscowosc", Ns)).Value);
    }

    [Fact]
    public void CreateUpdateCopyAndDeleteKeepShortNamesUniqueAndWriteHistory()
    {
        var skrot = Soap.Unique("K");
        var (status, id) = Zapisz(skrot, "<string>1|5|0</string>", (Nazwa, "Stara"));
        Assert.Equal(T, status);
        Assert.Equal((N, -1), Zapisz(skrot, "", (Nazwa, "Duplikat")));
        var inny = Nowy(Soap.Unique("K"));

        Assert.Equal(T, Aktualizuj(id, skrot, skrot, true, "T", (Nazwa, "Nowa"), (Miejscowosc, "Lublin")));
        Assert.Equal(N, Aktualizuj(inny, skrot, "x", true, "T", (Nazwa, "Zajety")));
        Assert.Equal("Nowa", Soap.Rows(Call("ZaladujKontrahenta", $"<kontr_id>{id}</kontr_id>")).Single()["nazwa"]);
        var historia = Soap.Strings(Call("DajHistorieKontrahenta", $"<iKontr_id>{id}</iKontr_id>"));
        Assert.Contains(historia, h => h.EndsWith("|nazwa|Stara|Nowa"));
        Assert.Contains(historia, h => h.EndsWith("|miejscowosc||Lublin"));

        var kopia = int.Parse(Value("KopiujKontrahenta", $"<kontr_id>{id}</kontr_id><uzyt_id>0</uzyt_id>"));
        Assert.Equal("Nowa", Soap.Rows(Call("ZaladujKontrahenta", $"<kontr_id>{kopia}</kontr_id>")).Single()["nazwa"]);
        Assert.Equal(new[] { "5,00" }, Soap.Strings(Call("ZwrocRabatyKontrahenta", $"<kontr_id>{kopia}</kontr_id><baza>3</baza><zerowac_ujemne>false</zerowac_ujemne>")));
        Assert.Equal("-1", Value("KopiujKontrahenta", "<kontr_id>-7</kontr_id><uzyt_id>0</uzyt_id>"));

        Assert.False(bool.Parse(Value("SprawdzCzyIstniejaDokumentyKontrahenta", $"<kontr_id>{id}</kontr_id>")));
        Soap.Sql($"insert into dokument (kontr_id, nr_dokumentu) values ({id}, 'FA/1')");
        Assert.True(bool.Parse(Value("SprawdzCzyIstniejaDokumentyKontrahenta", $"<kontr_id>{id}</kontr_id>")));
        Assert.True(bool.Parse(Value("UsunKontrahenta", $"<kontr_id>{kopia}</kontr_id>")));
        Assert.False(bool.Parse(Value("UsunKontrahenta", $"<kontr_id>{kopia}</kontr_id>")));
    }

    [Fact]
    public void IdentifierChecksCompareDigitsAndNumberSequences()
    {
        var nip = "9" + Random.Shared.NextInt64(100000000, 999999999);
        var fiks = Value("GetFreeFiks");
        var a = Nowy(Soap.Unique("I"), (Nip, nip[..3] + "-" + nip[3..]), (Fiks, fiks));
        var b = Nowy(Soap.Unique("I"), (Nip, nip), (Aktywny, "N"), (Mpf, a.ToString()));
        Assert.Equal(new[] { a, b }.Select(i => i.ToString()), Soap.Rows(Call("SprawdzNIP", $"<nip>{nip}</nip>")).Select(r => r["kontr_id"]));
        Assert.Equal(new[] { a.ToString() }, Soap.Strings(Call("GetContractorsIdByNip", $"<nip>{nip}</nip><active>true</active>")));
        Assert.Equal(a.ToString(), Soap.Rows(Call("SprawdzFiks", $"<fiks>{fiks}</fiks>")).Single()["kontr_id"]);
        Assert.Equal(int.Parse(fiks) + 1, int.Parse(Value("GetFreeFiks")));

        var motonet = Value("WyznaczNrMotonet");
        Assert.True(bool.Parse(Value("SprawdzNumerMotonet", $"<motonet>{motonet}</motonet>")));
        Assert.False(bool.Parse(Value("SprawdzNumerMotonet", "<motonet>12a45</motonet>")));
        Nowy(Soap.Unique("I"), (Motonet, motonet));
        Assert.Equal((int.Parse(motonet) + 1).ToString("D6"), Value("WyznaczNrMotonet"));

        Soap.Sql($"update kontrahent set kontr_mpf = case when kontr_id <> {a} then {a} end");
        Assert.Equal(a.ToString(), Value("ZwrocKontrahentaMpf"));
        Assert.Contains(Soap.Rows(Call("SprawdzKontrahentaMPF")), r => r["kontr_id"] == a.ToString() && r["odsylajacych"] == Soap.Sql("select count(*) - 1 from kontrahent"));
    }

    [Fact]
    public void CentralAndSubContractorsShareFiks()
    {
        var p = Soap.Unique("B");
        var fiks = Value("GetFreeFiks");
        var centrala = Nowy(p + "0", (Fiks, fiks), (Nip, "0012345678"));
        var filie = new[] { Nowy(p + "1"), Nowy(p + "2") };
        foreach (var f in filie)
            Assert.True(bool.Parse(Value("AddSubContrahent", $"<contrahentId>{centrala}</contrahentId><subContrahentId>{f}</subContrahentId>")));
        Assert.Equal(filie.Select(f => f.ToString()), Soap.Strings(Call("GetSubContrahents", $"<contrahentId>{centrala}</contrahentId>")));
        Assert.Equal(centrala.ToString(), Value("GetCentral", $"<kontr_id>{filie[0]}</kontr_id>"));
        Assert.Equal("-1", Value("GetCentral", "<kontr_id>-3</kontr_id>"));
        Assert.Equal(filie.Select(f => f.ToString()), Soap.Strings(Call("UpdateSubContrahentsFiks", Soap.Array("ids", filie.Cast<object>().ToArray()).Replace("string>", "int>") + $"<newFiks>{fiks}</newFiks>")));
        Assert.Equal(new[] { centrala, filie[0], filie[1] }.Select(i => i.ToString()), Soap.Strings(Call("ZwrocFilieKontrahentaFIKS", $"<kontr_id>{fiks}</kontr_id>")));
        Assert.Equal(new[] { centrala.ToString() }, Soap.Strings(Call("ZwrocFilieKontrahentaNIP", "<kontr_id>12345678</kontr_id>")).Where(i => int.Parse(i) >= centrala));
        Assert.Equal(centrala.ToString(), Value("ZwrocKontrahentaGlownaFilia", $"<fiks>{fiks}</fiks>"));
        Soap.Sql($"insert into dokument (kontr_id) values ({filie[1]})");
        var wszystkie = Call("ZwrocWszystkieFilie", $"<value>{p}</value>").Elements().ToArray();
        Assert.Equal(new[] { "false", "false", "true" }, wszystkie.Select(f => f.Element(XName.Get("MaDokumenty", Ns)).Value));
        Assert.True(bool.Parse(Value("DeleteSubContrahent", $"<subContrahent>{filie[0]}</subContrahent>")));
        Assert.False(bool.Parse(Value("DeleteSubContrahent", $"<subContrahent>{filie[0]}</subContrahent>")));
        Assert.True(bool.Parse(Value("DeleteSubContrahents", $"<centralId>{centrala}</centralId>")));
        Assert.Empty(Soap.Strings(Call("GetSubContrahents", $"<contrahentId>{centrala}</contrahentId>")));
    }

    [Fact]
    public void HistoryGivesTheStateOfADayAndCanBeTrimmed()
    {
        var skrot = Soap.Unique("H");
        var id = Nowy(skrot, (Nazwa, "Pierwsza"), (Miejscowosc, "Opole"));
        Assert.Equal(T, Aktualizuj(id, skrot, skrot, false, "T", (Nazwa, "Druga")));
        Assert.Equal(T, Aktualizuj(id, skrot, skrot, false, "N", (Miejscowosc, "Nysa")));
        Soap.Sql($"update kontrahent_hist set data = now() - interval '10 days' where kontr_id = {id} and wartosc_stara is null");
        Soap.Sql($"update kontrahent_hist set data = now() - interval '2 days' where kontr_id = {id} and wartosc_stara is not null");
        string Dnia(int dni, string kolumna) => Soap.Rows(Call("ZaladujDaneHistKontr", $"<kontr_id>{id}</kontr_id><data>{DateTime.Today.AddDays(-dni):yyyy-MM-dd}</data>")).Single().GetValueOrDefault(kolumna);
        Assert.Equal("Pierwsza", Dnia(5, "nazwa"));
        Assert.Equal("Nysa", Dnia(5, "miejscowosc"));
        Assert.Equal("Druga", Dnia(1, "nazwa"));
        Assert.Null(Dnia(20, "nazwa"));
        Assert.True(bool.Parse(Value("UsunZHistoriiKontrahenta", $"<iKontr_id>{id}</iKontr_id><iDataDo>{DateTime.Today.AddDays(-5):yyyy-MM-dd}</iDataDo>")));
        Assert.Equal(new[] { "nazwa|Pierwsza|Druga" }, Soap.Strings(Call("DajHistorieKontrahenta", $"<iKontr_id>{id}</iKontr_id>")).Select(h => string.Join("|", h.Split('|')[2..])));
    }

    [Fact]
    public void EditLockBelongsToOneUserUntilReleased()
    {
        var k = Nowy(Soap.Unique("E"));
        var login = Soap.Unique("lock");
        var u1 = int.Parse(Soap.Sql($"insert into uzytkownik (login, imie, nazwisko) values ('{login}', 'Ala', 'Blok') returning uzyt_id"));
        string Zablokuj(int u) => Value("ZablokujKontrahentaDoEdycji", $"<kontr_id>{k}</kontr_id><uzyt_id>{u}</uzyt_id>");
        string Sprawdz() => Value("SprawdzBlokadeKontrahentaDoEdycji", $"<kontr_id>{k}</kontr_id>");
        Assert.Equal("", Sprawdz());
        Assert.Equal("", Zablokuj(u1));
        Assert.Equal("", Zablokuj(u1));
        Assert.Equal($"{login} (Ala Blok)", Zablokuj(u1 + 100000));
        Assert.Equal($"{login} (Ala Blok)", Sprawdz());
        Assert.Contains(Soap.Rows(Call("ZaladujZablokowanychKontrahentow")), r => r["kontr_id"] == k.ToString() && r["login"] == login);
        Call("ZwolnijKontrahentaDoEdycji", $"<kontr_id>{k}</kontr_id>");
        Assert.Equal("", Sprawdz());
        Zablokuj(u1);
        Call("OdblokujKontrahenta", $"<kontr_id>{k}</kontr_id>");
        Assert.Equal("", Sprawdz());
    }

    [Fact]
    public void DiscountsAreSavedPerBaseWithSafetyAndMargins()
    {
        var k = Nowy(Soap.Unique("R"));
        string Rabaty(int typ, bool zeruj) => string.Join(";", Soap.Strings(Call("ZwrocRabatyKontrahenta", $"<kontr_id>{k}</kontr_id><baza>{typ}</baza><zerowac_ujemne>{zeruj.ToString().ToLower()}</zerowac_ujemne>")));
        Assert.True(bool.Parse(Value("ZapiszRabatyKontrahenta", $"<kontr_id>{k}</kontr_id><rabaty><string>1|5,5|2</string><string>2|-3|0</string></rabaty>" +
            "<brak_bezpiecznika><int>2</int></brak_bezpiecznika><min_marza><string>1|10</string></min_marza>")));
        Assert.Equal("5,50;-3,00", Rabaty(3, false));
        Assert.Equal("5,50;0,00", Rabaty(3, true));
        Assert.Equal("Części silnikowe;Hamulce", Rabaty(1, false));
        Assert.Equal("2;0", Rabaty(12, false));
        Assert.Null(Call("ZwrocRabatyKontrahenta", $"<kontr_id>{k}</kontr_id><baza>13</baza><zerowac_ujemne>false</zerowac_ujemne>"));
        Assert.Equal("N", Soap.Sql($"select bezpiecznik from kontrahent_rabat where kontr_id = {k} and baza = 2"));

        var dbo = Call("GetDiscountsForContrahent", $"<kontr_id>{k}</kontr_id><baza>2</baza><zerowac_ujemne>true</zerowac_ujemne>").Elements().Single();
        Assert.Equal(("2", "0.00"), (dbo.Element(XName.Get("Baza", Ns)).Value, dbo.Element(XName.Get("Rabat", Ns)).Value));
        var marza = Call("ZaladujKontrGrupaMarza", $"<kontr_id>{k}</kontr_id>").Elements().Single();
        Assert.Equal(("1", "10.00"), (marza.Element(XName.Get("Baza", Ns)).Value, marza.Element(XName.Get("Marza", Ns)).Value));

        Assert.True(bool.Parse(Value("ImportujRabatyKontrahenta", $"<kontr_id>{k}</kontr_id><rabaty><string>2|7|1</string><string>3|4|0</string></rabaty>")));
        Assert.Equal("5,50;7,00;4,00", Rabaty(3, false));

        Call("ZmienProfilRabatKontr", $"<kontr_id>{k}</kontr_id><nr_profilu>4</nr_profilu><uzyt_id>0</uzyt_id><old_prof>0</old_prof>");
        Assert.Contains(Soap.Rows(Call("ReturnContractorDiscountProfile", "<allContractors>false</allContractors>")), r => r["kontr_id"] == k.ToString() && r["nr_profilu"] == "4");
        Assert.Contains("|nr_profilu|0|4", Soap.Strings(Call("DajHistorieKontrahenta", $"<iKontr_id>{k}</iKontr_id>")).First());
        Call("UsunRabatyIndywidualne", $"<kontr_id>{k}</kontr_id>");
        Assert.Equal("", Rabaty(0, false));
    }

    [Fact]
    public void MotoProfitValuesComeFromTheNipsCurrentEntry()
    {
        var nip = "7" + Random.Shared.NextInt64(100000000, 999999999);
        var k = Nowy(Soap.Unique("M"), (Nip, nip));
        void Zapisz(int dni, string segment, string mnoznik) => Call("SaveMotoProfit", $"<nip>{nip[..3]}-{nip[3..]}</nip><dateFrom>{DateTime.Today.AddDays(dni):yyyy-MM-dd}</dateFrom><segment>{segment}</segment><multiplier>{mnoznik}</multiplier>");
        Assert.True(Call("ZwrocMotoProfitMnoznik", $"<kontr_id>{k}</kontr_id>").IsEmpty);
        Zapisz(-30, "SILVER", "1.2");
        Zapisz(-1, "GOLD", "1.5");
        Zapisz(30, "PLATINUM", "2");
        Assert.Equal("1.5000", Value("ZwrocMotoProfitMnoznik", $"<kontr_id>{k}</kontr_id>"));
        Assert.Equal("GOLD", Value("ZwrocMotoProfitSegment", $"<kontr_id>{k}</kontr_id>"));
    }

    [Fact]
    public void FormDictionariesAnswerTheirTables()
    {
        Assert.Equal(Soap.Sql("select count(*) from sposob_platnosci"), Soap.Rows(Call("ZaladujSlownikSposobPlatnosci")).Length.ToString());
        Assert.Contains(Soap.Rows(Call("ZaladujSlownikObsluga")), r => r["obsluga_id"] == "1");
        Assert.Contains("Brak", Soap.Strings(Call("ZaladujSlownikFaktor")));
        Assert.Equal(new[] { "0|nie jest", "1|jest" }, Soap.Strings(Call("ZwrocStatusySpolek", "<odwrocony>false</odwrocony>")));
        Assert.Equal(new[] { "0|jest", "1|nie jest" }, Soap.Strings(Call("ZwrocStatusySpolek", "<odwrocony>true</odwrocony>")));
    }

    [Fact]
    public void CreditStandingCountsOverdueDaysAndDeliveryNotes()
    {
        var nip = "5" + Random.Shared.NextInt64(100000000, 999999999);
        var k = Nowy(Soap.Unique("W"), (Nip, nip), (Obsluga, "1"));
        var filia = Nowy(Soap.Unique("W"), (Nip, nip), (Blokada, "T"));
        Soap.Sql($"insert into wierzytelnosc (kontr_id, kwota, zaplacono, termin_platnosci, wz, filia_id) values " +
            $"({k}, 100, 40, current_date - 5, 'N', 1), ({k}, 50, 50, current_date - 40, 'N', 1), ({filia}, 30, 0, current_date - 9, 'T', 2), ({filia}, 20, 0, current_date + 3, 'N', 2)");
        XElement Przeterminowanie(int id, bool wz, int f) => Soap.Respond("WSKontrahent", Ns, "ZwrocAktualnePrzeterminowanie",
            $"<kontr_id>{id}</kontr_id><nip>{nip}</nip><wz_jako_wierzytelnosc>{wz.ToString().ToLower()}</wz_jako_wierzytelnosc><filia>{f}</filia>");
        Assert.Equal(new[] { "+5", "0" }, Przeterminowanie(k, false, -1).Elements().Select(e => e.Value));
        Assert.Equal(new[] { "+9", "30.00" }, Przeterminowanie(-1, true, -1).Elements().Select(e => e.Value));
        Assert.Equal(new[] { "-3", "30.00" }, Przeterminowanie(-1, false, 2).Elements().Select(e => e.Value));
        Assert.Null(Przeterminowanie(Nowy(Soap.Unique("W")), false, -1).Element(XName.Get("ZwrocAktualnePrzeterminowanieResult", Ns)));

        var ids = $"<kontr_id><int>{k}</int><int>{filia}</int></kontr_id>";
        Assert.Equal(new[] { "60.00", "30.00", "20.00" }, Soap.Rows(Call("ZwrocWierzytelnosciKontrahenta", ids + "<obsluga_id>0</obsluga_id><sposob_plat>0</sposob_plat>")).Select(r => r["pozostalo"]).OrderByDescending(v => decimal.Parse(v)));
        Assert.Single(Soap.Rows(Call("ZwrocWierzytelnosciKontrahenta", ids + "<obsluga_id>1</obsluga_id><sposob_plat>0</sposob_plat>")));
        Assert.True(bool.Parse(Value("CzyBlokadaKontrahenta", $"<kontr_id>{filia}</kontr_id>")));
        Assert.False(bool.Parse(Value("CzyBlokadaKontrahenta", $"<kontr_id>{k}</kontr_id>")));
    }

    [Fact]
    public void PeselNumbersAreReplacedAsASet()
    {
        var k = Nowy(Soap.Unique("P"));
        Assert.True(bool.Parse(Value("ZapiszNumeryPesel", $"<kontrId>{k}</kontrId>" + Soap.Array("numeryPesel", "44051401359", "02070803628") + "<uzytId>0</uzytId>")));
        Assert.Equal(new[] { "02070803628", "44051401359" }, Soap.Strings(Call("ZwrocNumeryPesel", $"<kontrId>{k}</kontrId>")));
        Value("ZapiszNumeryPesel", $"<kontrId>{k}</kontrId>" + Soap.Array("numeryPesel", "44051401359") + "<uzytId>0</uzytId>");
        Assert.Equal(new[] { "44051401359" }, Soap.Strings(Call("ZwrocNumeryPesel", $"<kontrId>{k}</kontrId>")));
    }

    static string Edi(int kontrId, bool aktywny, string host) =>
        $"<kontrId>{kontrId}</kontrId><skrot>EDI</skrot><nazwa>Partner</nazwa><ediId>5901234123457</ediId><ediIdType>14</ediIdType><miejscowosc>Łódź</miejscowosc>" +
        $"<kod>90-001</kod><ulicaNr>Piotrkowska 1</ulicaNr><panstwo>PL</panstwo><nip>7251234567</nip><aktywny>{aktywny.ToString().ToLower()}</aktywny><ediIdNasze>5909876543210</ediIdNasze>" +
        $"<ediIdTypeNasze>14</ediIdTypeNasze><dodatkoweDane/><wymianaTyp>SFTP</wymianaTyp><login>edi</login><haslo>x</haslo><apiId/><kodUmowy>U1</kodUmowy><host>{host}</host>";

    [Fact]
    public void EdiPartnerSettingsAreKeptPerContractor()
    {
        var k = Nowy(Soap.Unique("X"));
        var id = Value("ZapiszEdiKontrahenta", Edi(k, true, "edi.partner.test"));
        Assert.True(int.Parse(id) > 0);
        Assert.Equal(id, Value("ZapiszEdiKontrahenta", Edi(k, true, "edi2.partner.test")));
        Assert.Equal("-1", Value("ZapiszEdiKontrahenta", Edi(-9, true, "x")));
        Assert.Equal("edi2.partner.test", Soap.Rows(Call("ZwrocEdiKontrahenta", $"<kontrId>{k}</kontrId>")).Single()["host"]);
        Assert.Contains(Soap.Rows(Call("DajKontrahentowEdi")), r => r["kontr_id"] == k.ToString());
        Value("ZapiszEdiKontrahenta", Edi(k, false, "x"));
        Assert.DoesNotContain(Soap.Rows(Call("DajKontrahentowEdi")), r => r["kontr_id"] == k.ToString());

        Call("ZapiszEdiMapowanieJednostekMiar", $"<kontrId>{k}</kontrId><idJednostki>1</idJednostki><nazwa>PCE</nazwa>");
        Call("ZapiszEdiMapowanieJednostekMiar", $"<kontrId>{k}</kontrId><idJednostki>2</idJednostki><nazwa>KGM</nazwa>");
        Call("ZapiszEdiMapowanieJednostekMiar", $"<kontrId>{k}</kontrId><idJednostki>1</idJednostki><nazwa>EA</nazwa>");
        Assert.Equal(new[] { "EA", "KGM" }, Soap.Rows(Call("ZwrocEdiMapowanieJednostekMiar", $"<kontrId>{k}</kontrId>")).Select(r => r["nazwa"]));
    }

    [Fact]
    public void EdiTransmissionsAreLoggedAndFiltered()
    {
        var unb = Soap.Unique("U");
        string Zapisz(string kontekst, int powiazana) => Value("ZapiszEdiTransmisja", $"<unb_0020>{unb}</unb_0020><dialekt>EANCOM</dialekt><dataUtworzenia>2026-01-02T10:00:00</dataUtworzenia>" +
            $"<dataTransmisji>2026-01-02T10:05:00</dataTransmisji><nadawcaId>1</nadawcaId><odbiorcaId>2</odbiorcaId><kontekst>{kontekst}</kontekst><transmisja>UNA:+.? '</transmisja>" +
            $"<status>OK</status><powiazana>{powiazana}</powiazana><dokId>0</dokId><uzytkownikId>0</uzytkownikId>");
        var zamowienie = Zapisz("ORDERS", 0);
        var odpowiedz = Zapisz("ORDRSP", int.Parse(zamowienie));
        DataRows(Call("ZwrocEdiTransmisje", $"<transmisjaId>-1</transmisjaId><unb_0020>{unb}</unb_0020><nadawcaId>-1</nadawcaId><odbiorcaId>2</odbiorcaId><kontekst/><status/><powiazana>-1</powiazana><dokid>-1</dokid>"), zamowienie, odpowiedz);
        DataRows(Call("ZwrocEdiTransmisje", $"<transmisjaId>-1</transmisjaId><unb_0020>{unb}</unb_0020><nadawcaId>-1</nadawcaId><odbiorcaId>-1</odbiorcaId><kontekst>ORDRSP</kontekst><status/><powiazana>{zamowienie}</powiazana><dokid>-1</dokid>"), odpowiedz);
        DataRows(Call("ZwrocEdiTransmisje", $"<transmisjaId>{zamowienie}</transmisjaId><unb_0020/><nadawcaId>-1</nadawcaId><odbiorcaId>-1</odbiorcaId><kontekst/><status>BLAD</status><powiazana>-1</powiazana><dokid>-1</dokid>"));
    }

    static void DataRows(XElement wynik, params string[] ids) => Assert.Equal(ids, Soap.Rows(wynik).Select(r => r["transmisja_id"]));

    [Fact]
    public void PostalCodesAreMaintainedAndChecked()
    {
        var kod = $"{Random.Shared.Next(10, 99)}-{Random.Shared.Next(100, 999)}";
        var miasto = Soap.Unique("Miasto");
        bool Bool(string method, string body) => bool.Parse(Value(method, body));
        string Pna(string k, string m, string g) => $"<kod>{k}</kod><miejscowosc>{m}</miejscowosc><gmina>{g}</gmina>";
        Assert.True(Bool("ZapiszNowyPna", Pna(kod, miasto, "G1") + "<powiat>P</powiat><wojewodztwo>mazowieckie</wojewodztwo>"));
        Assert.True(Bool("ZapiszNowyPna", Pna(kod, miasto + "B", "G1") + "<powiat>P</powiat><wojewodztwo>mazowieckie</wojewodztwo>"));
        Assert.False(Bool("ZapiszNowyPna", Pna(kod, miasto, "G1") + "<powiat>P</powiat><wojewodztwo>mazowieckie</wojewodztwo>"));
        Assert.False(Bool("SprawdzUnikalnoscPna", Pna(kod, miasto, "G1")));
        Assert.Equal(new[] { miasto, miasto + "B" }, Soap.Rows(Call("ZwrocListeMiejscowosciDlaKodu", $"<kodPna>{kod}</kodPna>")).Select(r => r["miejscowosc"]));
        Assert.Equal(new[] { kod }, Soap.Rows(Call("ZwrocListeKodowDlaMiejscowosci", $"<miejscowosc>{miasto}</miejscowosc>")).Select(r => r["kod"]));
        Assert.Equal(new[] { miasto + "B", miasto }, Soap.Rows(Call("ZwrocStronePna", $"<odNumeru>0</odNumeru><rozmiar>5</rozmiar><kolumnaSortowania>miejscowosc</kolumnaSortowania><kierunekSortowania>DESC</kierunekSortowania><filtr>{miasto}</filtr>")).Select(r => r["miejscowosc"]));
        Assert.Contains(Soap.Rows(Call("ZwrocWojewodztwa")), r => r["wojewodztwo"] == "mazowieckie");
        Assert.Equal(new[] { "0", "2", "1", "3" }, new[] { (kod, miasto), (kod, "Inne"), ("00-000", miasto), (kod, "01-234") }
            .Select(p => Value("SprawdzPoprawnoscKodMiejscowosc", $"<kod>{p.Item1}</kod><miejscowosc>{p.Item2}</miejscowosc>")));
        Assert.True(Bool("AktualizujIstnejacyPna", $"<staryPna>{kod}</staryPna><staraMiejscowosc>{miasto}B</staraMiejscowosc><staraGmina>G1</staraGmina><nowyPna>{kod}</nowyPna>" +
            $"<nowaMiejscowosc>{miasto}C</nowaMiejscowosc><nowaGmina>G2</nowaGmina><nowyPowiat>P</nowyPowiat><noweWojewodztwo>łódzkie</noweWojewodztwo>"));
        Assert.False(Bool("SprawdzWykorzystaniePna", $"<kod>{kod}</kod><miejscowosc>{miasto}</miejscowosc>"));
        Nowy(Soap.Unique("Z"), (Kod, kod), (Miejscowosc, miasto));
        Assert.True(Bool("SprawdzWykorzystaniePna", $"<kod>{kod}</kod><miejscowosc>{miasto}</miejscowosc>"));
        Assert.True(Bool("UsunPna", Pna(kod, miasto + "C", "G2")));
        Assert.False(Bool("UsunPna", Pna(kod, miasto + "C", "G2")));
    }

    [Fact]
    public void MovingAnOfferLineJoinsOrConvertsIt()
    {
        int Pozycja(int k, string indeks, int ilosc, string cena) => int.Parse(Soap.Sql($"insert into pozycja_oczekujaca (kontr_id, indeks, ilosc, cena) values ({k}, '{indeks}', {ilosc}, {cena}) returning poz_id"));
        string Przenies(int poz, int k, int waluta, bool przelicz) => Value("ZmienKontrahentaOczek", $"<poz_id>{poz}</poz_id><kontr_id_new>{k}</kontr_id_new><nr_waluty>{waluta}</nr_waluty><uzyt_id>0</uzyt_id><przelicz_cene>{przelicz.ToString().ToLower()}</przelicz_cene>");
        var (a, b) = (Nowy(Soap.Unique("O")), Nowy(Soap.Unique("O")));
        var filtr = Pozycja(a, "FO-1", 2, "100");
        var olej = Pozycja(a, "OL-5", 1, "80");
        var olejB = Pozycja(b, "OL-5", 3, "75");
        Assert.Equal("23.53", Przenies(filtr, b, 2, true));
        Assert.Equal($"{b}|2", Soap.Sql($"select kontr_id || '|' || nr_waluty from pozycja_oczekujaca where poz_id = {filtr}"));
        Assert.Equal("75.00", Przenies(olej, b, 1, false));
        Assert.Equal("4.000|0", Soap.Sql($"select (select ilosc from pozycja_oczekujaca where poz_id = {olejB}) || '|' || (select count(*) from pozycja_oczekujaca where poz_id = {olej})"));
        Assert.Equal("-1", Przenies(-4, b, 1, false));
    }

    [Fact]
    public void OverdueReservationsReportListsPastDueLines()
    {
        var k = Nowy(Soap.Unique("Z"));
        Soap.Sql($"insert into rezerwacja (kontr_id, indeks, ilosc_blokady, ilosc_zlecenia, ilosc_specyfikacji, termin) values " +
            $"({k}, 'AB-1', 5, 3, 2, current_date - 2), ({k}, 'CD-2', 1, 1, 0, current_date + 2)");
        Assert.Equal(new[] { $"AB-1|5.000|3.000|2.000|{DateTime.Today.AddDays(-2):yyyy-MM-dd}" }, Soap.Strings(Call("RaportRezerwacjiZaleglych", $"<kontrId>{k}</kontrId>")));
    }

    [Fact]
    public void FiksIsFetchedFromTheAccountingSystem()
    {
        string Fiks(int id) => Value("FetchContractorFiks", $"<contractorId>{id}</contractorId><getFiksAddress>{Environment.GetEnvironmentVariable("PBWS_ENOVA_QUEUE") ?? "enova.getFiks"}</getFiksAddress>" +
            "<url>127.0.0.1</url><port>5672</port><virtualHost>/</virtualHost><username>guest</username><password>guest</password>");
        Assert.Equal("10022", Fiks(1002));
        Assert.Equal("", Fiks(999999));
    }
}

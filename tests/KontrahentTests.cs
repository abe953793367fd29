/*
 * Tests the WSKontrahent service across contractor records, identifiers, history, locks,
 * discounts, credit, EDI, postal codes and pending lines. Zapisz builds a full save request from
 * numbered field/value pairs, and Nowy wraps it for tests that only need the new id. Aktualizuj
 * sends updates in the same format. Every test makes its own contractors under a unique short name
 * and checks replies through the shared Rows, Strings and Value helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class KontrahentTests
{
    const string Ns = "http://partswholesale.example/";
    /// <summary>
    /// FieldId numbers that the save and update requests use to address contractor fields.
    /// </summary>
    const int Nazwa = 1, Miejscowosc = 5, Kod = 6, Nip = 8, Fiks = 13, Motonet = 14, Obsluga = 22, Blokada = 26;
    /// <summary>
    /// The service reports status as the numeric character code, for example "84" for 'T'.
    /// </summary>
    static readonly string T = ((int)'T').ToString(), N = ((int)'N').ToString();

    static XElement Call(string method, string body = "") => Soap.Call("WSKontrahent", Ns, method, body);
    static string Value(string method, string body = "") => Call(method, body).Value;
    static bool Bool(string method, string body) => bool.Parse(Value(method, body));
    static Dictionary<string, string>[] Rows(string method, string body = "") => Soap.Rows(Call(method, body));
    static string[] Strings(string method, string body = "") => Soap.Strings(Call(method, body));
    static string KontrId(int id) => $"<kontr_id>{id}</kontr_id>";
    static string Flag(bool value) => value ? "true" : "false";
    /// <summary>
    /// Joins the contractor's discounts for one base with ";". zeruj asks the service to zero
    /// negative values.
    /// </summary>
    static string Rabaty(int id, int baza, bool zeruj) => string.Join(";", Strings("ZwrocRabatyKontrahenta", KontrId(id) + $"<baza>{baza}</baza><zerowac_ujemne>{Flag(zeruj)}</zerowac_ujemne>"));

    /// <summary>
    /// Builds an element named tag holding one dto element for each field/value pair, in the given
    /// order.
    /// </summary>
    static string Pola(string tag, string dto, (int pole, string wartosc)[] pola) =>
        $"<{tag}>{string.Concat(pola.Select(p => $"<{dto}><FieldId>{p.pole}</FieldId><Value>{p.wartosc}</Value></{dto}>"))}</{tag}>";

    static (string status, int id) Zapisz(string skrot, string rabaty = "", params (int pole, string wartosc)[] pola)
    {
        var odpowiedz = Soap.Respond("WSKontrahent", Ns, "ZapiszKontrahenta", Pola("values", "ContractorInsertParameterDto", pola) + $"<skrot>{skrot}</skrot><rabaty>{rabaty}</rabaty><uzytid>0</uzytid>" +
            "<odbiorca><Nazwa>Odbiorca</Nazwa><Ulica>Polna 1</Ulica><KodPocztowy>00-001</KodPocztowy><Miejscowosc>Radom</Miejscowosc><Panstwo>PL</Panstwo></odbiorca>");
        // The first reply element is the status and the last is the new id. The id is -1 when the
        // save is refused.
        return (odpowiedz.Elements().First().Value, int.Parse(odpowiedz.Elements().Last().Value));
    }

    static int Nowy(string skrot, params (int pole, string wartosc)[] pola)
    {
        var (status, id) = Zapisz(skrot, "", pola);
        Assert.Equal(T, status);
        return id;
    }

    static string Aktualizuj(int id, string skrot, string staryskrot, bool sprawdzaj, string fHist, params (int pole, string wartosc)[] pola) =>
        Value("AktualizujKontrahenta", KontrId(id) + Pola("lista_update", "ContractorUpdateParameterDto", pola) +
            $"<skrot>{skrot}</skrot><stary_skrot>{staryskrot}</stary_skrot><sprawdzaj_skrot>{Flag(sprawdzaj)}</sprawdzaj_skrot><record_update>0</record_update><uzyt_id>0</uzyt_id><f_hist>{fHist}</f_hist>");

    [Fact]
    public void ListsPageThroughContractorsBySortColumnAndFilter()
    {
        var p = Soap.Unique("L");
        // Inserted in the order C, A, B, so their id order differs from their name order.
        var ids = new[] { "C", "A", "B" }.Select(s => Nowy(p + s, (Miejscowosc, "Gdynia"), (Obsluga, "2"))).ToArray();
        // Asks for two rows at a time, filtered by prefix and a case-differing town. It keeps the
        // second field of each row without the prefix.
        string Strona(string wartosc, int id, bool dolGora, bool ostatnia) => string.Join(",", Strings("ZaladujKontrahentowStrona",
            $"<sort>skrot</sort><wartosc_sortu>{wartosc}</wartosc_sortu><kontr_id>{id}</kontr_id><ile>2</ile><dol_gora>{Flag(dolGora)}</dol_gora><aktywni_wszyscy>true</aktywni_wszyscy>" +
            $"<typ>1</typ><nr_obslugi>2</nr_obslugi><ostatnia>{Flag(ostatnia)}</ostatnia><filtr>{p}</filtr><searchCriteria><Miejscowosc>gdynia</Miejscowosc></searchCriteria>")
            .Select(w => w.Split('|')[1].Replace(p, "")));
        // The first page in ascending short-name order holds A and B.
        Assert.Equal("A,B", Strona("", 0, true, false));
        // Continuing after B, with its id, returns only C.
        Assert.Equal("C", Strona(p + "B", ids[2], true, false));
        // Asking for the last page returns its last two rows, B and C.
        Assert.Equal("B,C", Strona("", 0, true, true));
        var eksport = Rows("EksportKontrahentow", "<aktywni_wszyscy>true</aktywni_wszyscy><nr_obslugi>2</nr_obslugi><admin>false</admin>");
        // The export comes back in id order, which is C, A, B, rather than in name order.
        Assert.Equal(ids.Order().Select(i => i.ToString()), eksport.Where(r => r["KONTR_SKROT"].StartsWith(p)).Select(r => r["KONTR_KONTR_ID"]));
    }

    [Fact]
    public void SingleContractorReadsItsFieldsAndRecipient()
    {
        var skrot = Soap.Unique("S");
        var id = Nowy(skrot, (Nazwa, "Jeden"), (Nip, "123-456-32-18"));
        Assert.Equal("Jeden", Rows("ZaladujKontrahenta", KontrId(id)).Single()["nazwa"]);
        Assert.Equal("123-456-32-18", Value("ZwrocKontrahentNIP", KontrId(id)));
        // An unknown id gives an empty value instead of an error.
        Assert.Equal("", Value("ZwrocKontrahentAktywny", KontrId(-5)));
        // The recipient saved with the contractor is read back from its own element.
        Assert.Equal("Radom", Call("ZwrocDaneOdbiorcy", $"<kontrId>{id}</kontrId>").Element(XName.Get("Miejscowosc", Ns)).Value);
    }

    [Fact]
    public void CreateUpdateCopyAndDeleteKeepShortNamesUniqueAndWriteHistory()
    {
        var skrot = Soap.Unique("K");
        var (status, id) = Zapisz(skrot, "", (Nazwa, "Stara"));
        Assert.Equal(T, status);
        // A second save under the same short name returns status N and id -1.
        Assert.Equal((N, -1), Zapisz(skrot, "", (Nazwa, "Duplikat")));
        Assert.Equal(T, Aktualizuj(id, skrot, skrot, true, "T", (Nazwa, "Nowa"), (Miejscowosc, "Lublin")));

        // The copy takes the fields as updated, so it shows "Nowa".
        var kopia = int.Parse(Value("KopiujKontrahenta", KontrId(id) + "<uzyt_id>0</uzyt_id>"));
        Assert.Equal("Nowa", Rows("ZaladujKontrahenta", KontrId(kopia)).Single()["nazwa"]);

        Soap.Sql($"insert into dokument (kontr_id, nr_dokumentu) values ({id}, 'FA/1')");
        // A single document is enough to report that the contractor has documents.
        Assert.True(Bool("SprawdzCzyIstniejaDokumentyKontrahenta", KontrId(id)));
        Assert.True(Bool("UsunKontrahenta", KontrId(kopia)));
    }

    [Fact]
    public void IdentifierChecksCompareDigitsAndNumberSequences()
    {
        // A ten-digit NIP starting with 9.
        var nip = "9" + Random.Shared.NextInt64(100000000, 999999999);
        var fiks = Value("GetFreeFiks");
        var a = Nowy(Soap.Unique("I"), (Nip, nip[..3] + "-" + nip[3..]), (Fiks, fiks)).ToString();
        var b = Nowy(Soap.Unique("I"), (Nip, nip)).ToString();
        // a was saved with a dash and b without one. Both are found because only digits are
        // compared.
        Assert.Equal(new[] { a, b }, Rows("SprawdzNIP", $"<nip>{nip}</nip>").Select(r => r["kontr_id"]));
        Assert.Equal(a, Rows("SprawdzFiks", $"<fiks>{fiks}</fiks>").Single()["kontr_id"]);
        // Using a fiks moves the next free one up by one.
        Assert.Equal(int.Parse(fiks) + 1, int.Parse(Value("GetFreeFiks")));

        var motonet = Value("WyznaczNrMotonet");
        // A motonet number with a letter is rejected.
        Assert.False(Bool("SprawdzNumerMotonet", "<motonet>12a45</motonet>"));
        Nowy(Soap.Unique("I"), (Motonet, motonet));
        // The next number is padded to six digits, so "000123" is followed by "000124".
        Assert.Equal((int.Parse(motonet) + 1).ToString("D6"), Value("WyznaczNrMotonet"));
    }

    [Fact]
    public void CentralAndSubContractorsShareFiks()
    {
        var p = Soap.Unique("B");
        var fiks = Value("GetFreeFiks");
        var centrala = Nowy(p + "0", (Fiks, fiks));
        var filie = new[] { Nowy(p + "1"), Nowy(p + "2") };
        foreach (var f in filie)
            Assert.True(Bool("AddSubContrahent", $"<contrahentId>{centrala}</contrahentId><subContrahentId>{f}</subContrahentId>"));
        var filieIds = filie.Select(f => f.ToString());
        Assert.Equal(filieIds, Strings("GetSubContrahents", $"<contrahentId>{centrala}</contrahentId>"));
        Assert.Equal(centrala.ToString(), Value("GetCentral", KontrId(filie[0])));
        Assert.Equal(filieIds, Strings("UpdateSubContrahentsFiks", $"<ids><int>{filie[0]}</int><int>{filie[1]}</int></ids><newFiks>{fiks}</newFiks>").OrderBy(int.Parse));
        // Looks up by fiks. Ids below the central are dropped, leaving the central and its two
        // subcontractors.
        Assert.Equal(filieIds.Prepend(centrala.ToString()), Strings("ZwrocFilieKontrahentaFIKS", $"<kontr_id>{fiks}</kontr_id>").Where(i => int.Parse(i) >= centrala).OrderBy(int.Parse));
        Assert.True(Bool("DeleteSubContrahents", $"<centralId>{centrala}</centralId>"));
        Assert.Empty(Strings("GetSubContrahents", $"<contrahentId>{centrala}</contrahentId>"));
    }

    [Fact]
    public void HistoryGivesTheStateOfADayAndCanBeTrimmed()
    {
        var skrot = Soap.Unique("H");
        var id = Nowy(skrot, (Nazwa, "Pierwsza"), (Miejscowosc, "Opole"));
        Assert.Equal(T, Aktualizuj(id, skrot, skrot, false, "T", (Nazwa, "Druga")));
        Assert.Equal(T, Aktualizuj(id, skrot, skrot, false, "N", (Miejscowosc, "Nysa")));
        // Creation rows, which have no old value, are backdated 10 days and the two changes 2
        // days.
        Soap.Sql($"update kontrahent_hist set data = now() - case when wartosc_stara is null then interval '10 days' else interval '2 days' end where kontr_id = {id}");
        string Dnia(int dni, string kolumna) => Rows("ZaladujDaneHistKontr", KontrId(id) + $"<data>{DateTime.Today.AddDays(-dni):yyyy-MM-dd}</data>").Single().GetValueOrDefault(kolumna);
        // Five days back, before the change, the name is still the first one.
        Assert.Equal("Pierwsza", Dnia(5, "nazwa"));
        // Twenty days back the contractor did not exist yet, so no name is returned.
        Assert.Null(Dnia(20, "nazwa"));
        // Trimming history up to five days back removes the creation rows.
        Assert.True(Bool("UsunZHistoriiKontrahenta", $"<iKontr_id>{id}</iKontr_id><iDataDo>{DateTime.Today.AddDays(-5):yyyy-MM-dd}</iDataDo>"));
        // Drops the first two fields of each entry. The only entry left is the name change,
        // because the update with f_hist "N" wrote none.
        Assert.Equal(new[] { "nazwa|Pierwsza|Druga" }, Strings("DajHistorieKontrahenta", $"<iKontr_id>{id}</iKontr_id>").Select(h => string.Join("|", h.Split('|')[2..])));
    }

    [Fact]
    public void EditLockBelongsToOneUserUntilReleased()
    {
        var k = Nowy(Soap.Unique("E"));
        var login = Soap.Unique("lock");
        var u1 = int.Parse(Soap.Sql($"insert into uzytkownik (login, imie, nazwisko) values ('{login}', 'Ala', 'Blok') returning uzyt_id"));
        string Zablokuj(int u) => Value("ZablokujKontrahentaDoEdycji", KontrId(k) + $"<uzyt_id>{u}</uzyt_id>");
        string Sprawdz() => Value("SprawdzBlokadeKontrahentaDoEdycji", KontrId(k));
        // An empty reply means the lock was taken.
        Assert.Equal("", Zablokuj(u1));
        // Another user gets the holder's login and full name instead of the lock.
        Assert.Equal($"{login} (Ala Blok)", Zablokuj(u1 + 100000));
        Assert.Contains(Rows("ZaladujZablokowanychKontrahentow"), r => r["kontr_id"] == k.ToString() && r["login"] == login);
        Call("ZwolnijKontrahentaDoEdycji", KontrId(k));
        Assert.Equal("", Sprawdz());
    }

    [Fact]
    public void DiscountsAreSavedPerBaseWithSafetyAndMargins()
    {
        var k = Nowy(Soap.Unique("R"));
        // Base 2 is saved without the safety check, and base 1 gets a minimum margin of 10.
        Assert.True(Bool("ZapiszRabatyKontrahenta", KontrId(k) + "<rabaty><string>1|5,5|2</string><string>2|-3|0</string></rabaty>" +
            "<brak_bezpiecznika><int>2</int></brak_bezpiecznika><min_marza><string>1|10</string></min_marza>"));
        // Base 3 returns both discounts with comma decimals, keeping -3 because negatives are not
        // zeroed.
        Assert.Equal("5,50;-3,00", Rabaty(k, 3, false));

        string Pole(XElement e, string nazwa) => e.Element(XName.Get(nazwa, Ns)).Value;
        var dbo = Call("GetDiscountsForContrahent", KontrId(k) + "<baza>2</baza><zerowac_ujemne>true</zerowac_ujemne>").Elements().Single();
        // With zeroing on, the -3 discount on base 2 becomes 0.00.
        Assert.Equal(("2", "0.00"), (Pole(dbo, "Baza"), Pole(dbo, "Rabat")));
        Assert.Equal("10.00", Pole(Call("ZaladujKontrGrupaMarza", KontrId(k)).Elements().Single(), "Marza"));
        Call("UsunRabatyIndywidualne", KontrId(k));
        Assert.Equal("", Rabaty(k, 0, false));
    }

    [Fact]
    public void MotoProfitValuesComeFromTheNipsCurrentEntry()
    {
        var nip = "7" + Random.Shared.NextInt64(100000000, 999999999);
        var k = Nowy(Soap.Unique("M"), (Nip, nip));
        // The NIP is sent with a dash, while the contractor was saved with plain digits.
        void Zapisz(int dni, string segment, string mnoznik) => Call("SaveMotoProfit", $"<nip>{nip[..3]}-{nip[3..]}</nip><dateFrom>{DateTime.Today.AddDays(dni):yyyy-MM-dd}</dateFrom><segment>{segment}</segment><multiplier>{mnoznik}</multiplier>");
        Zapisz(-30, "SILVER", "1.2");
        Zapisz(-1, "GOLD", "1.5");
        Zapisz(30, "PLATINUM", "2");
        // The latest entry not after today wins: GOLD, from one day ago, beats SILVER, and the
        // future PLATINUM entry is ignored.
        Assert.Equal("1.5000", Value("ZwrocMotoProfitMnoznik", KontrId(k)));
        Assert.Equal("GOLD", Value("ZwrocMotoProfitSegment", KontrId(k)));
    }

    [Fact]
    public void FormDictionariesAnswerTheirTables()
    {
        Assert.Equal(Soap.Sql("select count(*) from sposob_platnosci"), Rows("ZaladujSlownikSposobPlatnosci").Length.ToString());
        // With odwrocony true, the statuses come back as these two strings.
        Assert.Equal(new[] { "0|jest", "1|nie jest" }, Strings("ZwrocStatusySpolek", "<odwrocony>true</odwrocony>"));
    }

    [Fact]
    public void CreditStandingCountsOverdueDaysAndDeliveryNotes()
    {
        var nip = "5" + Random.Shared.NextInt64(100000000, 999999999);
        var k = Nowy(Soap.Unique("W"), (Nip, nip));
        var filia = Nowy(Soap.Unique("W"), (Nip, nip), (Blokada, "T"));
        Soap.Sql($"insert into wierzytelnosc (kontr_id, kwota, zaplacono, termin_platnosci, wz, filia_id) values " +
            $"({k}, 100, 40, current_date - 5, 'N', 1), ({k}, 50, 50, current_date - 40, 'N', 1), ({filia}, 30, 0, current_date - 9, 'T', 2)");
        IEnumerable<string> Przeterminowanie(int id, bool wz, int f) => Soap.Respond("WSKontrahent", Ns, "ZwrocAktualnePrzeterminowanie",
            KontrId(id) + $"<nip>{nip}</nip><wz_jako_wierzytelnosc>{Flag(wz)}</wz_jako_wierzytelnosc><filia>{f}</filia>").Elements().Select(e => e.Value);
        // For k alone without WZ, the oldest unpaid item is 5 days overdue and the second value is
        // 0.
        Assert.Equal(new[] { "+5", "0" }, Przeterminowanie(k, false, -1));
        // By NIP with WZ counted, the WZ of 30 that is 9 days overdue is reported.
        Assert.Equal(new[] { "+9", "30.00" }, Przeterminowanie(-1, true, -1));

        // Remaining amounts are 100-40 and 30. The fully paid item is not listed.
        Assert.Equal(new[] { "60.00", "30.00" }, Rows("ZwrocWierzytelnosciKontrahenta", $"<kontr_id><int>{k}</int><int>{filia}</int></kontr_id><obsluga_id>0</obsluga_id><sposob_plat>0</sposob_plat>")
            .Select(r => r["pozostalo"]).OrderByDescending(decimal.Parse));
        Assert.True(Bool("CzyBlokadaKontrahenta", KontrId(filia)));
    }

    [Fact]
    public void PeselNumbersAreReplacedAsASet()
    {
        var k = Nowy(Soap.Unique("P"));
        bool Zapisz(params object[] numery) => Bool("ZapiszNumeryPesel", $"<kontrId>{k}</kontrId>" + Soap.Array("numeryPesel", numery) + "<uzytId>0</uzytId>");
        Assert.True(Zapisz("44051401359", "02070803628"));
        // The numbers come back sorted.
        Assert.Equal(new[] { "02070803628", "44051401359" }, Strings("ZwrocNumeryPesel", $"<kontrId>{k}</kontrId>"));
        // Saving one number replaces the set, so the other number is removed.
        Zapisz("44051401359");
        Assert.Equal(new[] { "44051401359" }, Strings("ZwrocNumeryPesel", $"<kontrId>{k}</kontrId>"));
    }

    [Fact]
    public void EdiPartnerSettingsAreKeptPerContractor()
    {
        var k = Nowy(Soap.Unique("X"));
        string Zapisz(int kontrId, bool aktywny, string host) => Value("ZapiszEdiKontrahenta", $"<kontrId>{kontrId}</kontrId><skrot>EDI</skrot><nazwa>Partner</nazwa><ediId>5901234123457</ediId>" +
            $"<ediIdType>14</ediIdType><miejscowosc>Łódź</miejscowosc><kod>90-001</kod><ulicaNr>Piotrkowska 1</ulicaNr><panstwo>PL</panstwo><nip>7251234567</nip><aktywny>{Flag(aktywny)}</aktywny>" +
            $"<ediIdNasze>5909876543210</ediIdNasze><ediIdTypeNasze>14</ediIdTypeNasze><dodatkoweDane/><wymianaTyp>SFTP</wymianaTyp><login>edi</login><haslo>x</haslo><apiId/><kodUmowy>U1</kodUmowy><host>{host}</host>");
        var id = Zapisz(k, true, "edi.partner.test");
        Assert.True(int.Parse(id) > 0);
        // An unknown contractor id is answered with -1.
        Assert.Equal("-1", Zapisz(-9, true, "x"));
        Assert.Equal("edi.partner.test", Rows("ZwrocEdiKontrahenta", $"<kontrId>{k}</kontrId>").Single()["host"]);
        Assert.Contains(Rows("DajKontrahentowEdi"), r => r["kontr_id"] == k.ToString());

        // Unit 1 is saved twice, and its second name EA replaces PCE.
        foreach (var (jednostka, nazwa) in new[] { (1, "PCE"), (2, "KGM"), (1, "EA") })
            Call("ZapiszEdiMapowanieJednostekMiar", $"<kontrId>{k}</kontrId><idJednostki>{jednostka}</idJednostki><nazwa>{nazwa}</nazwa>");
        // One mapping is kept per unit, returned as EA and then KGM.
        Assert.Equal(new[] { "EA", "KGM" }, Rows("ZwrocEdiMapowanieJednostekMiar", $"<kontrId>{k}</kontrId>").Select(r => r["nazwa"]));
    }

    [Fact]
    public void EdiTransmissionsAreLoggedAndFiltered()
    {
        var unb = Soap.Unique("U");
        string Zapisz(string kontekst, string powiazana) => Value("ZapiszEdiTransmisja", $"<unb_0020>{unb}</unb_0020><dialekt>EANCOM</dialekt><dataUtworzenia>2026-01-02T10:00:00</dataUtworzenia>" +
            $"<dataTransmisji>2026-01-02T10:05:00</dataTransmisji><nadawcaId>1</nadawcaId><odbiorcaId>2</odbiorcaId><kontekst>{kontekst}</kontekst><transmisja>UNA:+.? '</transmisja>" +
            $"<status>OK</status><powiazana>{powiazana}</powiazana><dokId>0</dokId><uzytkownikId>0</uzytkownikId>");
        IEnumerable<string> Zwroc(string odbiorca, string kontekst, string powiazana) => Rows("ZwrocEdiTransmisje", $"<transmisjaId>-1</transmisjaId><unb_0020>{unb}</unb_0020><nadawcaId>-1</nadawcaId>" +
            $"<odbiorcaId>{odbiorca}</odbiorcaId><kontekst>{kontekst}</kontekst><status/><powiazana>{powiazana}</powiazana><dokid>-1</dokid>").Select(r => r["transmisja_id"]);
        var zamowienie = Zapisz("ORDERS", "0");
        var odpowiedz = Zapisz("ORDRSP", zamowienie);
        // Receiver 2 with no context filter returns both transmissions in save order.
        Assert.Equal(new[] { zamowienie, odpowiedz }, Zwroc("2", "", "-1"));
        // Filtering by context and related id leaves only the response.
        Assert.Equal(new[] { odpowiedz }, Zwroc("-1", "ORDRSP", zamowienie));
    }

    [Fact]
    public void PostalCodesAreMaintainedAndChecked()
    {
        var kod = $"{Random.Shared.Next(10, 99)}-{Random.Shared.Next(100, 999)}";
        var miasto = Soap.Unique("Miasto");
        string Pna(string m, string g) => $"<kod>{kod}</kod><miejscowosc>{m}</miejscowosc><gmina>{g}</gmina>";
        bool Dodaj(string m) => Bool("ZapiszNowyPna", Pna(m, "G1") + "<powiat>P</powiat><wojewodztwo>mazowieckie</wojewodztwo>");
        Assert.True(Dodaj(miasto));
        Dodaj(miasto + "B");
        // The same code and town cannot be added twice.
        Assert.False(Dodaj(miasto));
        Assert.Equal(new[] { miasto, miasto + "B" }, Rows("ZwrocListeMiejscowosciDlaKodu", $"<kodPna>{kod}</kodPna>").Select(r => r["miejscowosc"]));
        // The checker answers 0 for a known pair, 2 for an unknown town under a known code, 1 for
        // an unknown code, and 3 when a code is given as the town.
        Assert.Equal(new[] { "0", "2", "1", "3" }, new[] { (kod, miasto), (kod, "Inne"), ("00-000", miasto), (kod, "01-234") }
            .Select(p => Value("SprawdzPoprawnoscKodMiejscowosc", $"<kod>{p.Item1}</kod><miejscowosc>{p.Item2}</miejscowosc>")));
        // Renames the B entry to C and moves it to gmina G2.
        Assert.True(Bool("AktualizujIstnejacyPna", $"<staryPna>{kod}</staryPna><staraMiejscowosc>{miasto}B</staraMiejscowosc><staraGmina>G1</staraGmina><nowyPna>{kod}</nowyPna>" +
            $"<nowaMiejscowosc>{miasto}C</nowaMiejscowosc><nowaGmina>G2</nowaGmina><nowyPowiat>P</nowyPowiat><noweWojewodztwo>łódzkie</noweWojewodztwo>"));
        Nowy(Soap.Unique("Z"), (Kod, kod), (Miejscowosc, miasto));
        // A contractor saved with this code and town makes the pair count as used.
        Assert.True(Bool("SprawdzWykorzystaniePna", $"<kod>{kod}</kod><miejscowosc>{miasto}</miejscowosc>"));
        Assert.True(Bool("UsunPna", Pna(miasto + "C", "G2")));
    }

    [Fact]
    public void MovingAnOfferLineJoinsOrConvertsIt()
    {
        int Pozycja(int k, string indeks, int ilosc, string cena) => int.Parse(Soap.Sql($"insert into pozycja_oczekujaca (kontr_id, indeks, ilosc, cena) values ({k}, '{indeks}', {ilosc}, {cena}) returning poz_id"));
        string Przenies(int poz, int k, int waluta, bool przelicz) => Value("ZmienKontrahentaOczek", $"<poz_id>{poz}</poz_id><kontr_id_new>{k}</kontr_id_new><nr_waluty>{waluta}</nr_waluty><uzyt_id>0</uzyt_id><przelicz_cene>{Flag(przelicz)}</przelicz_cene>");
        var (a, b) = (Nowy(Soap.Unique("O")), Nowy(Soap.Unique("O")));
        var filtr = Pozycja(a, "FO-1", 2, "100");
        var olej = Pozycja(a, "OL-5", 1, "80");
        var olejB = Pozycja(b, "OL-5", 3, "75");
        // The moved line takes currency 2, and its price is converted from 100 to 23.53.
        Assert.Equal("23.53", Przenies(filtr, b, 2, true));
        Assert.Equal($"{b}|2", Soap.Sql($"select kontr_id || '|' || nr_waluty from pozycja_oczekujaca where poz_id = {filtr}"));
        // b already has an OL-5 line, so the moved line joins it and b's price of 75.00 is
        // returned.
        Assert.Equal("75.00", Przenies(olej, b, 1, false));
        // Quantities merge to 1+3=4 and the moved line is deleted.
        Assert.Equal("4.000|0", Soap.Sql($"select (select ilosc from pozycja_oczekujaca where poz_id = {olejB}) || '|' || (select count(*) from pozycja_oczekujaca where poz_id = {olej})"));
    }

    [Fact]
    public void OverdueReservationsReportListsPastDueLines()
    {
        var k = Nowy(Soap.Unique("Z"));
        Soap.Sql($"insert into rezerwacja (kontr_id, indeks, ilosc_blokady, ilosc_zlecenia, ilosc_specyfikacji, termin) values " +
            $"({k}, 'AB-1', 5, 3, 2, current_date - 2), ({k}, 'CD-2', 1, 1, 0, current_date + 2)");
        // Only the past-due reservation is listed, with its three quantities and its due date.
        Assert.Equal(new[] { $"AB-1|5.000|3.000|2.000|{DateTime.Today.AddDays(-2):yyyy-MM-dd}" }, Strings("RaportRezerwacjiZaleglych", $"<kontrId>{k}</kontrId>"));
    }

    [Fact]
    public void FiksIsFetchedFromTheAccountingSystem()
    {
        // The queue name comes from PBWS_ENOVA_QUEUE when set, and the connection goes to a local
        // broker on port 5672.
        string Fiks(int id) => Value("FetchContractorFiks", $"<contractorId>{id}</contractorId><getFiksAddress>{Environment.GetEnvironmentVariable("PBWS_ENOVA_QUEUE") ?? "enova.getFiks"}</getFiksAddress>" +
            "<url>127.0.0.1</url><port>5672</port><virtualHost>/</virtualHost><username>guest</username><password>guest</password>");
        // Contractor 1002 is expected to get fiks "10022".
        Assert.Equal("10022", Fiks(1002));
        // An unknown contractor gets an empty value.
        Assert.Equal("", Fiks(999999));
    }
}

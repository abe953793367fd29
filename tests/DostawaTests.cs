using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class DostawaTests
{
    const string Service = "WSDostawa", Ns = "http://service.example/";

    static XElement Odp(string method, string body) => Soap.Respond(Service, Ns, method, body);
    static string Call(string method, string body) => Soap.Call(Service, Ns, method, body).Value;
    static string X(params object[] p) => string.Concat(p.Chunk(2).Select(c => $"<{c[0]}>{c[1]}</{c[0]}>"));
    static string Ints(string name, params object[] i) => $"<{name}>{string.Concat(i.Select(v => $"<int>{v}</int>"))}</{name}>";
    static string Id(string sql) => Soap.Sql(sql);
    static string Art() => Id($"insert into artykul (prefiks, indeks) values ('{Soap.Unique("DS")}', 'X') returning art_id");
    static string Kontr() => Id($"insert into kontrahent (skrot) values ('{Soap.Unique("DS")}') returning kontr_id");
    static string Mag() => Id("insert into magazyn (nazwa) values ('DS') returning nr_mag");
    static string Pzd(object k) => Id($"insert into dokument_magazynowy (rodzaj, kontr_id, filia_id, numer) values ('PZD', {k}, 1, '{Soap.Unique("PZD")}') returning dokmag_id");
    static string Poz(object d, object a, object ilosc, object cena) => Id($"insert into dokmag_pozycja (dokmag_id, art_id, ilosc, cena) values ({d}, {a}, {ilosc}, {cena}) returning pozmag_id");
    static string Naglowek(object k, string faktura) => X("kontr_id", k, "dataTrans", "2024-05-06T00:00:00", "nr_waluty", 1, "kurs", 1, "nr_sposobu_platnosci", 1,
        "termin_platnosci", "2024-05-20T00:00:00", "uwagi", "u", "drukowanie_uwag", 78, "uzyt_id", 7, "numer_fakDost", faktura, "id_tabeli_kursu", 0, "wartosc", 33,
        "sposob_podsumowania", 0, "elektroniczny", 78, "filia_id", 1, "rodzaj_pz", 83);

    [Fact]
    public void PzdHeaderIsCreatedUpdatedCheckedAndDeleted()
    {
        string k = Kontr(), a = Art(), b = Art(), fa = Soap.Unique("FA");
        var r = Odp("UtworzNowePzD", Soap.Array("pozycje", $"{a}|2|10.5|", $"{b}|3|4|2") + Naglowek(k, "x") + X("zerowy_vat", "false", "fa_komis", "true",
            "wz_komis", "false", "kontrola_detalu", "false", "marza_narzut", "true", "numerKsef", "KS1"));
        string d = r.Elements().First().Value;
        Assert.StartsWith("PZD/", r.Elements().Last().Value);
        Assert.Equal("T|T|KS1|1,2", Id($"select komisowa || '|' || marza_narzut || '|' || numer_ksef || '|' || (select string_agg(nr_stawki::text, ',' order by pozmag_id) from dokmag_pozycja where dokmag_id = {d}) from dokument_magazynowy where dokmag_id = {d}"));
        Assert.Equal("true", Call("AktualizujPzD", X("doksp_id", d, "kontr_id", k, "dataTrans", "2024-05-06T00:00:00", "nr_waluty", 1, "kurs", 1, "netto", 27, "vat", 6,
            "nr_sposobu_platnosci", 1, "termin_platnosci", "2024-05-20T00:00:00", "uwagi", "u2", "drukowanie_uwag", 84, "numer_fakDost", fa, "id_tabeli_kursu", 0, "wartosc", 33,
            "uzyt_id", 7, "sposob_podsumowania", 0, "filia_id", 1, "zerowy_vat", "true", "kontr_skrot", "S", "numerPzD", "")));
        Assert.Equal((d, 0), (Soap.Rows(Soap.Call(Service, Ns, "SprawdzNumerFakturyDostawcy", X("numer", fa, "doksp_id", 0)))[0]["dokmag_id"],
            Soap.Rows(Soap.Call(Service, Ns, "SprawdzNumerFakturyDostawcy", X("numer", fa, "doksp_id", d))).Length));
        Assert.Equal("true", Call("AktualizujStawkiVatPozycji", X("doksp_id", d, "stawkaVatExp", "true")));
        Assert.Equal("0", Id($"select string_agg(distinct nr_stawki::text, ',') from dokmag_pozycja where dokmag_id = {d}"));
        string Skasuj() => Call("SkasujDokumentDostawy", X("doksp_id", d, "permanentnie", "false", "z_pozycjami", "true", "uzyt_id", 7));
        Assert.Equal("true false", $"{Skasuj()} {Skasuj()}");
        Assert.Equal("A|0|33.00", Id($"select status || '|' || (select count(*) from dokmag_pozycja where dokmag_id = {d}) || '|' || (select wartosc from dokmag_skasowany where dokmag_id = {d} and rodzaj = 'PZD') from dokument_magazynowy where dokmag_id = {d}"));
    }

    [Fact]
    public void DeliveryLinesAreAddedWithRegenerationEditedAndRemoved()
    {
        string k = Kontr(), a = Art(), b = Art(), reg = Art(), d = Pzd(k), mag = Mag();
        string Dodaj(object art, int ilosc) => Call("UtworzPozycjeDostawy", X("art_id", art, "ilosc", ilosc, "ilosc_w_dostawie", ilosc + 1, "cena", 5, "nr_stawki_vat", 1,
            "uzyt_id", 7, "doksp_id", d, "nr_magazynu", mag, "cenaZbytu", 9, "cenaBazowa", 6));
        string pa = Dodaj(a, 2), pb = Dodaj(b, 3);
        var para = Soap.Strings(Soap.Call(Service, Ns, "UtworzPozycjeDostawyZRegeneracja", X("art_id", a, "reg_id", reg, "ilosc", 1, "ilosc_w_dostawie", 1, "cena", 50,
            "cenaReg", 20, "nr_stawki_vat", 1, "uzyt_id", 7, "doksp_id", d, "nr_magazynu", mag, "cenaZbytu", 70)));
        Assert.Equal($"{mag}|{para[1]}|3.000|9.00", Id($"select (select nr_mag from dokument_magazynowy where dokmag_id = {d}) || '|' || (select poz_id_reg from dokmag_pozycja where pozmag_id = {para[0]}) || '|' || ilosc_w_dostawie || '|' || cena_zbytu from dokmag_pozycja where pozmag_id = {pa}"));
        Assert.Equal(para[0], Call("EdytujPozycjeDostawy", X("poz_id", para[0], "pozreg_id", para[1], "ilosc", 4, "ilosc_w_dostawie", 4, "cena", 55, "cenaReg", 22,
            "nr_stawki_vat", 1, "uzyt_id", 8, "doksp_id", d, "cenaZbytu", 75, "sposob_podsumowania", 0, "uwagi", "e", "komis", "false", "cenaBazowa", 60)));
        Assert.Equal("4.000 22.00", Id($"select ilosc || ' ' || cena from dokmag_pozycja where pozmag_id = {para[1]}"));
        Id($"with z as (insert into dokument_magazynowy (rodzaj, status) values ('PZ', 'Z') returning dokmag_id) insert into dokmag_pozycja (dokmag_id, art_id, ilosc, pozmag_id_zrodlo) select dokmag_id, {b}, 1, {pb} from z");
        string Usun(object p, object r) => Call("UsunPozycjeDostawy", X("Poz_id", p, "PozReg_id", r, "kaucja", "false", "uzyt_id", 7));
        Assert.Equal("true false", $"{Usun(para[0], para[1])} {Usun(pb, 0)}");
        Assert.Equal($"{pa},{pb}", Id($"select string_agg(pozmag_id::text, ',' order by pozmag_id) from dokmag_pozycja where dokmag_id = {d}"));
    }

    [Fact]
    public void PartialPzReceivesChosenLinesOntoStockWithPrices()
    {
        string k = Kontr(), a = Art(), b = Art(), d = Pzd(k), mag = Mag(), la = Poz(d, a, 2, 13), lb = Poz(d, b, 5, 4), lc = Poz(d, b, 1, 4);
        Soap.Sql($"insert into stan_magazynowy (art_id, nr_mag, stan, cena_zak_srednia, cena_zak_fifo) values ({a}, {mag}, 4, 10, 10)");
        string oczek = Id($"insert into pozycja_oczekujaca (kontr_id, filia_id, indeks, art_id, ilosc) values ({k}, 1, 'X', {b}, 5) returning poz_id");
        XElement Pz() => Odp("UtworzCzesciowePZ", Ints("lista_pozidpzd", la, lb) + X("pzd_id", d, "uzyt_id", 7, "sposob_podsumowania", 0, "aktualizacja_cenZak", "true",
            "aktualizacja_zam", 84, "uwagi", "p", "drukowanie_uwag", 78, "nr_magazynu", mag, "zakoncz_pz", "false", "rodzaj_pz", 83, "komis_przyjecie", "false",
            "aktualizacja_cenBazowych", "false", "dostawaWTrakciePrzyjecia", "true"));
        var r = Pz();
        string pz = r.Elements().Last().Value;
        Assert.StartsWith("PZ/", r.Elements().First().Value);
        Assert.Equal("6.000|11.00|13.00|10.00|5.000", Id($"select s.stan || '|' || s.cena_zak_srednia || '|' || s.cena_zak_ostatnia || '|' || s.cena_zak_fifo || '|' || (select stan from stan_magazynowy where art_id = {b} and nr_mag = {mag}) from stan_magazynowy s where art_id = {a} and nr_mag = {mag}"));
        Assert.Equal($"{la},{lb}|{Id($"select pozmag_id from dokmag_pozycja where dokmag_id = {pz} and art_id = {b}")}|T", Id($"select string_agg(pozmag_id_zrodlo::text, ',' order by pozmag_id_zrodlo) || '|' || (select pozmag_id from pozycja_oczekujaca where poz_id = {oczek}) || '|' || (select w_trakcie_przyjecia from dokument_magazynowy where dokmag_id = {d}) from dokmag_pozycja where dokmag_id = {pz}"));
        Assert.Equal(("", "0"), (Pz().Elements().First().Value, Pz().Elements().Last().Value));
        Odp("ZakonczPrzyjmowanieWTrakcieDostawy", X("dokDostId", d));
        Assert.Equal("Z N", Id($"select status || ' ' || w_trakcie_przyjecia from dokument_magazynowy where dokmag_id = {d}"));
        string m = Pzd(k), ma = Poz(m, a, 3, 7);
        Poz(m, b, 1, 2);
        Odp("UtworzPzPwM", X("dokDost_id", m, "uzyt_id", 7, "nazwaPC", "PC-DS", "sposobPodsumowania", 0, "nrMagazynu", mag, "filiaId", 1, "tworzZrodlo", "true"));
        Assert.Equal($"Z|9.000|{ma}|PC-DS", Id($"select status || '|' || (select stan from stan_magazynowy where art_id = {a} and nr_mag = {mag}) || '|' || (select min(p.pozmag_id_zrodlo) from dokmag_pozycja p join dokument_magazynowy z using (dokmag_id) where z.dokmag_id_zrodlowy = {m}) || '|' || (select k.stacja from kolejka_wydruku k join dokument_magazynowy z on z.dokmag_id = k.dok_id where z.dokmag_id_zrodlowy = {m} and k.rodzaj = 'PZ') from dokument_magazynowy where dokmag_id = {m}"));
    }

    [Fact]
    public void MotoFactoryCreatesPzdAndReceivesPartOfIt()
    {
        string k = Kontr(), a = Art(), b = Art(), mag = Mag();
        var r = Odp("PrzyjmijPzDMotoFactory", Soap.Array("pozycje", $"{a}|4|8|1", $"{b}|2|3|1") + Naglowek(k, Soap.Unique("MF")) + X("marza_narzut", "false"));
        string d = r.Elements().First().Value;
        Assert.StartsWith("PZD/", r.Elements().Last().Value);
        string la = Id($"select pozmag_id from dokmag_pozycja where dokmag_id = {d} and art_id = {a}");
        XElement Pz() => Odp("UtworzCzesciowePZMotoFactory", Ints("listaPozidpzd", la) + X("pzdId", d, "nrMagazynu", mag));
        var pz = Pz();
        Assert.StartsWith("PZ/", pz.Elements().First().Value);
        Assert.Equal("4.000|8.00|7|S|N", Id($"select s.stan || '|' || s.cena_zak_ostatnia || '|' || z.uzyt_id || '|' || z.rodzaj_pz || '|' || (select status from dokument_magazynowy where dokmag_id = {d}) from stan_magazynowy s, dokument_magazynowy z where s.art_id = {a} and s.nr_mag = {mag} and z.dokmag_id = {pz.Elements().Last().Value}"));
        Assert.Equal("0", Pz().Elements().Last().Value);
    }
}

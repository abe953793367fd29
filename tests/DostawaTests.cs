/*
 * Tests creating and receiving PZD deliveries through WSDostawa. A PZD is built from
 * pipe-separated line strings, either with a supplier invoice number or through the MotoFactory
 * method. Lines can be added, and a line already received cannot be removed. Partial PZs put
 * chosen lines onto stock with their prices, and repeating one yields 0. Each receiving test uses
 * a fresh warehouse, so Stany sees only its own stock.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class DostawaTests
{
    const string Service = "WSDostawa", Ns = "http://service.example/";

    static XElement Odp(string method, string body) => Soap.Respond(Service, Ns, method, body);
    static string Art() => Sql($"insert into artykul (prefiks, indeks) values ('{Soap.Unique("DS")}', 'X') returning art_id");
    static string Kontr() => Sql($"insert into kontrahent (skrot) values ('{Soap.Unique("DS")}') returning kontr_id");
    /// <summary>
    /// A new warehouse per test keeps stock readings isolated.
    /// </summary>
    static string Mag() => Sql("insert into magazyn (nazwa) values ('DS') returning nr_mag");
    static string Pzd(object k) => Sql($"insert into dokument_magazynowy (rodzaj, kontr_id, filia_id, numer) values ('PZD', {k}, 1, '{Soap.Unique("PZD")}') returning dokmag_id");
    static string Poz(object d, object a, object ilosc) => Sql($"insert into dokmag_pozycja (dokmag_id, art_id, ilosc, cena) values ({d}, {a}, {ilosc}, 4) returning pozmag_id");
    /// <summary>
    /// Lists stock:last purchase price for each article in the warehouse, ordered by art_id.
    /// </summary>
    static string Stany(object mag) => Sql($"select string_agg(stan || ':' || cena_zak_ostatnia, ',' order by art_id) from stan_magazynowy where nr_mag = {mag}");
    /// <summary>
    /// With no invoice number this calls PrzyjmijPzDMotoFactory with a unique one, otherwise
    /// UtworzNowePzD, and each line string holds article, quantity, price and a fourth field that
    /// is empty for a and 2 for b. The first response element is the new id.
    /// </summary>
    static string Pzd(object k, object a, object b, string fa) => Odp(fa == null ? "PrzyjmijPzDMotoFactory" : "UtworzNowePzD", Soap.Array("pozycje", $"{a}|2|10.5|", $"{b}|3|4|2") +
        X("kontr_id", k, "dataTrans", "2024-05-06T00:00:00", "nr_waluty", 1, "kurs", 1, "nr_sposobu_platnosci", 1, "termin_platnosci", "2024-05-20T00:00:00",
        "uzyt_id", 7, "drukowanie_uwag", 78, "elektroniczny", 78, "numer_fakDost", fa ?? Soap.Unique("MF"), "wartosc", 33, "filia_id", 1, "rodzaj_pz", 83, "numerKsef", "KS1")).Elements().First().Value;

    [Fact]
    public void PzdIsCreatedWithLinesAndItsInvoiceNumberFoundAgain()
    {
        string k = Kontr(), a = Art(), b = Art(), fa = Soap.Unique("FA"), d = Pzd(k, a, b, fa);
        // The KSeF number is stored, and the lines read 2 at nr_stawki 1 and 3 at nr_stawki 2.
        Assert.Equal("KS1|2.000:1,3.000:2", Sql($"select numer_ksef || '|' || (select string_agg(ilosc || ':' || nr_stawki, ',' order by pozmag_id) from dokmag_pozycja where dokmag_id = {d}) from dokument_magazynowy where dokmag_id = {d}"));
        // Searching by the supplier invoice number finds the PZD again when doksp_id is 0.
        Assert.Equal(d, Soap.Rows(Soap.Call(Service, Ns, "SprawdzNumerFakturyDostawcy", X("numer", fa, "doksp_id", 0)))[0]["dokmag_id"]);
    }

    [Fact]
    public void DeliveryLinesAreAddedAndAReceivedOneIsNotRemoved()
    {
        string k = Kontr(), d = Pzd(k), mag = Mag();
        // Each call adds a line with a fresh article, a delivery quantity one higher than ilosc,
        // and sale price 9.
        string Dodaj(int ilosc) => Odp("UtworzPozycjeDostawy", X("art_id", Art(), "ilosc", ilosc, "ilosc_w_dostawie", ilosc + 1, "cena", 5, "nr_stawki_vat", 1,
            "uzyt_id", 7, "doksp_id", d, "nr_magazynu", mag, "cenaZbytu", 9, "cenaBazowa", 6)).Value;
        string pa = Dodaj(2), pb = Dodaj(3);
        // A PZ with status Z takes one unit from line pb, which marks pb as received.
        Sql($"with z as (insert into dokument_magazynowy (rodzaj, status) values ('PZ', 'Z') returning dokmag_id) insert into dokmag_pozycja (dokmag_id, art_id, ilosc, pozmag_id_zrodlo) select z.dokmag_id, art_id, 1, pozmag_id from z, dokmag_pozycja p where pozmag_id = {pb}");
        // Removal of the received line is refused, and both lines stay as the next check shows.
        Assert.Equal("false", Odp("UsunPozycjeDostawy", X("Poz_id", pb, "PozReg_id", 0, "kaucja", "false", "uzyt_id", 7)).Value);
        // The lines read 2:3:9.00 and 3:4:9.00, so quantities, delivery quantities and sale prices
        // are kept.
        Assert.Equal("2.000:3.000:9.00,3.000:4.000:9.00", Sql($"select string_agg(ilosc || ':' || ilosc_w_dostawie || ':' || cena_zbytu, ',' order by pozmag_id) from dokmag_pozycja where dokmag_id = {d}"));
    }

    [Fact]
    public void PartialPzReceivesChosenLinesOntoStockWithPrices()
    {
        string k = Kontr(), d = Pzd(k), mag = Mag(), la = Poz(d, Art(), 2), lb = Poz(d, Art(), 5);
        // This third line is not listed, so it must not reach stock.
        Poz(d, Art(), 1);
        string Pz() => Odp("UtworzCzesciowePZ", Ints("lista_pozidpzd", la, lb) + X("pzd_id", d, "uzyt_id", 7, "sposob_podsumowania", 0, "aktualizacja_cenZak", "true",
            "aktualizacja_zam", 84, "uwagi", "p", "drukowanie_uwag", 78, "nr_magazynu", mag, "zakoncz_pz", "false", "rodzaj_pz", 83, "komis_przyjecie", "false",
            "aktualizacja_cenBazowych", "false", "dostawaWTrakciePrzyjecia", "true")).Elements().Last().Value;
        // The first partial PZ returns a non-zero id.
        Assert.NotEqual("0", Pz());
        // The tuple is evaluated left to right, so stock is read before the repeat, which returns
        // 0 because the lines were already received. Stock holds 2 and 5 at the line price 4.00.
        Assert.Equal(("2.000:4.00,5.000:4.00", "0"), (Stany(mag), Pz()));
    }

    [Fact]
    public void MotoFactoryCreatesPzdAndReceivesItOntoStock()
    {
        string k = Kontr(), a = Art(), b = Art(), mag = Mag(), d = Pzd(k, a, b, null);
        // Sends every line id of the PZD, read back as a comma-separated list.
        string Pz() => Odp("UtworzCzesciowePZMotoFactory", Ints("listaPozidpzd", Sql($"select string_agg(pozmag_id::text, ',') from dokmag_pozycja where dokmag_id = {d}").Split(',')) + X("pzdId", d, "nrMagazynu", mag)).Elements().Last().Value;
        Assert.NotEqual("0", Pz());
        // Stock takes the prices 10.50 and 4.00 from the PZD line strings, and a repeated call
        // returns 0.
        Assert.Equal(("2.000:10.50,3.000:4.00", "0"), (Stany(mag), Pz()));
    }
}

/*
 * Tests WSMotoKlient stock, price, ordering, reservation and account methods on a small network
 * built by Dane. The network has two branches with main warehouses, two priced articles, a buying
 * contractor in the first branch, and a supplier in the second branch with online supplier
 * entries. Replies are mostly '|'-joined strings read through S, so assertions compare whole rows.
 * Ordering more than local stock holds sends the shortfall on to the supplier, which the
 * Zamowienia test checks in the database.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class MotoKlientZamowieniaTests
{
    const string Service = "WSMotoKlient", Ns = "http://selrotro.example/";
    static XElement C(string m, string b) => Soap.Call(Service, Ns, m, b);
    static string[] S(string m, string b) => Soap.Strings(C(m, b));

    static (string p, string k, string fk, string mk, string m1, string m2, string f) Dane(int waluta = 1)
    {
        // Article Motonet numbers are the prefix plus 1 and 2. The prefix also serves as the
        // branch, contractor, Fiks and Motonet names.
        string p = Soap.Unique("K"), m1 = p + "1", m2 = p + "2";
        string f = Sql($"insert into filia (skrot) values ('{p}') returning filia_id"), f2 = Sql($"insert into filia (skrot) values ('{p}2') returning filia_id");
        string g = Sql($"insert into magazyn (filia_id, glowny) values ({f}, 'T') returning nr_mag"), g2 = Sql($"insert into magazyn (filia_id, glowny) values ({f2}, 'T') returning nr_mag");
        string a1 = Sql($"insert into artykul (prefiks, indeks, nazwa, cena_zbytu, nr_motonet) values ('{p}', '1', 'N1', 10, '{m1}') returning art_id");
        string a2 = Sql($"insert into artykul (prefiks, indeks, nazwa, cena_zbytu, nr_motonet) values ('{p}', '2', 'N2', 20, '{m2}') returning art_id");
        string k = Sql($"insert into kontrahent (skrot, fiks, nr_motonet, filia_id, nr_waluty) values ('{p}', '{p}', '{p}', {f}, {waluta}) returning kontr_id");
        string s = Sql($"insert into kontrahent (skrot, fiks, nr_motonet, filia_id) values ('{p}2', '{p}2', '{p}2', {f2}) returning kontr_id");
        string url = $"{Soap.Url}/{Service}.asmx";
        // Stock is 5 of a1 and 1 of a2 in k's branch, plus 3 of a2 in the second branch. a2 is
        // supplied by s, which has two online supplier entries in k's branch whose addresses
        // include this same service.
        Soap.Sql($"insert into stan_magazynowy values ({a1}, {g}, 5), ({a2}, {g}, 1), ({a2}, {g2}, 3); insert into artykul_dostawca values ({a2}, {s}, 'X');" +
            $"insert into dostawca_online (kontr_id, filia_id, rodzaj, adres_ws1, adres_ws2, fiks, motonet) values ({s}, {f}, 'M', 'http://127.0.0.1:1/x', '{url}', '{p}2', '{p}2')," +
            $"({s}, {f}, 'N', '{url}', '', '{p}2', '{p}2')");
        return (p, k, $"<fiks>{p}</fiks>", $"<nr_kontrahenta_motonet>{p}</nr_kontrahenta_motonet>", m1, m2, f);
    }

    [Fact]
    public void StanyICeny()
    {
        var (p, k, fk, mk, m1, m2, _) = Dane();
        // Adds a special price of 7.5 for a1, valid from today to today.
        Soap.Sql($"insert into cena_specjalna select art_id, {k}, 7.5, current_date, current_date from artykul where nr_motonet = '{m1}'");
        string l = fk + mk + Soap.Array("lista_nr_motonet", m1, m2, "X0");
        // m1 shows the 7.50 special price next to its 10.00 list price and stock 5. The unknown X0
        // gets -1 and empty fields.
        Assert.Equal(new[] { $"{m1}|{p}|1|N1|7.50|10.00|23|5|0|||||", $"{m2}|{p}|2|N2|20.00|20.00|23|1|0|||||", "X0|||||||-1|0|||||" }, S("ZwrocStanCenyPH", l));
        // ZwrocStanCeny reports 4 for m2: its 1 local unit plus 3 in the other branch.
        Assert.Equal("4", S("ZwrocStanCeny", l)[1].Split('|')[7]);
        // PB splits the same stock into this branch and the other branch: 5|0 for m1 and 1|3 for
        // m2.
        Assert.Equal(new[] { "5|0", "1|3" }, S("ZwrocStanCenyPB", l).Take(2).Select(r => string.Join("|", r.Split('|')[7..9])));
        Assert.Contains($"{p}:5;", S("ZwrocStanCenyPHFilie", l)[0]);
        Assert.Equal("7.50", C("GetPriceAndQuantity", l).Descendants(XName.Get("Price", Ns)).First().Value);
        // A wrong fiks answers with an AuthError element.
        Assert.Equal("AuthError", C("GetPriceAndQuantity", "<fiks>x</fiks>" + mk).Element(XName.Get("Error", Ns)).Value);
    }

    [Fact]
    public void Zamowienia()
    {
        var (p, k, fk, mk, m1, m2, _) = Dane();
        var o = S("ZamowTowaryPHUwagi", fk + mk + Soap.Array("lista_nr_motonet_ilosc", m1 + "|2", m2 + "|3", "X0|1") + "<uwagi>pilne</uwagi><odbior_osobisty>true</odbior_osobisty>");
        // Each row after the order guid is number|asked|taken|short|price. m2 asks for 3, gets the
        // 1 in stock and leaves 2 short; X0 gets nothing.
        Assert.Equal(new[] { $"{m1}|2|2|0|10.00", $"{m2}|3|1|2|20.00", "X0|1|0|0|" }, o[1..]);
        Assert.Equal("3|pilne|T", Soap.Sql($"select sum(p.ilosc)::int || '|' || d.uwagi || '|' || d.odbior_osobisty from dokument_magazynowy d join dokmag_pozycja p using (dokmag_id) where d.external_id = '{o[0]}' group by d.dokmag_id"));
        // The 2 missing units of m2 end up in a warehouse document of the contractor whose fiks is
        // p2.
        Assert.Equal("2", Soap.Sql($"select sum(p.ilosc)::int from dokument_magazynowy d join dokmag_pozycja p using (dokmag_id) join kontrahent k using (kontr_id) where k.fiks = '{p}2'"));
        // Confirming by guid returns the same lines as the order.
        Assert.Equal(o[1..], S("PotwierdzZamowieniePH", fk + mk + $"<zamowienie_guid>{o[0]}</zamowienie_guid>"));
        var c = S("ZamowTowaryCena", fk + mk + "<order>" + Soap.Array("Pozycje", m1 + "|1|8.25") + "</order>");
        // The price sent with the order, 8.25, replaces the 10.00 list price.
        Assert.Equal($"{m1}|1|1|0|8.25", c[1]);
        Assert.StartsWith("Błąd autoryzacji", S("ZamowTowaryPH", "<fiks>x</fiks>" + mk + Soap.Array("lista_nr_motonet_ilosc", m1 + "|1"))[0]);
    }

    [Fact]
    public void Rezerwacje()
    {
        var (p, _, fk, mk, m1, m2, _) = Dane();
        S("ZamowTowaryGP", fk + mk + Soap.Array("lista_nr_motonet_ilosc", m1 + "|2", m2 + "|1"));
        var r = S("ZwrocRezerwacje", fk + mk + $"<data>{DateTime.Today:yyyy-MM-dd}</data>");
        // The first field of each reservation is dropped before comparing.
        Assert.Equal(new[] { $"N|{m1}|{p}|1|2|10.00", $"N|{m2}|{p}|2|1|20.00" }, r.Select(w => w[(w.IndexOf('|') + 1)..]));
        Assert.Equal(r, S("ZwrocDepozyty", fk + mk + $"<data>{DateTime.Today:yyyy-MM-dd}</data>"));
    }

    [Fact]
    public void DaneArtykulu()
    {
        var (p, _, _, _, _, _, _) = Dane();
        string b = $"<motonet>{p}</motonet><fiks>{p}</fiks>" + Soap.Array("lista", p + ".2", p + ".1");
        Assert.Equal(new[] { "N2", "N1" }, S("ZwrocDaneArtykulu", b).Select(w => w.Split('|')[3]));
        // A wrong fiks makes the whole result null.
        Assert.Null(C("ZwrocDaneArtykulu", b.Replace("<fiks>", "<fiks>x")));
    }

    [Fact]
    public void WalutaKontrahenta()
    {
        var (p, _, _, _, _, _, _) = Dane(2);
        // Currency number 2 is reported as EUR, and a wrong Motonet number gives an authorisation
        // error text.
        Assert.Equal("EUR", C("InformacjaOKontrahencie", $"<fiks>{p}</fiks><nr_motonet>{p}</nr_motonet>").Value);
        Assert.StartsWith("Błąd autoryzacji", C("InformacjaOKontrahencie", $"<fiks>{p}</fiks><nr_motonet>0</nr_motonet>").Value);
    }

    [Fact]
    public void LimitKupiecki()
    {
        var (p, k, _, _, _, _, _) = Dane();
        // A limit of 1000 against 700 + 400 = 1100 owed gives 100 over the limit and 0 left.
        Soap.Sql($"update kontrahent set limit_kupiecki = 1000 where kontr_id = {k}; insert into wierzytelnosc (kontr_id, kwota, zaplacono, termin_platnosci) values ({k}, 800, 100, current_date), ({k}, 400, 0, current_date)");
        var r = C("DajDaneKupieckie", $"<zadanie><Fiks>{p}</Fiks><NrMotonet>{p}</NrMotonet></zadanie>");
        Assert.Equal(new[] { "true", "1000.00", "1100.00", "0", "100.00" }, new[] { "Sukces", "LimitKupiecki", "LimitKupieckiWykorzystany", "LimitKupieckiPozostaly", "LimitKupieckiPrzekroczony" }
            .Select(n => r.Element(XName.Get(n, Ns)).Value));
        Assert.Equal("false", C("DajDaneKupieckie", $"<zadanie><Fiks>{p}</Fiks><NrMotonet>x</NrMotonet></zadanie>").Element(XName.Get("Sukces", Ns)).Value);
    }
}

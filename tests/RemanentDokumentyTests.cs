/*
 * Tests inventory summaries, exports and the documents that book differences in WSRemanent.
 * Migawka builds a branch, a warehouse with one commission location and a snapshot of three
 * articles, and returns their ids. The expected figures come straight from the snapshot's stan,
 * policzono and cena values.
 */
using System;
using System.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class RemanentDokumentyTests
{
    const string Service = "WSRemanent", Ns = "http://inventory-services.example/";

    static string[] L(string m, string b) => Soap.Strings(Soap.Call(Service, Ns, m, b));
    static string V(string m, params object[] v) => Soap.Call(Service, Ns, m, X(v)).Value;

    static (string, string, string[]) Migawka()
    {
        string f = Sql($"insert into filia (skrot) values ('{Soap.Unique("R")}') returning filia_id"), m = Sql($"insert into magazyn (filia_id) values ({f}) returning nr_mag"),
            l = Sql($"insert into lokalizacja (nr_mag, nazwa, komis) values ({m}, 'K', 'T') returning lok_id"), g = Sql($"insert into remanent_migawka (nr_mag, filia_id) values ({m}, {f}) returning mig_id");
        // Each tuple is stan, policzono, cena, location. r[0] is the first character of the tuple,
        // which only holds the whole stock because every stan is one digit. The rows are 5 counted
        // 7 at 2, 4 counted 1 at 10, and 3 uncounted at 1 on the commission location.
        return (f, m, new[] { "5, 7, 2, null", "4, 1, 10, null", $"3, null, 1, {l}" }.Select(r => Sql($"with a as (insert into artykul (prefiks, indeks) values ('RB', '{Soap.Unique("")}') returning art_id), " +
            $"s as (insert into stan_magazynowy (art_id, nr_mag, stan) select art_id, {m}, {r[0]} from a) insert into remanent_snapshot (mig_id, art_id, nr_mag, stan, policzono, cena, lok_id) " +
            $"select {g}, art_id, {m}, {r} from a returning art_id")).ToArray());
    }

    [Fact]
    public void SummariesAndExportsCompareCountedWithStock()
    {
        var (f, m, _) = Migawka();
        // Market: stock value 5*2 + 4*10 = 50, counted 7*2 + 1*10 = 24, surplus 2*2 = 4, shortage
        // 3*10 = 30. Commission: one uncounted article worth 3. An unknown warehouse returns zeros
        // and blanks.
        Assert.Equal("2|2|50,00|24,00|4,00|30,00 1|0|3,00||0,00|0,00 0|0||||", $"{V("PodsumowanieRemRyn", "nr_magazynu", m)} {V("PodsumowanieRemKomis", "nr_magazynu", m)} {V("PodsumowanieRemRyn", "nr_magazynu", -1)}");
        Assert.Equal((2, 1, 3), (L("ZaladujArtykulyDoEksportuRemanentRyn", $"<nr_magazynu>{m}</nr_magazynu><tylko_roznice>true</tylko_roznice>").Length,
            L("ZaladujArtykulyDoEksportuRemanentKomis", $"<nr_magazynu>{m}</nr_magazynu><tylko_roznice>false</tylko_roznice>").Length, L("RaportStanowMagRemanentRyn", $"<nr_magazynu>{m}</nr_magazynu>").Length));
        var t = Soap.Rows(Soap.Call(Service, Ns, "ZaladujSnapshotEksportRyn", $"<filia_id>{f}</filia_id><filtr/><data_dodania>{DateTime.Today:yyyy-MM-dd}</data_dodania><tylko_niezerowe>true</tylko_niezerowe><tryb>2</tryb>"));
        // The two differences are -30.00 and 4.00. Ordinal order puts the minus sign first.
        Assert.Equal("-30.00 4.00", string.Join(" ", t.Select(r => r["wartosc_roznicy"]).Order(StringComparer.Ordinal)));
    }

    [Fact]
    public void DocumentsBookTheDifferencesOnClosing()
    {
        var (f, m, a) = Migawka();
        string Utworz() => V("UtworzDokumentyRemanentRyn", "nr_waluty", 1, "sposob_podsumowania", 0, "filia_id", f, "uzyt_id", 0);
        // Closes the single document of the given kind for the branch.
        string Zamknij(string r) => V("ZamknijMinusRemRyn", "dok_id", L("ZaladujPlusyMinusyRyn", $"<rodzaj>{r}</rodzaj><filia_id>{f}</filia_id>").Single().Split('|')[0], "uzyt_id", 0,
            "sposob_podsumowania", 0, "filia_id", f, "remanentKomisu", "false");
        // A second creation returns false and an unknown kind returns -1. The two closings differ,
        // so the repeated +R closing gives -1. Stock ends at the counted 7 and 1.
        Assert.Equal(("true", "false", "-1", "-1", "7.000 1.000"), (Utworz(), Utworz(), V("UtworzPustyDokRemRyn", "rodzaj", "X", "nr_waluty", 1, "nr_magazynu", m, "filia_id", f, "uzyt_id", 0),
            Zamknij("+R") == Zamknij("-R") ? "" : Zamknij("+R"), Sql($"select string_agg(stan::text, ' ' order by art_id) from stan_magazynowy where art_id in ({a[0]}, {a[1]})")));
    }
}

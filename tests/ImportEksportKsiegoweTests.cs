/*
 * Covers the accounting exports of WSImportEksport, the payment lookups, the JPK and GTU codes,
 * the sync queue and the PBR2 lists. Most tests seed their own data through Dane and then call one
 * method after another on the same ids. R runs a method and joins the chosen columns of each row
 * with "|", so one string comparison checks a whole row. V returns only the text value of a call.
 */
using System;
using System.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class ImportEksportKsiegoweTests
{
    const string Service = "WSImportEksport", Ns = "http://selrotro.pl/";

    static string V(string m, string b = "") => Soap.Call(Service, Ns, m, b)?.Value;
    static string[] R(string m, string b, params string[] c) => Soap.Rows(Soap.Call(Service, Ns, m, b)).Select(r => string.Join("|", c.Select(k => r[k]))).ToArray();
    /// <summary>
    /// Produces the &lt;int&gt; list that the id-array parameters expect. An id such as -1, which
    /// matches no row, is simply absent from the results.
    /// </summary>
    static string I(params object[] ids) => string.Concat(ids.Select(i => $"<int>{i}</int>"));

    /// <summary>
    /// Tuple fields: contractor k; articles a1 at rate 1 and a2 at rate 2; documents fa (typ FA),
    /// pg (typ PG) and pz (a PZ); base number nr; day d. od and Od give the period under the
    /// parameter names data_od/data_do and dataOd/dataDo, with both bounds equal to d.
    /// </summary>
    static (string k, string a1, string a2, string fa, string pg, string pz, string nr, string d, string od, string Od) Dane()
    {
        // The day is a random offset from a fixed base, and nr is unique. Filtering by that day
        // therefore picks up only this test's documents.
        string d = new DateTime(2200, 1, 1).AddDays(Random.Shared.Next(150000)).ToString("yyyy-MM-dd"), nr = Soap.Unique("FA"), k = Sql($"insert into kontrahent (skrot) values ('{nr}') returning kontr_id");
        string A(string s) => Sql($"insert into artykul (prefiks, indeks, nr_stawki, gtu) values ('IE', '{Soap.Unique("")}', {s}, '{Soap.Unique("G")}') returning art_id");
        string D(string t) => Sql($"insert into dokument (kontr_id, typ, nr_dokumentu, data) values ({k}, '{t}', '{nr}{t}', '{d}') returning dok_id");
        string a1 = A("1"), a2 = A("2"), fa = D("FA"), pg = D("PG"), pz = Sql($"insert into dokument_magazynowy (rodzaj, data) values ('PZ', '{d}') returning dokmag_id");
        // fa holds a1 2×10 = 20 at rate 1 and a2 1×5 = 5 at rate 2. pg holds a1 1×4 = 4. pz holds
        // a2 2×5 = 10 at rate 2.
        Sql($"insert into dokument_pozycja (dok_id, art_id, ilosc, cena, nr_stawki) values ({fa}, {a1}, 2, 10, 1), ({fa}, {a2}, 1, 5, 2), ({pg}, {a1}, 1, 4, 1);" +
           $"insert into dokmag_pozycja (dokmag_id, art_id, ilosc, cena, nr_stawki) values ({pz}, {a2}, 2, 5, 2)");
        return (k, a1, a2, fa, pg, pz, nr + "FA", d, X("data_od", d, "data_do", d), X("dataOd", d, "dataDo", d));
    }

    [Fact]
    public void RaksExport()
    {
        var x = Dane();
        // The FA gets one row per VAT rate: 5 at 5% gives 0.25, and 20 at 23% gives 4.60. Rodzaj
        // 70 leaves the PG out. ObliczIloscDokumentow still counts both documents of the day.
        Assert.Equal(new[] { $"{x.fa}|5|0.25", $"{x.fa}|23|4.60" }, R("ZaladujDokumentyRaks", x.od + X("rodzaj", 70), "dok_id", "stawka", "vat"));
        Assert.Equal("2", V("ObliczIloscDokumentow", x.od));
        // Articles export the rate as a percentage: a1 (nr_stawki 1) gives 23 and a2 (nr_stawki 2)
        // gives 5.
        Assert.Equal(new[] { $"{x.a1}|23", $"{x.a2}|5" }, R("ZaladujArtykulyRaks", X("lista_art", I(x.a1, x.a2)), "art_id", "stawka"));
        Assert.Equal(new[] { x.k }, R("ZaladujKontrahentowRaks", X("lista_kontr", I(x.k, -1)), "kontr_id"));
    }

    [Fact]
    public void CdnOptimaExportAndPayments()
    {
        var x = Dane();
        // Sales limited to FA and FK give the FA alone: netto 20 + 5 = 25.00 and VAT 4.60 + 0.25 =
        // 4.85. Rodzaj 80 instead selects the PG at 4.00.
        Assert.Equal(new[] { $"{x.fa}|25.00|4.85" }, R("EksportCDNOPtimaSprzedaz", x.Od + X("typyDokumentow", "FA,FK"), "dok_id", "netto", "vat"));
        Assert.Equal(new[] { $"{x.pg}|4.00" }, R("ZaladujDokumentyCDN", x.od + X("rodzaj", 80), "dok_id", "netto"));
        Assert.Equal(new[] { $"{x.a1}|20.00", $"{x.a2}|5.00" }, R("EksportCDNOPtimaPozycje", X("doksp_id", x.fa), "art_id", "netto"));
        Assert.Equal(new[] { x.k }, R("EksportCDNOptimaKontrahent", x.Od + X("paragony", "false"), "kontr_id"));
        // The purchase is the PZ: netto 2×5 = 10.00 and VAT 10×5% = 0.50.
        Assert.Equal(new[] { $"{x.pz}|10.00|0.50" }, R("EksportCDNOPtimaZakup", x.Od, "dokmag_id", "netto", "vat"));
        // The debt carries nr + "FA", which is the FA's document number, so payments join to that
        // document. It owes 30 with 10 paid, and one repayment of 10 is dated d.
        string s = Sql($"with w as (insert into wierzytelnosc (kontr_id, nr_dokumentu, kwota, zaplacono, termin_platnosci) values ({x.k}, '{x.nr}', 30, 10, now()) returning wierz_id) " +
            $"insert into splata (wierz_id, kwota, kwota_pln, data) select wierz_id, 10, 10, '{x.d}' from w returning splata_id");
        // The amount still to pay is 30 − 10 = 20.00.
        Assert.Equal(new[] { "20.00" }, R("ZwrocDaneDoZaplatyNew", X("numerFaktury", x.nr, "typ", "FA"), "do_zaplaty"));
        // Of the two ids sent, only the FA has a repayment.
        Assert.Equal(new[] { $"{x.fa}|{s}" }, R("EkportCDNOptimaPlatnosci", X("rodzaj", "", "idDokumentow", $"{x.fa},{x.pg}", "splacona", 2), "dok_id", "splata_id"));
        Assert.Equal(new[] { $"{s}|{x.nr}" }, R("ZwrocSplatyZaOkres", x.Od, "splata_id", "nr_dokumentu"));
    }

    [Fact]
    public void JpkAndGtuCodes()
    {
        var x = Dane();
        string g = Sql($"select gtu from artykul where art_id = {x.a2}");
        // The contractor procedures, the document GTU rows and the purchase procedure feed the
        // three code strings below. Only a2's GTU is added to gtu_definicja.
        Sql($"insert into procedury_vat_kontrahent values ({x.k}, true, false, false, true); insert into gtu_dokument (dok_id, doc_type, kod) values ({x.fa}, 'FA', 'GTU_07'), ({x.pz}, 'FZ', 'GTU_12');" +
           $"insert into procedury_vat_dokument_zak (dokmag_id, imp, mpp) values ({x.pz}, true, false); insert into gtu_definicja (rodzaj, kod) values ('A', '{g}')");
        Assert.Equal("TPMPP", V("ZwrocKodyJpkKontrahenta", X("kontrId", x.k)));
        // The sales codes concatenate the document's GTU with the contractor's procedures. The
        // purchase codes concatenate the PZ's GTU with its IMP flag.
        Assert.Equal("GTU_07MPPTP", V("ZwrocKodyJpkSprzedaz", X("id", x.fa)));
        Assert.Equal("GTU_12IMP", V("ZwrocKodyJpkZakup", X("id", x.pz)));
        Assert.Equal(18, V("GetGtuCodesOfDocument", X("dokId", x.fa)).Length);
        // UpdateArticleGtuToNull clears a1's code, which has no gtu_definicja row, and keeps a2's.
        // With coalesce, the aggregate then reads "|" + g.
        V("UpdateArticleGtuToNull");
        Assert.Equal("|" + g, Sql($"select string_agg(coalesce(gtu, ''), '|' order by art_id) from artykul where art_id in ({x.a1}, {x.a2})"));
    }

    [Fact]
    public void OptimaSyncQueue()
    {
        var x = Dane();
        // Taking the highest queue id first means the later filter sees only rows queued by this
        // test.
        string od = Sql("select coalesce(max(id), 0) from optima_kolejka");
        V("OpticSync_AddEditContrahent", X("contrahentsId", I(x.k, -1)));
        V("OpticSync_AddDocument", X("documentsId", I(x.fa, x.pg), "documentsType", "<char>70</char><char>80</char>"));
        V("OpticSync_AddCashRaport", X("raportId", I(7)));
        V("OpticSync_AddRegularRaport", X("dateTime", x.d + "T15:00:00"));
        // Each queue row is kind + object id + document type + date. Contractor -1 adds no row.
        // The two type codes give F and P. The regular report keeps only the date, with no time
        // part.
        Assert.Equal($"K{x.k};D{x.fa}F;D{x.pg}P;C7;R{x.d}", Sql($"select string_agg(concat(rodzaj, obiekt_id, typ_dok, data), ';' order by id) from optima_kolejka where id > {od}"));
    }

    [Fact]
    public void Pbr2Export()
    {
        // b is the next free discount-base id. The contractor's country ZZ and the unique prefix
        // mark this test's rows among those the PBR2 lists return.
        string p = Soap.Unique("P"), b = Sql("select coalesce(max(baza), 0) + 1 from baza_rabatowa"), k = Sql($"insert into kontrahent (skrot, panstwo) values ('{p}', 'ZZ') returning kontr_id");
        string a = Sql($"insert into prefiks (prefiks, oferowany) values ('{p}', 'T'); insert into baza_rabatowa values ({b}, 'Kat');" +
            $"insert into artykul (prefiks, indeks, aktywny, usluga) values ('{p}', '1', 'N', 'N'), ('{p}', '2', 'T', 'T'), ('{p}', '3', 'T', 'N') returning art_id");
        // With all three filters on, only index 3 passes.
        Assert.Equal(new[] { "3" }, R("ReturnArticlesToExportPBR2", X("prefix", p, "onlyActive", "true", "onlyOffered", "true", "cargoOnly", "true"), "indeks"));
        // The other PBR2 lists take no filter and return every row, so they are checked with
        // Contains.
        Assert.Contains(k, R("ReturnContrahentsToExportPBR2", "", "kontr_id"));
        Assert.Contains($"{b}|Kat", R("ReturnCategoriesToExportPBR2", "", "id", "nazwa"));
        Assert.Contains(p, R("ReturnAttributesToExportPBR2", "", "prefiks"));
    }
}

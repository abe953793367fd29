/*
 * Runs the WSImportEksport day exports against a seeded day and checks the amounts they report.
 * Dane writes one contractor, one article, one depot, two invoices and one PZ receipt, all dated
 * on one random day. Both tests then ask for exactly that day, so only the seeded documents are
 * summed. XpertisExportDate is read as a plain SOAP result. The JPK methods return a base64 XML
 * file, which Jpk decodes.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class ImportEksportJpkTests
{
    const string Service = "WSImportEksport", Ns = "http://selrotro.pl/";

    /// <summary>
    /// Each tuple in the values list is (ilosc, cena, nr_stawki). Invoice 1 is 2×10 at rate 1 plus
    /// 1×50 at rate 3, netto 70. Invoice 2 is 1×100 at rate 1, netto 100. The PZ is 3×20 at rate 1,
    /// netto 60.
    /// </summary>
    static (string dzien, string u, string mag) Dane()
    {
        // The day is a random offset of up to 30000 days from a fixed base. This keeps separate
        // runs on separate days, so the day totals below stay exact.
        string u = Soap.Unique("J"), d = $"{new DateTime(2200, 1, 1).AddDays(Random.Shared.Next(30000)):yyyy-MM-dd}";
        string k = Soap.Sql($"insert into kontrahent (skrot, nazwa, nip) values ('{u}', 'Firma {u}', '123-456-78-90') returning kontr_id");
        string a = Soap.Sql($"insert into artykul (prefiks, indeks, nazwa, gtu) values ('JPK', '{u}', 'Towar', 'GTU_07') returning art_id");
        string m = Soap.Sql($"insert into magazyn (nazwa) values ('{u}') returning nr_mag");
        foreach (var (n, poz) in new[] { (1, "(2, 10, 1), (1, 50, 3)"), (2, "(1, 100, 1)") })
            Soap.Sql($"with d as (insert into dokument (kontr_id, nr_dokumentu, data) values ({k}, '{u}/{n}', '{d}') returning dok_id) " +
                $"insert into dokument_pozycja (dok_id, art_id, ilosc, cena, nr_stawki) select dok_id, {a}, x, y, z from d, (values {poz}) v(x, y, z)");
        Soap.Sql($"with d as (insert into dokument_magazynowy (rodzaj, numer, data, nr_mag, kontr_id) values ('PZ', '{u}/PZ', '{d}', {m}, {k}) returning dokmag_id) " +
            $"insert into dokmag_pozycja (dokmag_id, art_id, ilosc, cena, nr_stawki) select dokmag_id, {a}, 3, 20, 1 from d");
        return (d, u, m);
    }

    static XElement Jpk(string method, string query)
    {
        var r = Soap.Call(Service, Ns, method, $"<query>{query}</query>");
        // An empty result becomes null, which is what the unsupported v9 request asserts.
        // Otherwise the value is base64 of UTF-8 XML, and a leading byte-order mark is trimmed
        // before parsing.
        return string.IsNullOrEmpty(r?.Value) ? null : XDocument.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(r.Value)).TrimStart('\uFEFF')).Root;
    }

    static string[] All(XElement x, string name) => x.Descendants().Where(e => e.Name.LocalName == name).Select(e => e.Value).ToArray();

    [Fact]
    public void XpertisExportsTheDaysDocumentsPerVersion()
    {
        var (d, u, _) = Dane();
        XElement Dto(int type, int version) => Soap.Call(Service, Ns, "XpertisExportDate", $"<date>{d}</date><type>{type}</type><version>{version}</version>");
        var v1 = Dto(0, 1);
        // The VAT follows from the seed. Invoice 1 is 20×0.23 + 50×0.08 = 8.60, and invoice 2 is
        // 100×0.23 = 23.00. So the figures imply 23% for rate 1 and 8% for rate 3.
        Assert.Equal(new[] { "70.00", "100.00" }, All(v1, "Netto"));
        Assert.Equal(new[] { "8.60", "23.00" }, All(v1, "Vat"));
        // Version 1 carries no Nip. Version 4 adds the currency and the contractor's NIP.
        Assert.Empty(All(v1, "Nip"));
        var v4 = Dto(0, 4);
        Assert.Equal(new[] { "PLN", "PLN" }, All(v4, "Waluta"));
        Assert.Equal("123-456-78-90", All(v4, "Nip")[0]);
        // Type 1 returns the warehouse documents of the day, so only the PZ number comes back.
        Assert.Equal(new[] { $"{u}/PZ" }, All(Dto(1, 7), "Numer"));
    }

    [Fact]
    public void JpkFilesFollowTheirSchemas()
    {
        var (d, u, m) = Dane();
        string okres = $"<DateFrom>{d}</DateFrom><DateTo>{d}</DateTo>";
        var fa = Jpk("ExportJpkFa", okres + "<ExportVersion>v4</ExportVersion>");
        Assert.Equal("http://jpk.mf.gov.pl/wzor/2022/02/17/02171/", fa.Name.NamespaceName);
        Assert.Equal(new[] { "2" }, All(fa, "LiczbaFaktur"));
        // P_13_1 holds only the rate-1 netto of each invoice, 20 and 100. P_15 is the gross total:
        // 70 + 8.60 and 100 + 23.
        Assert.Equal(new[] { "20.00", "100.00" }, All(fa, "P_13_1"));
        Assert.Equal(new[] { "78.60", "123.00" }, All(fa, "P_15"));
        Assert.Null(Jpk("ExportJpkFa", okres + "<ExportVersion>v9</ExportVersion>"));
        var mag = Jpk("ExportJpkMag", okres + $"<DepotId>{m}</DepotId>");
        Assert.Equal(new[] { u }, All(mag, "Magazyn"));
        // SumaPZ is the PZ netto, 3×20.
        Assert.Equal(new[] { "60.00" }, All(mag, "SumaPZ"));
        var v7 = Jpk("ExportJpkV7M", okres);
        // Each invoice lists the article's GTU_07 code once.
        Assert.Equal(new[] { "1", "1" }, All(v7, "GTU_07"));
        // PodatekNalezny is the VAT of both invoices, 8.60 + 23.00. K_43 equals the PZ's VAT,
        // 60×0.23 = 13.80.
        Assert.Equal(new[] { "31.60" }, All(v7, "PodatekNalezny"));
        Assert.Equal(new[] { "13.80" }, All(v7, "K_43"));
    }
}

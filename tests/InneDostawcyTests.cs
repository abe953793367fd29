/*
 * Tests the online-supplier methods of WSInne: connection data and configuration, request logging,
 * supplier records and priority, and article and invoice mapping. K creates a contractor with a
 * unique abbreviation and an interface number. The methods then address that contractor by either
 * its id or its interface number.
 */
using Xunit;

namespace ProfiBiznesWS.Tests;

public class InneDostawcyTests
{
    const string Service = "WSInne";
    /// <summary>
    /// A single argument is sent as the raw body. Several arguments are passed to X as a list of
    /// names and values.
    /// </summary>
    static string C(string m, params object[] p) => Soap.Call(Service, "http://erp-vendor.example/", m, p.Length == 1 ? $"{p[0]}" : X(p))?.Value;
    /// <summary>
    /// The unsigned shift keeps the interface number non-negative.
    /// </summary>
    static (string, string, int) K() { var s = Soap.Unique("OS"); int i = s.GetHashCode() >>> 1; return (Sql($"insert into kontrahent (skrot, nr_interfejsu) values ('{s}', {i}) returning kontr_id"), s, i); }

    [Fact]
    public void Config()
    {
        var (k, s, i) = K();
        Sql($"insert into dostawca_online (kontr_id, filia_id, rodzaj, dane_polaczenia) values ({k}, 1, 'I', 'f|u')");
        C("SaveSupplierConfiguration", "contractorId", k, "configuration", "c");
        // Both the configuration and the FTP data are read from the same supplier row, so one
        // EndsWith checks them together.
        Assert.EndsWith($"{i}f|ucfu", C("GetSupplierConfiguration", "contractorId", k, "branchId", 1) + C("GetSupplierFTPAccessData", "contractorId", k));
        Assert.Contains(s, C("GetSuppliersForOrderPipeline", "branchId", 1));
        // LogRequest returns the request id that LogResponse then fills in. The stored row joins
        // method, request and response into "3qr".
        C("LogResponse", "requestId", C("LogRequest", "method", 3, "supplierInterfaceId", i, "request", "q"), "requestResponse", "r");
        Assert.Equal("3qr", Sql($"select concat(metoda, zadanie, odpowiedz) from dostawca_komunikat where nr_interfejsu = {i}"));
    }

    [Fact]
    public void Suppliers()
    {
        var (k, s, i) = K(); var (k2, _, _) = K();
        // Both contractors get a supplier record, and d is the id of the first one.
        foreach (var x in new[] { k, k2 }) C("InsertSupplier", $"<supplier>{X("kontr_id", x, "filia_id", 1, "rodzaj", "I", "uprawnienia", 6)}</supplier>");
        var d = Sql($"select dos_id from dostawca_online where kontr_id = {k}");
        C("SynchronizeSuppliersPriority", $"<newPriority><OnlinePriorityDBO>{X("dos_id", d, "priorytet", 8)}</OnlinePriorityDBO></newPriority>");
        // The supplier found by abbreviation starts with its dos_id followed by its contractor id.
        Assert.StartsWith(d + k, C("GetSupplierByAbbreviation", "abbreviation", s));
        Assert.Contains(s, C("GetListOfSuppliersByActionPermission", "permissionType", 4));
        C("DeleteSupplier", "dos_id", d);
        // After DeleteSupplier, the contractor no longer counts as an online supplier.
        Assert.Equal("false", C("CheckIfContractorIsOnlineSupplier", "kontr_id", k));
    }

    [Fact]
    public void Articles()
    {
        var (k, _, i) = K(); var m = Soap.Unique("");
        var a = Sql($"insert into artykul (prefiks, indeks, nr_motonet) values ('OS', '{m}', '{m}') returning art_id");
        // The mapping is saved and then updated, so only the "Update" symbol remains.
        foreach (var f in new[] { "Save", "Update" }) C(f + "SupplierArticleIdMapping", "kontrId", k, "artId", a, "symbol", f + m);
        // The supplier article id is looked up by interface number i. An unknown motonet number
        // gives 0.
        Assert.Equal($"Update{m}{a}0", C("GetSupplierArticleId", "supplierId", i, "artId", a) + C("GetPBRArticleId", "motonetNumber", m) + C("GetPBRArticleId", "motonetNumber", "?"));
        Sql($"insert into dokument_magazynowy (rodzaj, kontr_id, nr_fak_dostawcy) values ('PZD', {k}, 'F1')");
        // F1 is already stored as a PZD supplier invoice for k, so only F2 is reported missing.
        Assert.Equal("F2", C("GetInvoicesNotExistingInDatabase", Soap.Array("importedInvoices", "F1", "F2") + X("kontr_id", k)));
    }
}

/*
 * Tests the WSECommerce service, which works with a login token. A token is issued for a user
 * seeded with an md5 password, and it stops working when it is altered or the user is deactivated.
 * Contractors are created with a common and an invoice address and found again by FiksNumber and
 * MotonetNumber or by NIP. Updates change only the fields sent. Responses carry Status, Message
 * and DataObject, and Get reads them along element paths.
 */
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class ECommerceTests
{
    const string Ns = "http://ws.example/";

    static XElement Call(string method, string body) => Soap.Call("WSECommerce", Ns, method, body);
    /// <summary>
    /// Walks a slash-separated path of child elements in Ns, and a missing step yields null rather
    /// than throwing.
    /// </summary>
    static string Get(XElement e, string path)
    {
        foreach (var name in path.Split('/'))
            e = e?.Element(XName.Get(name, Ns));
        return e?.Value;
    }

    /// <summary>
    /// Inserts the user with the md5 of the password, then logs in, and the returned DataObject is
    /// the token.
    /// </summary>
    static string Token(string login = null)
    {
        login ??= Soap.Unique("ec");
        Soap.Sql($"insert into uzytkownik (login, haslo) values ('{login}', md5('tajne'))");
        return Get(Call("GetToken", $"<login>{login}</login><pass>tajne</pass>"), "DataObject");
    }

    /// <summary>
    /// Builds an address element whose name is derived from the city.
    /// </summary>
    static string Adres(string tag, string miasto) => $"<{tag}><Name>{miasto} sp.</Name><City>{miasto}</City><PostCode>00-001</PostCode><CountryCode>POL</CountryCode></{tag}>";

    /// <summary>
    /// The email element is present by default, and passing an empty string leaves it out
    /// altogether.
    /// </summary>
    static XElement Create(string token, string skrot, string nip, string email = "<Email>a@b.pl</Email>") =>
        Call("CreateContractor", $"<token>{token}</token><newContractorData><Name>Sklep {skrot}</Name><ShortName>{skrot}</ShortName>{email}<NIP>{nip}</NIP>" +
            Adres("CommonAddress", "Radom") + Adres("InvoiceAddress", "Kielce") + "</newContractorData>");

    [Fact]
    public void GetToken_IsRefusedForgedOrForInactiveUser()
    {
        var login = Soap.Unique("ec");
        var token = Token(login);
        // A valid token with an unknown NIP gives NOTFOUND, not an authorisation error.
        Assert.Equal("NOTFOUND", Get(Call("GetContractorByNip", $"<token>{token}</token><nip>0000000001</nip>"), "Status"));
        Assert.Equal("AUTHERROR", Get(Call("GetToken", $"<login>{login}</login><pass>zle</pass>"), "Status"));
        // Prefixing A changes the token, and it is rejected with this message.
        Assert.Equal("Token Autoryzujacy jest nieprawidlowy!", Get(Call("GetContractorByNip", $"<token>A{token}</token><nip>1</nip>"), "Message"));
        // Deactivating the user invalidates a token that was issued earlier.
        Soap.Sql($"update uzytkownik set aktywny = 'N' where login = '{login}'");
        Assert.Equal("Token nieważny!", Get(Call("GetContractorByNip", $"<token>{token}</token><nip>1</nip>"), "Message"));
    }

    [Fact]
    public void GetContractor_ByFiksMotonetAndByNip()
    {
        var token = Token();
        // The NIP of a contains a dash, while the NIP of b is digits only.
        var a = Create(token, Soap.Unique("A"), "111-" + Soap.Unique(""));
        var b = Create(token, Soap.Unique("B"), "222" + Soap.Unique(""));
        // Looks the contractor up with the FiksNumber and MotonetNumber returned when it was
        // created.
        var found = Call("GetContractor", $"<token>{token}</token><fiks>{Get(a, "DataObject/FiksNumber")}</fiks><nr_motonet>{Get(a, "DataObject/MotonetNumber")}</nr_motonet>");
        Assert.Equal(Get(a, "DataObject/Id"), Get(found, "DataObject/Id"));
        Assert.Equal("Kielce", Get(found, "DataObject/InvoiceAddress/City"));
        var byNip = Call("GetContractorByNip", $"<token>{token}</token><nip>{Get(b, "DataObject/NIP")}</nip>");
        Assert.Equal(Get(b, "DataObject/ShortName"), Get(byNip, "DataObject/ShortName"));
        // An empty nr_motonet gives ERROR.
        Assert.Equal("ERROR", Get(Call("GetContractor", $"<token>{token}</token><fiks>1</fiks><nr_motonet></nr_motonet>"), "Status"));
    }

    [Fact]
    public void UpdateContractorData_ChangesGivenFieldsOnly()
    {
        var token = Token();
        var c = Create(token, Soap.Unique("U"), "333");
        // keys ends with an open MotonetNumber tag, so each call appends the number and the
        // closing tag itself.
        string id = Get(c, "DataObject/Id"), keys = $"<Id>{id}</Id><FiksNumber>{Get(c, "DataObject/FiksNumber")}</FiksNumber><MotonetNumber>";
        var r = Call("UpdateContractorData", $"<token>{token}</token><contractorData>{keys}{Get(c, "DataObject/MotonetNumber")}</MotonetNumber><Email>nowy@b.pl</Email>" +
            "<InvoiceAddress><City>Opole</City></InvoiceAddress></contractorData>");
        Assert.Equal("SUCCESS", Get(r, "Status"));
        // Only the email and the invoice city change, while the invoice name and the common city
        // keep their values.
        Assert.Equal("nowy@b.pl|Opole|Kielce sp.|Radom", Soap.Sql($"select email || '|' || fakt_miejscowosc || '|' || fakt_nazwa || '|' || miejscowosc from kontrahent where kontr_id = {id}"));
        // An unknown MotonetNumber gives NOTFOUND.
        Assert.Equal("NOTFOUND", Get(Call("UpdateContractorData", $"<token>{token}</token><contractorData>{keys}000000</MotonetNumber></contractorData>"), "Status"));
    }

    [Fact]
    public void CreateContractor_AssignsNumbersAndRequiresEmail()
    {
        var token = Token();
        var a = Create(token, Soap.Unique("C"), "444");
        var b = Create(token, Soap.Unique("D"), "555");
        Assert.Matches("^[0-9]{6}$", Get(a, "DataObject/MotonetNumber"));
        // Each contractor gets its own FiksNumber.
        Assert.NotEqual(Get(a, "DataObject/FiksNumber"), Get(b, "DataObject/FiksNumber"));
        Assert.Equal("Radom|POL|Kielce", Soap.Sql($"select miejscowosc || '|' || panstwo || '|' || fakt_miejscowosc from kontrahent where kontr_id = {Get(b, "DataObject/Id")}"));
        // Without an Email element the create fails with ERROR and a message naming Email.
        var bad = Create(token, Soap.Unique("E"), "666", "");
        Assert.Equal("ERROR", Get(bad, "Status"));
        Assert.Contains("Email", Get(bad, "Message"));
    }
}

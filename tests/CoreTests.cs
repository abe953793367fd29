/*
 * Runs the module service end to end over SOAP and checks the access cookie, a configuration
 * value, the module, report and component lists, file download, error logging and WSDL output.
 * Most expected values are read straight from files under Soap.Src and compared with what the
 * matching web method returns. The service under test must therefore be serving that same source
 * folder.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class CoreTests
{
    /// <summary>
    /// Namespace for the WSModuly calls; the other services in these tests use their own
    /// namespaces.
    /// </summary>
    const string Moduly = "http://pbws.example/";

    [Fact]
    public void AccessCheckPassesAFreshCookieAndRefusesNoneOrAStaleOne()
    {
        // The call is refused with no cookie, with a cookie stamped three hours ago, and with a
        // value that cannot be read. A refused call yields null instead of a result element.
        Assert.Null(Soap.Call("WSModuly", Moduly, "PobierzListeModulow", cookie: null));
        Assert.Null(Soap.Call("WSModuly", Moduly, "PobierzListeModulow", cookie: Soap.Cookie(DateTime.Now.AddHours(-3))));
        Assert.Null(Soap.Call("WSModuly", Moduly, "PobierzListeModulow", cookie: "bad"));
    }

    [Fact]
    public void TestPathOfertaAnswersTheOfertaPHSetting()
    {
        // The expected value comes from the OfertaPH appSettings entry. Single throws if that key
        // is missing or duplicated, so the test fails before the service is called.
        var setting = XDocument.Load(Path.Combine(Soap.Src, "Web.config")).Descendants("add")
            .Single(e => (string)e.Attribute("key") == "OfertaPH").Attribute("value").Value;
        Assert.Equal(setting, Soap.Call("WSZwroty", "http://services.example/", "TestPathOferta").Value);
    }

    [Fact]
    public void ModuleAndComponentListsHaveOneLinePerRowOfTheirFiles()
    {
        var moduly = new DataSet();
        moduly.ReadXml(Path.Combine(Soap.Src, "ListaModulow.XML"));
        var expected = moduly.Tables[0].Rows.Cast<DataRow>()
            .Select(r => string.Join("|", new[] { "NazwaModulu", "Opis", "wersja", "plik", "typModulu", "instalacja" }.Select(c => r[c]))).ToArray();
        // Requiring more than one row stops an empty or one-row file from passing the comparison
        // trivially.
        Assert.True(expected.Length > 1);
        Assert.Equal(expected, Soap.Strings(Soap.Call("WSModuly", Moduly, "PobierzListeModulow")));
        // PobierzListeRaportow is expected to return exactly the same lines as the module list.
        Assert.Equal(expected, Soap.Strings(Soap.Call("WSModuly", Moduly, "PobierzListeRaportow")));

        var skladniki = new DataSet();
        skladniki.ReadXml(Path.Combine(Soap.Src, "ListaSkladnikowSys.XML"));
        Assert.Equal(skladniki.Tables[0].Rows.Cast<DataRow>().Select(r => r["NazwaPliku"] + "|" + r["Wersja"]),
            Soap.Strings(Soap.Call("WSModuly", Moduly, "PobierzListeSkaldnikowSys")));
    }

    [Fact]
    public void PobierzPlikReturnsAFileOfTheApplicationFolderAndNullOutsideIt()
    {
        var plik = Soap.Call("WSModuly", Moduly, "PobierzPlik", "<NazwaPliku>ListaSkladnikowSys.XML</NazwaPliku>");
        Assert.Equal(File.ReadAllBytes(Path.Combine(Soap.Src, "ListaSkladnikowSys.XML")), Convert.FromBase64String(plik.Value));
        // Both a relative path that climbs out of the folder and a file that does not exist give
        // null.
        Assert.Null(Soap.Call("WSModuly", Moduly, "PobierzPlik", "<NazwaPliku>../start.sh</NazwaPliku>"));
        Assert.Null(Soap.Call("WSModuly", Moduly, "PobierzPlik", "<NazwaPliku>brak.txt</NazwaPliku>"));
    }

    [Fact]
    public void AMethodThatThrowsIsRecordedInTheErrorLog()
    {
        var log = Path.Combine(Soap.Src, "App_Data", "elmah.log");
        var marker = Guid.NewGuid().ToString("N");
        // The GUID in the query string makes the log line unique to this run. The body's
        // mismatched closing tag means the server cannot read the request.
        var response = Soap.Post("WSModuly.asmx?" + marker, Moduly, "PobierzPlik",
            Soap.Envelope(Moduly, "PobierzPlik", "<NazwaPliku>x</Nazwa>"), Soap.Cookie(DateTime.Now));
        Assert.False(response.IsSuccessStatusCode);
        // Log lines are tab-separated: exception type, then request path with query, then message.
        Assert.Contains(File.ReadAllLines(log), l => l.Contains($"SoapException\t/WSModuly.asmx?{marker}\tServer was unable to read request"));
    }

    [Fact]
    public void EveryServiceInTheBuildServesItsWsdl()
    {
        var http = new HttpClient();
        // Every .asmx file in the source folder must answer its ?WSDL request with status 200.
        foreach (var asmx in Directory.GetFiles(Soap.Src, "*.asmx"))
            Assert.Equal(HttpStatusCode.OK, http.GetAsync($"{Soap.Url}/{Path.GetFileName(asmx)}?WSDL").Result.StatusCode);
    }
}

global using static ProfiBiznesWS.Tests.Soap;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ProfiBiznesWS.Tests;

/// <summary>
/// SOAP 1.1 client for the running service (PBWS_URL, default http://127.0.0.1:8090) with the auth cookie.
/// </summary>
public static class Soap
{
    /// <summary>Branch 1 and warehouse 1, which tests use as given, exist even on a fresh database, so no test's own gets their numbers.</summary>
    static Soap() => Sql("insert into filia (filia_id, skrot) values (1, 'F1') on conflict do nothing; select setval('filia_filia_id_seq', (select max(filia_id) from filia)); " +
        "insert into magazyn (nr_mag, filia_id) values (1, 1) on conflict do nothing; select setval('magazyn_nr_mag_seq', (select max(nr_mag) from magazyn))");

    public static readonly string Url = Environment.GetEnvironmentVariable("PBWS_URL") ?? "http://127.0.0.1:8090";
    public static readonly string Src = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../src"));
    static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromMinutes(2) };

    /// <summary>The auth cookie for the given client time: HH Ax#N mm C#yO ss, DES, Base64.</summary>
    public static string Cookie(DateTime time)
    {
        using var des = DES.Create();
        des.Key = des.IV = Encoding.ASCII.GetBytes("KEY1KEY2");
        var plain = Encoding.UTF8.GetBytes($"{time:HH}Ax#N{time:mm}C#yO{time:ss}");
        return Convert.ToBase64String(des.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length));
    }

    public static string Envelope(string ns, string method, string body) =>
        $"<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><{method} xmlns=\"{ns}\">{body}</{method}></soap:Body></soap:Envelope>";

    public static HttpResponseMessage Post(string path, string ns, string method, string envelope, string cookie)
    {
        var request = new HttpRequestMessage(HttpMethod.Post, $"{Url}/{path}") { Content = new StringContent(envelope, Encoding.UTF8, "text/xml") };
        request.Headers.Add("SOAPAction", $"\"{ns}{method}\"");
        if (cookie != null)
            request.Headers.Add("Cookie", "auth=" + cookie);
        return Http.Send(request);
    }

    /// <summary>Calls a method with a fresh cookie (or the given one) and returns its result element, null when absent.</summary>
    public static XElement Call(string service, string ns, string method, string body = "", string cookie = "") =>
        Respond(service, ns, method, body, cookie)?.Element(XName.Get(XmlConvert.EncodeLocalName(method) + "Result", ns));

    /// <summary>The method's whole response element (result and out parameters); a MessageName with spaces travels as
    /// such in the SOAPAction and XML-encoded (_x0020_) in the element names.</summary>
    public static XElement Respond(string service, string ns, string method, string body = "", string cookie = "")
    {
        var element = XmlConvert.EncodeLocalName(method);
        var response = Post(service + ".asmx", ns, method, Envelope(ns, element, body), cookie == "" ? Cookie(DateTime.Now) : cookie);
        var xml = XDocument.Parse(response.Content.ReadAsStringAsync().Result);
        var fault = xml.Descendants().FirstOrDefault(e => e.Name.LocalName == "Fault");
        if (fault != null)
            throw new Exception(fault.ToString());
        return xml.Descendants(XName.Get(element + "Response", ns)).FirstOrDefault();
    }

    public static string[] Strings(XElement result) => result.Elements().Select(e => e.Value).ToArray();

    /// <summary>The rows of a DataTable result (its diffgram), each as column name to value.</summary>
    public static Dictionary<string, string>[] Rows(XElement result) =>
        result.Descendants().Where(e => e.Name.LocalName == "diffgram").Elements().Elements()
            .Select(r => r.Elements().ToDictionary(c => c.Name.LocalName, c => c.Value)).ToArray();

    /// <summary>Parameter elements from name, value pairs.</summary>
    public static string X(params object[] p) => string.Concat(p.Chunk(2).Select(c => $"<{c[0]}>{c[1]}</{c[0]}>"));

    /// <summary>XML elements of a string array parameter.</summary>
    public static string Array(string name, params object[] items) =>
        $"<{name}>{string.Concat(items.Select(i => $"<string>{i}</string>"))}</{name}>";

    /// <summary>XML elements of an int array parameter.</summary>
    public static string Ints(string name, params object[] ids) => $"<{name}>{string.Concat(ids.Select(i => $"<int>{i}</int>"))}</{name}>";

    /// <summary>Runs SQL in the service's database through psql and returns the first column of the first row.</summary>
    public static string Sql(string sql)
    {
        var psql = new ProcessStartInfo("psql", new[] { "-h", "127.0.0.1", "-U", "pbws", "-d", "pbws", "-tAq", "-v", "ON_ERROR_STOP=1", "-c", sql }) { RedirectStandardOutput = true };
        psql.Environment["PGPASSWORD"] = "pbws";
        using var process = Process.Start(psql);
        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        Assert.Equal(0, process.ExitCode);
        return output.Split('\n')[0];
    }

    public static int Id(string sql) => int.Parse(Sql(sql));

    public static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N")[..8];
}

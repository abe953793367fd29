// Stand-in for the supplier's (MP) consignment SOAP service (another company's server), also the remote that WSKomis.ZwrocWartoscKomisu asks:
// listens on 127.0.0.1:<port> and answers SOAP 1.1 calls (namespace http://mp.example/) from its store, the files in <dir> read at each call:
// konta.csv fiks;motonet;pin (logins), faktury.csv fiks;numer;prefiks.indeks;ilosc;cena (consignment invoices), skasowane.csv
// fiks;numer;prefiks.indeks (positions deleted at MP). It appends reported sales to sprzedaz.csv (fiks;poz_id|prefiks.indeks|ilosc|cena;domawianie,
// a position once) and downloaded invoices to pobrane.csv (fiks;numer). A bad login is a SOAP fault, or Autoryzacja false.
// Usage: KomisMPStandIn <port> <dir>
using System.Globalization;
using System.Net;
using System.Xml.Linq;

XNamespace n = "http://mp.example/", s = "http://schemas.xmlsoap.org/soap/envelope/";
string Sciezka(string f) => Path.Combine(args[1], f);
string[][] Plik(string f, string fiks) => (File.Exists(Sciezka(f)) ? File.ReadAllLines(Sciezka(f)) : []).Select(w => w.Split(';')).Where(w => w[0] == fiks).ToArray();
decimal D(string x) => decimal.Parse(x, CultureInfo.InvariantCulture);
IEnumerable<XElement> Teksty(IEnumerable<string> t) => t.Select(x => new XElement(n + "string", x));
var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{args[0]}/");
listener.Start();
while (true)
{
    var c = listener.GetContext();
    XElement odp;
    try
    {
        var m = XDocument.Load(c.Request.InputStream).Descendants(s + "Body").Elements().First();
        string P(string e) => (string?)m.Element(n + e) ?? "";
        string f = P("fiks"), metoda = m.Name.LocalName;
        bool ok = Plik("konta.csv", f).Any(w => w[1] == P("motonet") && w[2] == P("pin"));
        var faktury = Plik("faktury.csv", f);
        var pobrane = Plik("pobrane.csv", f).Select(w => w[1]).ToArray();
        var sprzedane = Plik("sprzedaz.csv", f).Select(w => w[1].Split('|')).ToArray();
        if (!ok && metoda is not ("Test" or "OdczytajFakturyKomisoweNiepobrane"))
            throw new Exception("Błędne dane logowania");
        object wynik = metoda switch
        {
            "Test" => "OK",
            "ZafakturujSprzedazKomis" => m.Element(n + "pozycje")!.Elements().Select(e => e.Value).Where(p => !sprzedane.Any(x => x[0] == p.Split('|')[0]))
                .Count(p => { File.AppendAllText(Sciezka("sprzedaz.csv"), $"{f};{p};{P("domawianie")}\n"); return true; }),
            "OdczytajFakturyKomisoweNiepobrane" => new[] { new XElement(n + "Autoryzacja", ok), new XElement(n + "Blad", ""),
                new XElement(n + "Dokumenty", Teksty(faktury.Select(w => w[1]).Distinct().Where(x => ok && !pobrane.Contains(x)))) },
            "OdczytajFaktureKomisowa" => Teksty(faktury.Where(w => w[1] == P("numer")).Select(w => $"{w[2]}|{w[3]}|{w[4]}").ToArray()
                .Select(x => { File.AppendAllText(Sciezka("pobrane.csv"), $"{f};{P("numer")}\n"); return x; }).ToArray()),
            "ZwrocSkasowanePozycjeKomisu" => Teksty(Plik("skasowane.csv", f).Select(w => $"{w[1]}|{w[2]}")),
            "ZwrocWartoscKomisu" => (faktury.Sum(w => D(w[3]) * D(w[4])) - sprzedane.Sum(x => D(x[2]) * D(x[3]))).ToString("0.00", CultureInfo.InvariantCulture),
            _ => throw new Exception("Nieznana metoda " + metoda)
        };
        odp = new XElement(n + (metoda + "Response"), new XElement(n + (metoda + "Result"), wynik));
    }
    catch (Exception e)
    {
        c.Response.StatusCode = 500;
        odp = new XElement(s + "Fault", new XElement("faultcode", "soap:Server"), new XElement("faultstring", e.Message));
    }
    c.Response.ContentType = "text/xml; charset=utf-8";
    using (var w = c.Response.OutputStream)
        new XDocument(new XElement(s + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", s), new XElement(s + "Body", odp))).Save(w);
}

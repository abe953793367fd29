using System;
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace SelroTro.UslugiZewnetrzne
{
    /// <summary>
    /// Klient usługi komisowej dostawcy MP (SOAP 1.1, przestrzeń http://mp.example/) pod adresem WS1, zapasowo WS2, z danymi logowania klienta.
    /// </summary>
    public class CLDostawcaKomisMP
    {
        public static readonly XNamespace N = "http://mp.example/";
        static readonly XNamespace S = "http://schemas.xmlsoap.org/soap/envelope/";
        protected readonly string _ws1, _ws2, _fiks, _motonet, _pin;

        public CLDostawcaKomisMP(string ws1, string ws2, string fiks, string motonet, string pin)
        {
            _ws1 = ws1; _ws2 = ws2; _fiks = fiks; _motonet = motonet; _pin = pin;
        }

        /// <summary>Pierwszy odpowiadający adres (WS1, potem WS2); "aaa", gdy żaden nie odpowiada.</summary>
        public string ZwrocAktywnyAdresWS()
        {
            foreach (string a in new[] { _ws1, _ws2 })
                try { Wywolaj(a, "Test"); return a; } catch { }
            return "aaa";
        }

        /// <summary>Zgłasza sprzedane pozycje komisu do zafakturowania; zwraca liczbę nowo przyjętych przez MP.</summary>
        public string ZafakturujSprzedazKomis(string[] pozycje, bool domawianie) => Wywolaj(ZwrocAktywnyAdresWS(), "ZafakturujSprzedazKomis",
            Login(new XElement(N + "pozycje", pozycje.Select(p => new XElement(N + "string", p))), new XElement(N + "domawianie", domawianie))).Value;

        /// <summary>Numery faktur komisowych jeszcze niepobranych przez klienta.</summary>
        public NiepobraneDokumentyOdpowiedz OdczytajFakturyKomisoweNiepobrane()
        {
            XElement w = Wywolaj(ZwrocAktywnyAdresWS(), "OdczytajFakturyKomisoweNiepobrane", Login());
            return new NiepobraneDokumentyOdpowiedz { Autoryzacja = (bool)w.Element(N + "Autoryzacja"), Blad = w.Element(N + "Blad").Value, Dokumenty = Teksty(w.Element(N + "Dokumenty")) };
        }

        /// <summary>Pozycje skasowane w MP z komisu klienta, "numer_faktury|prefiks.indeks".</summary>
        public string[] ZwrocSkasowanePozycje() => Teksty(Wywolaj(_ws1, "ZwrocSkasowanePozycjeKomisu", Login()));

        /// <summary>Wartość komisu klienta u partnera pod adresem WS1.</summary>
        public string ZwrocWartoscKomisu() => Wywolaj(_ws1, "ZwrocWartoscKomisu", Login()).Value;

        protected object[] Login(params object[] reszta) =>
            new object[] { new XElement(N + "fiks", _fiks), new XElement(N + "motonet", _motonet), new XElement(N + "pin", _pin) }.Concat(reszta).ToArray();

        protected static string[] Teksty(XElement e) => e.Elements().Select(x => x.Value).ToArray();

        /// <summary>Wywołuje metodę usługi pod adresem (limit 30 s) i zwraca element jej wyniku; błąd SOAP jako wyjątek z jego treścią.</summary>
        protected static XElement Wywolaj(string adres, string metoda, params object[] parametry)
        {
            var r = (HttpWebRequest)WebRequest.Create(adres);
            r.Method = "POST";
            r.ContentType = "text/xml; charset=utf-8";
            r.Timeout = 30000;
            r.Headers["SOAPAction"] = "\"" + N + metoda + "\"";
            using (var s = r.GetRequestStream())
                new XDocument(new XElement(S + "Envelope", new XElement(S + "Body", new XElement(N + metoda, parametry)))).Save(s);
            try
            {
                using (var o = r.GetResponse().GetResponseStream())
                    return XDocument.Load(o).Descendants(N + (metoda + "Result")).First();
            }
            catch (WebException e) when (e.Response != null)
            {
                throw new Exception(XDocument.Load(e.Response.GetResponseStream()).Descendants("faultstring").First().Value);
            }
        }
    }
}

using System.Xml.Linq;

namespace SelroTro.UslugiZewnetrzne
{
    /// <summary>Klient faktur komisowych MP.</summary>
    public class CLDostawcaFakturaMP : CLDostawcaKomisMP
    {
        public CLDostawcaFakturaMP(string ws1, string ws2, string fiks, string motonet, string pin) : base(ws1, ws2, fiks, motonet, pin) { }

        /// <summary>Pozycje faktury komisowej "prefiks.indeks|ilosc|cena"; MP oznacza ją jako pobraną.</summary>
        public string[] OdczytajFakture(string numer) => Teksty(Wywolaj(ZwrocAktywnyAdresWS(), "OdczytajFaktureKomisowa", Login(new XElement(N + "numer", numer))));
    }
}

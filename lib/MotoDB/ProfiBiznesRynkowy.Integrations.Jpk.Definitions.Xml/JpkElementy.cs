/*
 * Builds loose XmlElements for JPK parts whose element names depend on the data, to be attached
 * through XmlAnyElement properties. Element creates one element with text and can append it to a
 * parent. SekcjaMag uses Element to build a whole JPK_MAG section tree inside a single document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using SelroTro.Ogolne.Integracje.Accounting.Jpk;

namespace ProfiBiznesRynkowy.Integrations.Jpk.Definitions.Xml
{
    /// <summary>Elementy JPK o nazwach zależnych od danych (kwoty w stawkach, GTU, sekcje JPK_MAG).</summary>
    public static class JpkElementy
    {
        /// <summary>Element z wartością (data jako xs:date, liczba w zapisie XML); bez wartości pusty.</summary>
        public static XmlElement Element(string ns, string nazwa, object wartosc, XmlNode rodzic = null)
        {
            // An element without a parent gets a new XmlDocument of its own. With a parent, it is
            // created in the parent's document so that AppendChild accepts it.
            XmlElement e = (rodzic?.OwnerDocument ?? new XmlDocument()).CreateElement(nazwa, ns);
            // Dates keep only the day, and decimals use the culture-independent XmlConvert form,
            // so 12.5m gives 12.5. Anything else goes through Convert.ToString, which gives empty
            // text for null.
            e.InnerText = wartosc is DateTime d ? d.ToString("yyyy-MM-dd") : wartosc is decimal l ? XmlConvert.ToString(l) : Convert.ToString(wartosc);
            rodzic?.AppendChild(e);
            return e;
        }

        /// <summary>Sekcja JPK_MAG rodzaju r (PZ, WZ, RW): *Wartosc dokumentów, *Wiersz pozycji, *Ctrl.</summary>
        public static XmlElement SekcjaMag(string ns, string r, List<PozycjaMagJpk> pozycje)
        {
            // Section root. Its children come in this order: all *Wartosc blocks, then all *Wiersz
            // rows, then one *Ctrl.
            XmlElement s = Element(ns, r, null);
            bool pz = r == "PZ";
            // Writes one *Wartosc block per document number. Its date and contractor come from the
            // group's first position, and its value is the sum of the positions. PZ uses
            // DataOtrzymaniaPZ and Dostawca; other kinds use DataWydania plus r and OdbiorcaWZ. RW
            // gets no contractor element.
            foreach (var g in pozycje.GroupBy(p => p.Numer))
            {
                XmlElement w = Element(ns, r + "Wartosc", null, s);
                Element(ns, "Numer" + r, g.Key, w);
                Element(ns, "Data" + r, g.First().Data, w);
                Element(ns, "Wartosc" + r, g.Sum(p => p.Wartosc), w);
                Element(ns, pz ? "DataOtrzymaniaPZ" : "DataWydania" + r, g.First().Data, w);
                if (r != "RW")
                    Element(ns, pz ? "Dostawca" : "OdbiorcaWZ", g.First().Kontrahent, w);
            }
            foreach (PozycjaMagJpk p in pozycje)
            {
                XmlElement w = Element(ns, r + "Wiersz", null, s);
                Element(ns, "Numer2" + r, p.Numer, w);
                Element(ns, "KodTowaru" + r, p.Kod, w);
                Element(ns, "NazwaTowaru" + r, p.Nazwa, w);
                // The parentheses apply the suffix to both branches, giving IloscPrzyjetaPZ,
                // IloscWydanaWZ or IloscWydanaRW.
                Element(ns, (pz ? "IloscPrzyjeta" : "IloscWydana") + r, p.Ilosc, w);
                Element(ns, "JednostkaMiary" + r, p.Jm, w);
                Element(ns, "CenaJedn" + r, p.Cena, w);
                Element(ns, "WartoscPozycji" + r, p.Wartosc, w);
            }
            XmlElement c = Element(ns, r + "Ctrl", null, s);
            // Liczba counts distinct document numbers, not rows, so three positions on two
            // documents give 2. Suma adds every position's value, and an empty list yields 0 and
            // 0.
            Element(ns, "Liczba" + r, pozycje.Select(p => p.Numer).Distinct().Count(), c);
            Element(ns, "Suma" + r, pozycje.Sum(p => p.Wartosc), c);
            return s;
        }
    }
}

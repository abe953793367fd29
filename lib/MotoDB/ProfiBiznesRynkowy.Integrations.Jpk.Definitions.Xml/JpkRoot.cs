/*
 * Base of every JPK file class. It holds the form code, schema version, variant and etd namespace
 * passed by the subclass constructor, plus the etd namespace constants that subclasses choose
 * from.
 */
using System.Reflection;
using System.Xml.Serialization;

namespace ProfiBiznesRynkowy.Integrations.Jpk.Definitions.Xml
{
    /// <summary>Korzeń pliku JPK: kod, wersja i wariant formularza oraz przestrzeń etd typów wspólnych (Identyfikator, Adres).</summary>
    public abstract class JpkRoot
    {
        public const string Etd16 = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2016/01/25/eD/DefinicjeTypy/";
        public const string Etd18 = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2018/08/24/eD/DefinicjeTypy/";
        public const string Etd20 = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2020/03/11/eD/DefinicjeTypy/";

        protected JpkRoot(string kod, string wersja, int wariant, string etd)
        {
            Kod = kod;
            Wersja = wersja;
            Wariant = wariant;
            Etd = etd;
        }

        /// <summary>
        /// XmlIgnore keeps these metadata values out of the serialized file; they feed
        /// KodFormularza and the header instead.
        /// </summary>
        [XmlIgnore] public string Kod { get; }
        [XmlIgnore] public string Wersja { get; }
        [XmlIgnore] public int Wariant { get; }
        [XmlIgnore] public string Etd { get; }
        /// <summary>
        /// Reads the XmlRoot namespace of the concrete class by reflection. A subclass without an
        /// XmlRoot attribute would throw a NullReferenceException here.
        /// </summary>
        [XmlIgnore] public string Ns => GetType().GetCustomAttribute<XmlRootAttribute>().Namespace;
    }
}

/*
 * Root of a JPK_MAG file. Dokumenty takes prebuilt section elements, such as those from
 * JpkElementy.SekcjaMag, and writes them verbatim after Magazyn, so they must already carry this
 * class's Ns.
 */
using System.Xml;
using System.Xml.Serialization;

namespace ProfiBiznesRynkowy.Integrations.Jpk.Definitions.Xml
{
    /// <summary>Plik JPK_MAG (1): magazyn i sekcje PZ, WZ, RW (budowane przez JpkElementy.SekcjaMag).</summary>
    [XmlRoot("JPK", Namespace = "http://jpk.mf.gov.pl/wzor/2016/03/09/03093/")]
    public class JpkMag : JpkRoot
    {
        public JpkMag() : base("JPK_MAG (1)", "1-0", 1, Etd16)
        {
        }

        public Naglowek Naglowek { get; set; }
        public Podmiot1 Podmiot1 { get; set; }
        public string Magazyn { get; set; }
        [XmlAnyElement] public XmlElement[] Dokumenty { get; set; }
    }
}

/*
 * Podmiot1 of a JPK_V7M file. The rola attribute defaults to Podatnik, and the element wraps one
 * OsobaNiefizyczna element.
 */
using System.Xml.Serialization;

namespace ProfiBiznesRynkowy.Integrations.Jpk.Definitions.Xml
{
    /// <summary>Podmiot1 JPK_V7M (rola Podatnik, osoba niefizyczna).</summary>
    public class Podmiot1V7
    {
        [XmlAttribute("rola")] public string Rola { get; set; } = "Podatnik";
        public OsobaNiefizyczna OsobaNiefizyczna { get; set; }
    }
}

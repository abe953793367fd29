/*
 * Variant 1 of JPK_FA, with its own XmlRoot namespace and the Etd16 type namespace.
 */
using System.Xml.Serialization;

namespace ProfiBiznesRynkowy.Integrations.Jpk.Definitions.Xml
{
    /// <summary>Plik JPK_FA (1).</summary>
    [XmlRoot("JPK", Namespace = "http://jpk.mf.gov.pl/wzor/2016/03/09/03095/")]
    public class JpkFa1 : JpkFa
    {
        public JpkFa1() : base("JPK_FA (1)", 1, Etd16)
        {
        }
    }
}

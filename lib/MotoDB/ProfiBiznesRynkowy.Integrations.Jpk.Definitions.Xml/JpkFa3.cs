/*
 * Variant 3 of JPK_FA, with its own XmlRoot namespace and the Etd18 type namespace.
 */
using System.Xml.Serialization;

namespace ProfiBiznesRynkowy.Integrations.Jpk.Definitions.Xml
{
    /// <summary>Plik JPK_FA (3).</summary>
    [XmlRoot("JPK", Namespace = "http://jpk.mf.gov.pl/wzor/2019/09/27/09271/")]
    public class JpkFa3 : JpkFa
    {
        public JpkFa3() : base("JPK_FA (3)", 3, Etd18)
        {
        }
    }
}

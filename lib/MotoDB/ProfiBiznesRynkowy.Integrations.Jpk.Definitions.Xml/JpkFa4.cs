/*
 * Variant 4 of JPK_FA, with its own XmlRoot namespace and the Etd18 type namespace.
 */
using System.Xml.Serialization;

namespace ProfiBiznesRynkowy.Integrations.Jpk.Definitions.Xml
{
    /// <summary>Plik JPK_FA (4).</summary>
    [XmlRoot("JPK", Namespace = "http://jpk.mf.gov.pl/wzor/2022/02/17/02171/")]
    public class JpkFa4 : JpkFa
    {
        public JpkFa4() : base("JPK_FA (4)", 4, Etd18)
        {
        }
    }
}

/*
 * Variant 2 of JPK_FA, with its own XmlRoot namespace and the Etd16 type namespace.
 */
using System.Xml.Serialization;

namespace ProfiBiznesRynkowy.Integrations.Jpk.Definitions.Xml
{
    /// <summary>Plik JPK_FA (2).</summary>
    [XmlRoot("JPK", Namespace = "http://jpk.mf.gov.pl/wzor/2016/10/26/10261/")]
    public class JpkFa2 : JpkFa
    {
        public JpkFa2() : base("JPK_FA (2)", 2, Etd16)
        {
        }
    }
}

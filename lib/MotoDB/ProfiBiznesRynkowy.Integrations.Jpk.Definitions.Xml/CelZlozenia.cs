using System.Xml.Serialization;

namespace ProfiBiznesRynkowy.Integrations.Jpk.Definitions.Xml
{
    /// <summary>CelZlozenia: 1 złożenie (poz tylko w JPK_V7M).</summary>
    public class CelZlozenia
    {
        [XmlAttribute("poz")] public string Poz { get; set; }
        [XmlText] public int Wartosc { get; set; } = 1;
    }
}

/*
 * Written as a KodFormularza element whose text is Wartosc and whose attributes are kodSystemowy
 * and wersjaSchemy. JpkNaglowek.Kod fills it from the root's code and version.
 */
using System.Xml.Serialization;

namespace ProfiBiznesRynkowy.Integrations.Jpk.Definitions.Xml
{
    /// <summary>KodFormularza z atrybutami kodSystemowy i wersjaSchemy.</summary>
    public class KodFormularza
    {
        [XmlAttribute("kodSystemowy")] public string KodSystemowy { get; set; }
        [XmlAttribute("wersjaSchemy")] public string WersjaSchemy { get; set; }
        [XmlText] public string Wartosc { get; set; }
    }
}

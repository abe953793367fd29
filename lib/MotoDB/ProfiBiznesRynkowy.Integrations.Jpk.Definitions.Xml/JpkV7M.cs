/*
 * Root of a JPK_V7M file, with schema version 1-2E, variant 1 and the Etd20 namespace. Naglowek,
 * Podmiot1 and Ewidencja are written in that order.
 */
using System.Xml.Serialization;

namespace ProfiBiznesRynkowy.Integrations.Jpk.Definitions.Xml
{
    /// <summary>Plik JPK_V7M (1): nagłówek, podmiot i ewidencja (bez części deklaracyjnej).</summary>
    [XmlRoot("JPK", Namespace = "http://crd.gov.pl/wzor/2020/05/08/9393/")]
    public class JpkV7M : JpkRoot
    {
        public JpkV7M() : base("JPK_V7M (1)", "1-2E", 1, Etd20)
        {
        }

        public NaglowekV7 Naglowek { get; set; }
        public Podmiot1V7 Podmiot1 { get; set; }
        public Ewidencja Ewidencja { get; set; }
    }
}

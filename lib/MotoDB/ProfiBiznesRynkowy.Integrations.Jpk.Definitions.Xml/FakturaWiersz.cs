/*
 * One JPK_FA position row, linked to its invoice by P_2B, which holds the invoice number. P_12
 * holds the rate as text, and typ is null from variant 3 on.
 */
using System.Xml.Serialization;

namespace ProfiBiznesRynkowy.Integrations.Jpk.Definitions.Xml
{
    /// <summary>Wiersz faktury JPK_FA.</summary>
    public class FakturaWiersz
    {
        [XmlAttribute("typ")] public string Typ { get; set; }
        public string P_2B { get; set; }
        public string P_7 { get; set; }
        public string P_8A { get; set; }
        public decimal P_8B { get; set; }
        public decimal P_9A { get; set; }
        public decimal P_11 { get; set; }
        public string P_12 { get; set; }
    }
}

/*
 * Holds the JPK_V7M ledger. The XmlElement attributes write each list item directly as
 * SprzedazWiersz or ZakupWiersz siblings with no wrapper element, and each control block follows
 * its rows.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ProfiBiznesRynkowy.Integrations.Jpk.Definitions.Xml
{
    /// <summary>Ewidencja JPK_V7M: wiersze i sumy sprzedaży i zakupu.</summary>
    public class Ewidencja
    {
        [XmlElement("SprzedazWiersz")] public List<SprzedazWiersz> Sprzedaz { get; set; }
        public SprzedazCtrl SprzedazCtrl { get; set; }
        [XmlElement("ZakupWiersz")] public List<ZakupWiersz> Zakup { get; set; }
        public ZakupCtrl ZakupCtrl { get; set; }
    }
}

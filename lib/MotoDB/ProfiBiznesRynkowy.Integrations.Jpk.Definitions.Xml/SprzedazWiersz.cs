/*
 * One JPK_V7M sales row. The fixed fields come first, followed by Pola, whose prebuilt elements
 * are written verbatim, so their own names and namespace decide what appears in the file.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace ProfiBiznesRynkowy.Integrations.Jpk.Definitions.Xml
{
    /// <summary>Wiersz sprzedaży JPK_V7M; GTU_xx i kwoty K_xx jako elementy dowolne.</summary>
    public class SprzedazWiersz
    {
        public int LpSprzedazy { get; set; }
        public string NrKontrahenta { get; set; }
        public string NazwaKontrahenta { get; set; }
        public string DowodSprzedazy { get; set; }
        [XmlElement(DataType = "date")] public DateTime DataWystawienia { get; set; }
        [XmlAnyElement] public XmlElement[] Pola { get; set; }
    }
}

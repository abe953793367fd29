/*
 * Serializable shape of one JPK_FA invoice, filled by JpkFaExportQueryHandler. Elements are
 * written in property order, so the rate-specific amounts in Kwoty land between P_6 and P_15.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace ProfiBiznesRynkowy.Integrations.Jpk.Definitions.Xml
{
    /// <summary>Faktura JPK_FA (typ="G" i stawki StawkiPodatku do (2), KodWaluty od (3)); kwoty w stawkach P_13_x/P_14_x jako elementy dowolne.</summary>
    public class Faktura
    {
        /// <summary>
        /// This is null for variants 3 and 4, which removes the attribute.
        /// </summary>
        [XmlAttribute("typ")] public string Typ { get; set; }
        public string KodWaluty { get; set; }
        /// <summary>
        /// DataType date writes only the day, without a time part.
        /// </summary>
        [XmlElement(DataType = "date")] public DateTime P_1 { get; set; }
        public string P_2A { get; set; }
        public string P_3A { get; set; }
        public string P_3B { get; set; }
        public string P_3C { get; set; }
        public string P_3D { get; set; }
        public string P_4B { get; set; }
        public string P_5B { get; set; }
        [XmlElement(DataType = "date")] public DateTime P_6 { get; set; }
        /// <summary>
        /// XmlAnyElement writes these prebuilt elements verbatim, so they must already carry the
        /// file's namespace; the handler takes that namespace from jpk.Ns.
        /// </summary>
        [XmlAnyElement] public XmlElement[] Kwoty { get; set; }
        public decimal P_15 { get; set; }
        /// <summary>
        /// The handler leaves P_16 to P_106E_3 at their default false, and they are written as
        /// false.
        /// </summary>
        public bool P_16 { get; set; }
        public bool P_17 { get; set; }
        public bool P_18 { get; set; }
        /// <summary>
        /// This is a string rather than a bool so that null can omit it. The handler sets "false"
        /// from variant 3 on and null before that.
        /// </summary>
        public string P_18A { get; set; }
        public bool P_19 { get; set; }
        public bool P_20 { get; set; }
        public bool P_21 { get; set; }
        public bool P_22 { get; set; }
        public bool P_23 { get; set; }
        public bool P_106E_2 { get; set; }
        public bool P_106E_3 { get; set; }
        public string RodzajFaktury { get; set; }
    }
}

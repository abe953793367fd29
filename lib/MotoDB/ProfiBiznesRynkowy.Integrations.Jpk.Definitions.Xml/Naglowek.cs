/*
 * JPK header, written in property order. CelZlozenia starts as a new default instance, so it is
 * always written. DataOd and DataDo carry only the day, while DataWytworzeniaJPK keeps its time,
 * and a null DomyslnyKodWaluty is left out.
 */
using System.Xml.Serialization;

namespace ProfiBiznesRynkowy.Integrations.Jpk.Definitions.Xml
{
    /// <summary>Nagłówek JPK_FA(1)–(4) i JPK_MAG(1) (DomyslnyKodWaluty tylko w FA(1), FA(2) i MAG(1)).</summary>
    public class Naglowek
    {
        public KodFormularza KodFormularza { get; set; }
        public int WariantFormularza { get; set; }
        public CelZlozenia CelZlozenia { get; set; } = new CelZlozenia();
        public System.DateTime DataWytworzeniaJPK { get; set; }
        [XmlElement(DataType = "date")] public System.DateTime DataOd { get; set; }
        [XmlElement(DataType = "date")] public System.DateTime DataDo { get; set; }
        public string DomyslnyKodWaluty { get; set; }
        public string KodUrzedu { get; set; }
    }
}

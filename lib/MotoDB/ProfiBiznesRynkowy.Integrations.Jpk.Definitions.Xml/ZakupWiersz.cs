/*
 * One JPK_V7M purchase row made of fixed elements only. DataZakupu is written as a date without
 * time, and K_42 and K_43 follow as plain decimals.
 */
using System.Xml.Serialization;

namespace ProfiBiznesRynkowy.Integrations.Jpk.Definitions.Xml
{
    /// <summary>Wiersz zakupu JPK_V7M (K_42 netto, K_43 VAT pozostałych nabyć).</summary>
    public class ZakupWiersz
    {
        public int LpZakupu { get; set; }
        public string NrDostawcy { get; set; }
        public string NazwaDostawcy { get; set; }
        public string DowodZakupu { get; set; }
        [XmlElement(DataType = "date")] public System.DateTime DataZakupu { get; set; }
        public decimal K_42 { get; set; }
        public decimal K_43 { get; set; }
    }
}


/*
 * Header of a JPK_V7M file. NazwaSystemu has a fixed default, CelZlozenia starts with Poz set to
 * P_7, and Rok and Miesiac give the period instead of a date range.
 */
namespace ProfiBiznesRynkowy.Integrations.Jpk.Definitions.Xml
{
    /// <summary>Nagłówek JPK_V7M: okres jako rok i miesiąc.</summary>
    public class NaglowekV7
    {
        public KodFormularza KodFormularza { get; set; }
        public int WariantFormularza { get; set; }
        public System.DateTime DataWytworzeniaJPK { get; set; }
        public string NazwaSystemu { get; set; } = "ProfiBiznes";
        public CelZlozenia CelZlozenia { get; set; } = new CelZlozenia { Poz = "P_7" };
        public string KodUrzedu { get; set; }
        public int Rok { get; set; }
        public int Miesiac { get; set; }
    }
}


/*
 * Address of the reporting entity as written inside Podmiot1. KodKraju defaults to PL, and
 * Wojewodztwo, Powiat and Gmina default to empty strings rather than null, so XmlSerializer still
 * writes those elements.
 */
namespace ProfiBiznesRynkowy.Integrations.Jpk.Definitions.Xml
{
    /// <summary>AdresPodmiotu (etd:TAdresPolski); województwa, powiatu i gminy baza nie zna (puste).</summary>
    public class Adres
    {
        public string KodKraju { get; set; } = "PL";
        public string Wojewodztwo { get; set; } = "";
        public string Powiat { get; set; } = "";
        public string Gmina { get; set; } = "";
        public string Ulica { get; set; }
        public string NrDomu { get; set; }
        public string Miejscowosc { get; set; }
        public string KodPocztowy { get; set; }
        public string Poczta { get; set; }
    }
}

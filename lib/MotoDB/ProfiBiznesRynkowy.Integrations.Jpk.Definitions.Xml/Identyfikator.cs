
/*
 * Entity identifier inside Podmiot1, filled by JpkNaglowek.Podmiot with the company's NIP and
 * name.
 */
namespace ProfiBiznesRynkowy.Integrations.Jpk.Definitions.Xml
{
    /// <summary>IdentyfikatorPodmiotu (etd:TIdentyfikatorOsobyNiefizycznej).</summary>
    public class Identyfikator
    {
        public string NIP { get; set; }
        public string PelnaNazwa { get; set; }
    }
}


/*
 * Purchase control block: the number of purchase rows and the total of PodatekNaliczony.
 */
namespace ProfiBiznesRynkowy.Integrations.Jpk.Definitions.Xml
{
    /// <summary>Suma kontrolna zakupu.</summary>
    public class ZakupCtrl
    {
        public int LiczbaWierszyZakupow { get; set; }
        public decimal PodatekNaliczony { get; set; }
    }
}

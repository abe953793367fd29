
/*
 * Sales control block: the number of sales rows and the total of PodatekNalezny.
 */
namespace ProfiBiznesRynkowy.Integrations.Jpk.Definitions.Xml
{
    /// <summary>Suma kontrolna sprzedaży.</summary>
    public class SprzedazCtrl
    {
        public int LiczbaWierszySprzedazy { get; set; }
        public decimal PodatekNalezny { get; set; }
    }
}

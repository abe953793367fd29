
/*
 * Row control block: the number of FakturaWiersz rows and the sum of their P_11 values.
 */
namespace ProfiBiznesRynkowy.Integrations.Jpk.Definitions.Xml
{
    /// <summary>Suma kontrolna wierszy faktur.</summary>
    public class FakturaWierszCtrl
    {
        public int LiczbaWierszyFaktur { get; set; }
        public decimal WartoscWierszyFaktur { get; set; }
    }
}


/*
 * Invoice control block: the invoice count and the sum of the invoices' P_15 values, both computed
 * by the handler.
 */
namespace ProfiBiznesRynkowy.Integrations.Jpk.Definitions.Xml
{
    /// <summary>Suma kontrolna faktur.</summary>
    public class FakturaCtrl
    {
        public int LiczbaFaktur { get; set; }
        public decimal WartoscFaktur { get; set; }
    }
}


/*
 * Rate table for JPK_FA variants 1 and 2. The handler creates it with the defaults 0.23, 0.08 and
 * 0.05, with zero for Stawka4 and Stawka5.
 */
namespace ProfiBiznesRynkowy.Integrations.Jpk.Definitions.Xml
{
    /// <summary>Stawki podatku JPK_FA(1) i (2).</summary>
    public class StawkiPodatku
    {
        public decimal Stawka1 { get; set; } = 0.23m;
        public decimal Stawka2 { get; set; } = 0.08m;
        public decimal Stawka3 { get; set; } = 0.05m;
        public decimal Stawka4 { get; set; } = 0.00m;
        public decimal Stawka5 { get; set; } = 0.00m;
    }
}

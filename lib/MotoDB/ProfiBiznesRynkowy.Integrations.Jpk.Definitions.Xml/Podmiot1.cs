
namespace ProfiBiznesRynkowy.Integrations.Jpk.Definitions.Xml
{
    /// <summary>Podmiot1 JPK_FA i JPK_MAG: identyfikator i adres (elementy w przestrzeni etd wersji).</summary>
    public class Podmiot1
    {
        public Identyfikator IdentyfikatorPodmiotu { get; set; }
        public Adres AdresPodmiotu { get; set; }
    }
}


/*
 * Taxpayer block inside Podmiot1V7, whose elements are written in the order NIP, PelnaNazwa,
 * Email.
 */
namespace ProfiBiznesRynkowy.Integrations.Jpk.Definitions.Xml
{
    /// <summary>Podatnik JPK_V7M: NIP, nazwa, e-mail.</summary>
    public class OsobaNiefizyczna
    {
        public string NIP { get; set; }
        public string PelnaNazwa { get; set; }
        public string Email { get; set; }
    }
}

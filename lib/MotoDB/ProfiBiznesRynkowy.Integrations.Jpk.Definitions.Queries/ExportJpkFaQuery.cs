using ProfiBiznesRynkowy.Integrations.Jpk.Definitions.Abstractions;

namespace ProfiBiznesRynkowy.Integrations.Jpk.Definitions.Queries
{
    /// <summary>
    /// Zapytanie o JPK_FA: okres i wersja schemy ("v1"…"v4"; inna: brak pliku).
    /// </summary>
    public class ExportJpkFaQuery : JpkQuery
    {
        public string ExportVersion { get; set; }
    }
}

using ProfiBiznesRynkowy.Integrations.Jpk.Definitions.Abstractions;

namespace ProfiBiznesRynkowy.Integrations.Jpk.Definitions.Queries
{
    /// <summary>
    /// Zapytanie o JPK_MAG(1): okres i magazyn (nr_mag).
    /// </summary>
    public class ExportJpkMagQuery : JpkQuery
    {
        public int DepotId { get; set; }
    }
}

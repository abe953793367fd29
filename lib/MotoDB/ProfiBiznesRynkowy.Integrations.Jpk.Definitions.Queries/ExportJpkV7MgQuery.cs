using ProfiBiznesRynkowy.Integrations.Jpk.Definitions.Abstractions;

namespace ProfiBiznesRynkowy.Integrations.Jpk.Definitions.Queries
{
    /// <summary>
    /// Zapytanie o JPK_V7M(1): miesiąc podany okresem (Rok i Miesiac nagłówka z DateFrom).
    /// </summary>
    public class ExportJpkV7MgQuery : JpkQuery
    {
    }
}

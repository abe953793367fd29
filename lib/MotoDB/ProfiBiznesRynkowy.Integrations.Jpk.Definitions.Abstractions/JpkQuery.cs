using System;

namespace ProfiBiznesRynkowy.Integrations.Jpk.Definitions.Abstractions
{
    /// <summary>
    /// Okres pliku JPK (DataOd, DataDo), wspólny dla zapytań o pliki.
    /// </summary>
    public abstract class JpkQuery
    {
        public DateTime DateFrom { get; set; }
        public DateTime DateTo { get; set; }
    }
}

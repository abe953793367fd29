using System;
using SelroTro.Ogolne.Integracje.Accounting.Xpertis;

namespace ProfiBiznesRynkowy.Integracje.Exports.Accounting.Xpertis.Queries
{
    /// <summary>
    /// Zapytanie o eksport Xpertis: dzień, rodzaj dokumentów, wersja.
    /// </summary>
    public class XpertisExportQuery
    {
        public DateTime Date { get; set; }
        public XpertisExportType Type { get; set; }
        public XpertisExportVersion Version { get; set; }
    }
}

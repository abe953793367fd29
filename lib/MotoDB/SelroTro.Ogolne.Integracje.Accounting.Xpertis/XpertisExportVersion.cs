namespace SelroTro.Ogolne.Integracje.Accounting.Xpertis
{
    /// <summary>
    /// Wersja eksportu do Xpertis (wartość = parametr version); nieznana wartość działa jak Version2.
    /// </summary>
    public enum XpertisExportVersion
    {
        Version1 = 1,
        Version2 = 2,
        Version4 = 4,
        Version5 = 5,
        Version6 = 6,
        Version7 = 7
    }
}

namespace SelroTro.Ogolne.Integracje.Accounting.Xpertis
{
    /// <summary>
    /// Rodzaj eksportu do Xpertis: dokumenty sprzedaży (faktury, korekty) albo zakupu (PZ).
    /// </summary>
    public enum XpertisExportType
    {
        Sprzedaz = 0,
        Zakup = 1
    }
}

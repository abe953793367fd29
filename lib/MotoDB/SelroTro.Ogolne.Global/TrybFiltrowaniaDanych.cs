namespace SelroTro.Ogolne.Global
{
    /// <summary>
    /// Tryb listy artykułów: wszystkie albo tylko nowości (jeszcze nieobsłużone, znacznik nowy 'T').
    /// </summary>
    public enum TrybFiltrowaniaDanych
    {
        Wszystkie,
        Nowosci
    }
}

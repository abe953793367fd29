namespace SelroTro.MotoCls.WierzytelnosciAgregacja
{
    /// <summary>
    /// Agregacja raportu wierzytelności: wiersz na wierzytelność albo suma na kontrahenta.
    /// </summary>
    public enum RodzajAgregacji
    {
        Brak = 0,
        Kontrahent = 1
    }
}

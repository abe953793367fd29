namespace SelroTro.Ogolne.Slowniki.Models
{
    /// <summary>
    /// Poziom pozycji w drzewie kształtowania cen.
    /// </summary>
    public enum DictionaryPositionType
    {
        ParentGroup,
        SubGroup,
        Rotation,
        PriceInterval
    }
}

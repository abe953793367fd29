namespace SelroTro.MotoCls.WierzytelnosciAgregacja
{
    /// <summary>
    /// Które wierzytelności raportować według spłaty.
    /// </summary>
    public enum OpcjeSplacenia
    {
        Wszystkie = 0,
        Splacone = 1,
        Niesplacone = 2
    }
}

namespace SelroTro.MotoCls.Enums
{
    /// <summary>
    /// Wynik zakończenia skanowania WZ: wszystko zebrane, zapisano braki, WZ bez wydania.
    /// </summary>
    public enum EWynikKonczeniaWz
    {
        Zakonczono,
        Braki,
        BrakWydania
    }
}

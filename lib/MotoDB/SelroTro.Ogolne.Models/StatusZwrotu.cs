namespace SelroTro.Ogolne.Models
{
    /// <summary>
    /// Stan zgłoszonego zwrotu lub reklamacji.
    /// </summary>
    public enum StatusZwrotu
    {
        Otwarty,
        Rozpatrywane,
        Zakonczone,
        ZakonczoneSukcesem
    }
}

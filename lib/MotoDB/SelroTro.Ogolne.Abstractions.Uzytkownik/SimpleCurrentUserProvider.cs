namespace SelroTro.Ogolne.Abstractions.Uzytkownik
{
    /// <summary>
    /// Bieżący użytkownik podany wprost.
    /// </summary>
    public class SimpleCurrentUserProvider
    {
        public SimpleCurrentUserProvider(int userId)
        {
            UserId = userId;
        }

        public int UserId { get; }
    }
}

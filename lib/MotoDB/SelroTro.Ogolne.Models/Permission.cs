namespace SelroTro.Ogolne.Models
{
    /// <summary>
    /// Pozycja słownika uprawnień (numer, kod, nazwa).
    /// </summary>
    public class Permission
    {
        public int Id { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }
    }
}

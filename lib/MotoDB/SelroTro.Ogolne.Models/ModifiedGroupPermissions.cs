namespace SelroTro.Ogolne.Models
{
    /// <summary>
    /// Zmiana w edytorze grup: uprawnienie Code nadane (Granted) albo odebrane grupie GroupId.
    /// </summary>
    public class ModifiedGroupPermissions
    {
        public int GroupId { get; set; }

        public string Code { get; set; }

        public bool Granted { get; set; }
    }
}

using System.Collections.Generic;

namespace SelroTro.Ogolne.Models
{
    /// <summary>
    /// Grupa (profil) uprawnień z kodami jej uprawnień.
    /// </summary>
    public class GroupPermissions
    {
        public int GroupId { get; set; }

        public string GroupName { get; set; }

        public List<string> Permissions { get; set; }
    }
}

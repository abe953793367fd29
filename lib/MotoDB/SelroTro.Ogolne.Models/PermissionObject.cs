using System.Collections.Generic;

namespace SelroTro.Ogolne.Models
{
    /// <summary>
    /// Uprawnienie w edytorze użytkownika: czy daje je grupa i w których filiach ma je użytkownik.
    /// </summary>
    public class PermissionObject
    {
        public int Id { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public bool FromGroup { get; set; }

        public List<int> BranchIds { get; set; }
    }
}

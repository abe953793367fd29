using SelroTro.Ogolne.Slowniki.Models.DiscoutGroupsUnit;

namespace SelroTro.Ogolne.Models
{
    /// <summary>
    /// Pozycja grupy rabatowej do wyboru w widoku artykułu, z nazwą.
    /// </summary>
    public class USGrupaRabatowaOnView
    {
        public DiscoutGroupPosition Position { get; set; }

        public string Name { get; set; }
    }
}

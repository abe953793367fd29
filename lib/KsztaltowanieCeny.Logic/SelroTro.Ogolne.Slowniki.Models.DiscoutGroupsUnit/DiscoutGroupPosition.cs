namespace SelroTro.Ogolne.Slowniki.Models.DiscoutGroupsUnit
{
    /// <summary>
    /// Pozycja drzewa kształtowania cen: grupa rabatowa → podgrupa → rotacja → przedział cenowy (0 - poziom niewybrany).
    /// </summary>
    public class DiscoutGroupPosition
    {
        public int DiscoutGroup { get; set; }

        public int SubGroup { get; set; }

        public int Rotation { get; set; }

        public int PriceInterval { get; set; }
    }
}

using SelroTro.Ogolne.Slowniki.Models.DiscoutGroupsUnit;

namespace SelroTro.MotoDB.Kontrahent.Models
{
    /// <summary>
    /// Minimalna marża kontrahenta na pozycji słownika, w jego profilu.
    /// </summary>
    public class ProfileMargin
    {
        public DiscoutGroupPosition Position { get; set; }

        public string Name { get; set; }

        public int? ProfileNo { get; set; }

        public decimal MinMargin { get; set; }
    }
}

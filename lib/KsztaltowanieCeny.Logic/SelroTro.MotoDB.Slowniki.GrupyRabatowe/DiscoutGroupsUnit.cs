namespace SelroTro.MotoDB.Slowniki.GrupyRabatowe
{
    /// <summary>
    /// Wartość rabatu pozycji słownika kształtowania cen (slowniki_grupy_rabatowe) w profilu, z minimalną marżą.
    /// </summary>
    public class DiscoutGroupsUnit
    {
        public global::SelroTro.Ogolne.Slowniki.Models.DiscoutGroupsUnit.DiscoutGroupPosition Position { get; set; }

        public int ProfileNo { get; set; }

        public decimal Value { get; set; }

        public decimal MinMargin { get; set; }

        /// <summary>
        /// Pozycja w postaci JSON przesyłanej przez klientów słownika.
        /// </summary>
        public class DiscoutGroupPosition : global::SelroTro.Ogolne.Slowniki.Models.DiscoutGroupsUnit.DiscoutGroupPosition
        {
        }
    }
}

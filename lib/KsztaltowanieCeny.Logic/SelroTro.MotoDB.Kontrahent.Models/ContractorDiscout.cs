using SelroTro.Ogolne.Slowniki.Models.DiscoutGroupsUnit;

namespace SelroTro.MotoDB.Kontrahent.Models
{
    /// <summary>
    /// Pozycja słownika kształtowania cen u kontrahenta: jego rabat i opcja "dla wszystkich" z numerem profilu.
    /// </summary>
    public class ContractorDiscout
    {
        public int ContractorId { get; set; }

        public DiscoutGroupPosition Position { get; set; }

        public string Name { get; set; }

        public decimal? Value { get; set; }

        public bool ForAll { get; set; }

        public int? ProfileNo { get; set; }
    }
}

namespace SelroTro.Ogolne.Slowniki.Models
{
    /// <summary>
    /// Wartość pozycji słownika w profilu wraz z nazwą pozycji (nazwą jej najniższego wybranego poziomu).
    /// </summary>
    public class DiscoutGroupUnitName : MotoDB.Slowniki.GrupyRabatowe.DiscoutGroupsUnit
    {
        public string Name { get; set; }
    }
}

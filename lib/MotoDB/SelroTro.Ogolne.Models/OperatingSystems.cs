namespace SelroTro.Ogolne.Models
{
    /// <summary>Komputer (adres IP albo nazwa hosta) i jego system operacyjny.</summary>
    public class OperatingSystems
    {
        public string ComputerName { get; set; }
        public string Name { get; set; }
    }
}

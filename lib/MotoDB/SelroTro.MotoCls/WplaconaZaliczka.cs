namespace SelroTro.MotoCls
{
    /// <summary>Zaliczka wpłacona na dokument lub jego pozycję.</summary>
    public class WplaconaZaliczka
    {
        public int DokId { get; set; }
        public string RodzajDok { get; set; }
        public int PozId { get; set; }
        public decimal Kwota { get; set; }
        public bool Rozliczona { get; set; }
    }
}

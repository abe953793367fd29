namespace PBR.Dostawy.Repository.Dbos
{
    /// <summary>
    /// Trasa; Carrier to tylko nazwa przewoźnika.
    /// </summary>
    public class RouteDBO
    {
        public int Id { get; set; }
        public string Symbol { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int? Priority { get; set; }
        public string Carrier { get; set; }
    }
}

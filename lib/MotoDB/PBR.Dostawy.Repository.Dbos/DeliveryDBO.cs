/*
 * Plain data for one delivery row as DeliveryRepository fills it; Hour arrives preformatted as
 * text and Day as an integer.
 */
namespace PBR.Dostawy.Repository.Dbos
{
    /// <summary>
    /// Dostawa (Hour "HH:mm", Day 1-7 ISO, 0 codziennie).
    /// </summary>
    public class DeliveryDBO
    {
        public int Id { get; set; }
        public string Symbol { get; set; }
        public string Name { get; set; }
        public string Hour { get; set; }
        public int Day { get; set; }
        public string Description { get; set; }
        public string Kind { get; set; }
    }
}

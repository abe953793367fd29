namespace ProfiBiznesRynkowy.Dostawy.DTO
{
    /// <summary>
    /// Dostawa kontrahenta na trasie (Hour "HH:mm", Day 1-7 ISO, 0 codziennie).
    /// </summary>
    public class DeliveryDTO
    {
        public int RouteId { get; set; }
        public string RouteName { get; set; }
        public int DeliveryId { get; set; }
        public string DeliveryName { get; set; }
        public string Hour { get; set; }
        public int Day { get; set; }
    }
}

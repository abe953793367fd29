namespace SelroTro.MotoDB.DeliveryRoutes
{
    /// <summary>
    /// Dostawa kontrahenta z trasą, którą jedzie.
    /// </summary>
    public class ContractorDeliveryRoute
    {
        public int ContractorId { get; set; }
        public int RouteId { get; set; }
        public string RouteName { get; set; }
        public int DeliveryId { get; set; }
        public string DeliveryName { get; set; }
    }
}

namespace PBR.Dostawy.Repository.Dbos
{
    /// <summary>
    /// Trasa w szablonie z id jej dostaw.
    /// </summary>
    public class TemplateRouteDBO
    {
        public int RouteId { get; set; }
        public int[] DeliveryIds { get; set; }
    }
}

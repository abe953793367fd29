namespace PBR.Dostawy.Repository.Dbos
{
    /// <summary>
    /// Szablon: trasy z ich dostawami.
    /// </summary>
    public class RouteWithDeliveriesTemplateDBO
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public TemplateRouteDBO[] Routes { get; set; }
    }
}

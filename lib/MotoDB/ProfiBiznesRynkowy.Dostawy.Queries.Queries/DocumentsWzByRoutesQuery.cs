using System;

namespace ProfiBiznesRynkowy.Dostawy.Queries.Queries
{
    /// <summary>
    /// WZ z okresu na trasach RouteIds (puste: na wszystkich trasach).
    /// </summary>
    public class DocumentsWzByRoutesQuery
    {
        public DateTime DateFrom { get; set; }

        public DateTime DateTo { get; set; }

        public int[] RouteIds { get; set; }
    }
}

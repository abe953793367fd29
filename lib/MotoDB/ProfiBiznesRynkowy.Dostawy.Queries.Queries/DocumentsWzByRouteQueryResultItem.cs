using System;

namespace ProfiBiznesRynkowy.Dostawy.Queries.Queries
{
    /// <summary>
    /// WZ na trasie: numer, data, odbiorca i wartość netto pozycji.
    /// </summary>
    public class DocumentsWzByRouteQueryResultItem
    {
        public int DocumentId { get; set; }

        public string Number { get; set; }

        public DateTime Date { get; set; }

        public string ContractorName { get; set; }

        public string RouteName { get; set; }

        public decimal Value { get; set; }
    }
}

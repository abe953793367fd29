using System;

namespace Prints.DTO
{
    /// <summary>Nagłówek dokumentu sprzedaży: dok_id, typ, numer, data, wartość netto.</summary>
    public class DocumentHeader
    {
        public int Id { get; set; }
        public string Type { get; set; }
        public string Number { get; set; }
        public DateTime Date { get; set; }
        public decimal NetValue { get; set; }
    }
}

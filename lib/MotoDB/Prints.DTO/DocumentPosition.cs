namespace Prints.DTO
{
    /// <summary>Pozycja: prefiks.indeks, nazwa, ilość, cena netto.</summary>
    public class DocumentPosition
    {
        public string Article { get; set; }
        public string Name { get; set; }
        public decimal Quantity { get; set; }
        public decimal Price { get; set; }
    }
}

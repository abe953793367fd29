namespace SelroTro.MotoCls
{
    /// <summary>
    /// Artykuł przyjęty z powrotem podczas sprawdzania (jego brak usunięto) i lokalizacja zwrotów magazynu, na którą trafia.
    /// </summary>
    public class LokalizacjaZwroty
    {
        public int ArtId { get; set; }

        public decimal Ilosc { get; set; }

        public int LokalizacjaId { get; set; }

        public string Nazwa { get; set; }
    }
}

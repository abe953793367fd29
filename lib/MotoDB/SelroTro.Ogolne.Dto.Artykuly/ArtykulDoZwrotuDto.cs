using System;

namespace SelroTro.Ogolne.Dto.Artykuly
{
    /// <summary>
    /// Sprzedany artykuł, który można zwrócić: ilość jeszcze niezwrócona z pozycji dokumentu FA/PG.
    /// </summary>
    public class ArtykulDoZwrotuDto
    {
        public string Prefiks { get; set; }
        public string Indeks { get; set; }
        public string Nazwa { get; set; }
        public double MozliwaIlosc { get; set; }
        public double Cena { get; set; }
        public string NumerFA_PG { get; set; }
        public DateTime DataWystawieniaDokumentu { get; set; }
    }
}

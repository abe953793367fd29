using System;

namespace SelroTro.Ogolne.Integracje.Accounting.Jpk
{
    /// <summary>
    /// Pozycja dokumentu magazynowego (PZ, WZ, RW) do JPK_MAG z danymi nagłówka.
    /// </summary>
    public class PozycjaMagJpk
    {
        public string Numer { get; set; }
        public DateTime Data { get; set; }
        public string Kontrahent { get; set; }
        public string Kod { get; set; }
        public string Nazwa { get; set; }
        public decimal Ilosc { get; set; }
        public string Jm { get; set; }
        public decimal Cena { get; set; }
        public decimal Wartosc => Math.Round(Ilosc * Cena, 2);
    }
}

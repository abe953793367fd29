using System;

namespace SelroTro.Ogolne.Integracje.Accounting.Jpk
{
    /// <summary>
    /// Pozycja faktury do JPK (cena netto, stawka VAT w procentach, kod GTU artykułu).
    /// </summary>
    public class PozycjaFakturyJpk
    {
        public int DokId { get; set; }
        public string Nazwa { get; set; }
        public string Jm { get; set; }
        public decimal Ilosc { get; set; }
        public decimal Cena { get; set; }
        public int Stawka { get; set; }
        public string Gtu { get; set; }
        public decimal Wartosc => Math.Round(Ilosc * Cena, 2);
    }
}

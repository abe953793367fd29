using System;

namespace SelroTro.MotoCls.Pozycje
{
    /// <summary>
    /// Pozycja PZ, która może być źródłem sprzedaży pozycji.
    /// </summary>
    public class DtoZrodloSprzedazy
    {
        public int PozmagId { get; set; }

        public int DokmagId { get; set; }

        public string Numer { get; set; }

        public DateTime Data { get; set; }

        public string Dostawca { get; set; }

        public decimal Ilosc { get; set; }

        public decimal Cena { get; set; }
    }
}

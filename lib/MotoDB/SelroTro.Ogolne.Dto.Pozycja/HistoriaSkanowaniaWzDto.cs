using System;

namespace SelroTro.Ogolne.Dto.Pozycja
{
    /// <summary>
    /// Skanowanie pozycji WZ: ilość na WZ, zeskanowana, kto zakończył skanowanie WZ i kiedy skanowano ostatnio.
    /// </summary>
    public class HistoriaSkanowaniaWzDto
    {
        public decimal Ilosc { get; set; }

        public decimal IloscZeskanowana { get; set; }

        public string Skanowal { get; set; }

        public DateTime? OstatnieSkanowanie { get; set; }
    }
}

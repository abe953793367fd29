using System;

namespace SelroTro.MotoCls.HistoriaPozycji
{
    /// <summary>
    /// Jedno skanowanie pozycji WZ przy wydaniu: ilość, czas i skanujący.
    /// </summary>
    public class DtoHistoriaSkanowaniaWydania
    {
        public decimal Ilosc { get; set; }

        public DateTime Czas { get; set; }

        public int UzytId { get; set; }

        public string Uzytkownik { get; set; }
    }
}

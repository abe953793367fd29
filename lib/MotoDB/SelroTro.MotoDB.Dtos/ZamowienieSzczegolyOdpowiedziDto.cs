using System;

namespace SelroTro.MotoDB.Dtos
{
    /// <summary>
    /// Odpowiedź dostawcy online na pozycję zamówienia PozId: potwierdzona ilość, cena, termin dostawy i komunikat.
    /// </summary>
    public class ZamowienieSzczegolyOdpowiedziDto
    {
        public int PozId { get; set; }

        public decimal Ilosc { get; set; }

        public decimal Cena { get; set; }

        public DateTime? DataDostawy { get; set; }

        public string Komunikat { get; set; }
    }
}

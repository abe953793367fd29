namespace SelroTro.Ogolne.Dto.Dokument
{
    /// <summary>
    /// Ilość zeskanowana dotąd na pozycji WZ.
    /// </summary>
    public class IloscZeskanowanychPozycjiDto
    {
        public int PozId { get; set; }

        public decimal Ilosc { get; set; }
    }
}

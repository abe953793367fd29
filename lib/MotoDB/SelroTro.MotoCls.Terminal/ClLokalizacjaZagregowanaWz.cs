namespace SelroTro.MotoCls.Terminal
{
    /// <summary>
    /// Lokalizacja z artykułami WZ do zebrania: ile pozycji i jaka ilość.
    /// </summary>
    public class ClLokalizacjaZagregowanaWz
    {
        public int LokalizacjaId { get; set; }

        public string Nazwa { get; set; }

        public int Pozycji { get; set; }

        public decimal Ilosc { get; set; }
    }
}

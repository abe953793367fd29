namespace SelroTro.MotoCls.ColorMarkerModel
{
    /// <summary>
    /// Znacznik kolorem: numer koloru, kolor "#RRGGBB" i opis nadany przez użytkownika.
    /// </summary>
    public class ColorMarker
    {
        public int IdColor { get; set; }

        public string Color { get; set; }

        public string Description { get; set; }
    }
}

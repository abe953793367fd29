namespace SelroTro.MotoCls.Terminal
{
    /// <summary>
    /// Wynik założenia znacznika dostawy sprawdzonej; NazwiskoImie: kto ją już sprawdził.
    /// </summary>
    public class ClDostawaSprawdzona
    {
        public string NazwiskoImie { get; set; }

        public bool UstawionoDostaweSprawdzona { get; set; }
    }
}

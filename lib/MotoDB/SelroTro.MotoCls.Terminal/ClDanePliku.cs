namespace SelroTro.MotoCls.Terminal
{
    /// <summary>
    /// Plik wersji aplikacji terminalowej (Katalog: podfolder wersji, "" dla plików z jej folderu).
    /// </summary>
    public class ClDanePliku
    {
        public string NazwaPliku { get; set; }
        public byte[] ZawartoscPliku { get; set; }
        public string Katalog { get; set; }
    }
}

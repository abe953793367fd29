namespace SelroTro.UslugiZewnetrzne
{
    /// <summary>Odpowiedź MP z numerami niepobranych faktur komisowych.</summary>
    public class NiepobraneDokumentyOdpowiedz
    {
        public bool Autoryzacja { get; set; }
        public string Blad { get; set; } = "";
        public string[] Dokumenty { get; set; } = new string[0];
    }
}

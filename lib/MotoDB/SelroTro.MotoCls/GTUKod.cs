namespace SelroTro.MotoCls
{
    /// <summary>
    /// Kod GTU (JPK_V7): Kod "GTU_01"…"GTU_13" i jego opis.
    /// </summary>
    public class GTUKod
    {
        public string Kod { get; set; }

        public string Opis { get; set; }
    }
}

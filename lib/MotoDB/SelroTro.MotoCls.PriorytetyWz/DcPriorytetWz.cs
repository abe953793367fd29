namespace SelroTro.MotoCls.PriorytetyWz
{
    /// <summary>
    /// Priorytet dokumentu WZ ze słownika priorytet_wz (kolejnosc: miejsce na liście).
    /// </summary>
    public class DcPriorytetWz
    {
        public int PriorytetId { get; set; }

        public int Kolejnosc { get; set; }

        public string Nazwa { get; set; }

        public string Opis { get; set; }
    }
}

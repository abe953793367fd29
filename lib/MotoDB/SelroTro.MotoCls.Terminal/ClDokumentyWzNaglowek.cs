using System;

namespace SelroTro.MotoCls.Terminal
{
    /// <summary>
    /// WZ do zebrania: status wydania (0 do wydania, 1 w kompletacji) i login trzymającego blokadę terminala ("" wolna).
    /// </summary>
    public class ClDokumentyWzNaglowek
    {
        public int DokmagId { get; set; }

        public string Numer { get; set; }

        public DateTime Data { get; set; }

        public string Kontrahent { get; set; }

        public int Status { get; set; }

        public int Priorytet { get; set; }

        public string Blokada { get; set; }
    }
}

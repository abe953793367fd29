namespace SelroTro.MotoCls.DodatkoweProceduryVAT
{
    /// <summary>
    /// Oznaczenia JPK_V7 artykułu: EE (usługa elektroniczna), MR_T (marża - turystyka),
    /// MR_UZ (marża - towary używane).
    /// </summary>
    public class DodatkoweProceduryVATArtykul
    {
        public bool EE { get; set; }

        public bool MR_T { get; set; }

        public bool MR_UZ { get; set; }
    }
}

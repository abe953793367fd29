namespace SelroTro.MotoCls.DodatkoweProceduryVAT
{
    /// <summary>
    /// Oznaczenia JPK_V7 dokumentu zakupu: IMP (import towarów), MPP (mechanizm podzielonej płatności).
    /// </summary>
    public class DodatkoweProceduryVATDokumentZak
    {
        public bool IMP { get; set; }

        public bool MPP { get; set; }
    }
}

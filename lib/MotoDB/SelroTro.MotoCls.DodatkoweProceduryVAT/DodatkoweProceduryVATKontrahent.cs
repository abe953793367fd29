namespace SelroTro.MotoCls.DodatkoweProceduryVAT
{
    /// <summary>
    /// Oznaczenia JPK_V7 kontrahenta: TP (podmiot powiązany), SW (sprzedaż wysyłkowa), EE (usługi
    /// elektroniczne), MPP (mechanizm podzielonej płatności).
    /// </summary>
    public class DodatkoweProceduryVATKontrahent
    {
        public bool TP { get; set; }

        public bool SW { get; set; }

        public bool EE { get; set; }

        public bool MPP { get; set; }
    }
}

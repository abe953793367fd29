namespace SelroTro.MotoDB.Kontrahent.Models
{
    /// <summary>
    /// Filia kontrahenta i to, czy ma dokumenty.
    /// </summary>
    public class KontrahentFilie
    {
        public int KontrId { get; set; }

        public string Skrot { get; set; }

        public string Nazwa { get; set; }

        public bool MaDokumenty { get; set; }
    }
}

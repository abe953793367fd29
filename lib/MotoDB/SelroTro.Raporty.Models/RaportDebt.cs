namespace SelroTro.Raporty.Models
{
    /// <summary>
    /// Wiersz raportu zadłużenia: niezapłacone wierzytelności jednego kontrahenta.
    /// </summary>
    public class RaportDebt
    {
        public int KontrId { get; set; }

        public string Skrot { get; set; }

        public decimal DoZaplaty { get; set; }

        public decimal Przeterminowane { get; set; }

        public int DniPoTerminie { get; set; }
    }
}

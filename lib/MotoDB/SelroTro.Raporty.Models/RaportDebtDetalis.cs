namespace SelroTro.Raporty.Models
{
    /// <summary>
    /// Filtr raportu zadłużenia; 0 znaczy bez ograniczenia.
    /// </summary>
    public class RaportDebtDetalis
    {
        public int KontrId { get; set; }

        public int FiliaId { get; set; }

        public int MinDniPoTerminie { get; set; }
    }
}

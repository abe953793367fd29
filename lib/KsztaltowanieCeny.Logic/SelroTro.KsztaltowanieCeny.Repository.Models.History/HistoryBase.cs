namespace SelroTro.KsztaltowanieCeny.Repository.Models.History
{
    /// <summary>
    /// Zmiana ceny zbytu artykułu (historia_ceny).
    /// </summary>
    public class HistoryBase
    {
        public int ID { get; set; }
        public string ChangeID { get; set; }
        public int ArticleID { get; set; }
        public decimal? OldPrice { get; set; }
        public decimal? NewPrice { get; set; }
        public int? UserID { get; set; }
        public System.DateTime Date { get; set; }
        public bool Reverted { get; set; }
    }
}

namespace SelroTro.KsztaltowanieCeny.Repository.Models
{
    /// <summary>
    /// Nowa cena zbytu artykułu w zmianie ChangeID.
    /// </summary>
    public class PriceGeneratorDictionary
    {
        public int ArticleID { get; set; }
        public decimal NewPrice { get; set; }
        public string ChangeID { get; set; }
    }
}

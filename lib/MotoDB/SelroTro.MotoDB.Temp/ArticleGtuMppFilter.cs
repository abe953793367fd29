namespace SelroTro.MotoDB.Temp
{
    /// <summary>
    /// Filtr raportu GTU/MPP artykułów: prefiks ("" wszystkie) i magazyn stanu (0: wszystkie).
    /// </summary>
    public class ArticleGtuMppFilter
    {
        public string Prefix { get; set; }

        public int WarehouseId { get; set; }
    }
}

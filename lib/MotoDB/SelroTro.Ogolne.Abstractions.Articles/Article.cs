namespace SelroTro.Ogolne.Abstractions.Articles
{
    /// <summary>
    /// Artykuł na lokalizacji: stan na lokalizacji i w jej magazynie.
    /// </summary>
    public class Article
    {
        public int Id { get; set; }

        public string Prefix { get; set; }

        public string Index { get; set; }

        public string Name { get; set; }

        public decimal LocationStock { get; set; }

        public decimal WareHouseStock { get; set; }
    }
}

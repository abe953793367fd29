namespace SelroTro.MotoDB.Dtos
{
    /// <summary>
    /// Artykuł odnaleziony po kodzie kreskowym, symbolu dostawcy albo prefiksie i indeksie.
    /// </summary>
    public class SimpleArticleDto
    {
        public int Id { get; set; }

        public string Prefix { get; set; }

        public string Index { get; set; }

        public string Name { get; set; }
    }
}

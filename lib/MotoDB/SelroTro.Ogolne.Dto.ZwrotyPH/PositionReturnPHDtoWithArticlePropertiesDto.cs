namespace SelroTro.Ogolne.Dto.ZwrotyPH
{
    /// <summary>
    /// Zwrot PH z danymi artykułu (IsRegeneration: artykuł regenerowany).
    /// </summary>
    public class PositionReturnPHDtoWithArticlePropertiesDto : PositionReturnPHDto
    {
        public string ArticleIndex { get; set; }

        public string ArticleName { get; set; }

        public bool IsRegeneration { get; set; }
    }
}

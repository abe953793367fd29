namespace ProfiBiznesRynkowy.Depot.Definitions.Dto
{
    /// <summary>
    /// A location of an article's stock record with the quantity on it.
    /// </summary>
    public class ArticleDepotLocationDto
    {
        public int LocationId { get; set; }

        public string LocationName { get; set; }

        public decimal Quantity { get; set; }

        public bool IsDefault { get; set; }
    }
}

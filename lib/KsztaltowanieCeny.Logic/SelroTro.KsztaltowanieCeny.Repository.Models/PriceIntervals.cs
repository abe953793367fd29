/*
 * A przedzial_cenowy row: a price band under a rotation (ParentID);
 * SynchronizeArticleGroupExternal reads null bounds as 0 and 1e12.
 */
namespace SelroTro.KsztaltowanieCeny.Repository.Models
{
    public class PriceIntervals
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public decimal? PriceFrom { get; set; }
        public decimal? PriceTo { get; set; }
        public int? ParentID { get; set; }
    }
}

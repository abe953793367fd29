/*
 * A rotacja row: a named rotation under a subgroup (ParentID).
 */
namespace SelroTro.KsztaltowanieCeny.Repository.Models
{
    public class Rotation
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int? ParentID { get; set; }
    }
}

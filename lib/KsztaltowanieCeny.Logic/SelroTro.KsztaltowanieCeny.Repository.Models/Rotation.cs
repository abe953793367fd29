namespace SelroTro.KsztaltowanieCeny.Repository.Models
{
    /// <summary>
    /// Rotacja (rotacja) pod podgrupą ParentID.
    /// </summary>
    public class Rotation
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int? ParentID { get; set; }
    }
}

namespace SelroTro.KsztaltowanieCeny.Repository.Models
{
    /// <summary>
    /// Podgrupa rabatowa (podgrupa_rabatowa) pod grupą rabatową ParentID.
    /// </summary>
    public class SubGroup
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int? ParentID { get; set; }
    }
}

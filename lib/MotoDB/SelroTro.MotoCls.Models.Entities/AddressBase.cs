/*
 * Address used to update kontrahent address columns or to insert into kontrahent_adres; Id is set
 * on insert.
 */
namespace SelroTro.MotoCls.Models.Entities
{
    public class AddressBase
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Street { get; set; }
        public string City { get; set; }
        public string PostCode { get; set; }
        public string CountryCode { get; set; }
    }
}

namespace SelroTro.MotoCls.Models.Contractor
{
    /// <summary>Adres kontrahenta sklepu; CountryCode to ISO 3166-1 alpha-3.</summary>
    public class ContractorAddress
    {
        public string Name { get; set; }
        public string City { get; set; }
        public string PostCode { get; set; }
        public string CountryCode { get; set; }
    }
}

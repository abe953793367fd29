/*
 * Data holder for a shop contractor, with identity numbers, names, contact, tax number and two
 * addresses, which ContractorECommerceDBCommands fills from and writes to kontrahent columns.
 */
namespace SelroTro.MotoCls.Models.Contractor
{
    /// <summary>Kontrahent sklepu (kontrahent); Id, FiksNumber i MotonetNumber nadaje założenie kartoteki.</summary>
    public class Contractor
    {
        public int Id { get; set; }
        public string FiksNumber { get; set; }
        public string MotonetNumber { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }
        public string Email { get; set; }
        public string NIP { get; set; }
        public ContractorAddress CommonAddress { get; set; }
        public ContractorAddress InvoiceAddress { get; set; }
    }
}

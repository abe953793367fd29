/*
 * Extends the supplier row with the contractor's konfiguracja_dostawcy text.
 */
namespace OnlineSuppliers.Structures.Dto
{
    public class SupplierConfiguration : Models.OnlineSupplierDBO
    {
        public string konfiguracja_dostawcy { get; set; }
    }
}

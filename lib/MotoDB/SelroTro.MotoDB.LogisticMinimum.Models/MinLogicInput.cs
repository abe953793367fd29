namespace SelroTro.MotoDB.LogisticMinimum.Models
{
    /// <summary>
    /// Sprawdzenie minimum logistycznego: kontrahent i wartość netto nowego dokumentu.
    /// </summary>
    public class MinLogicInput
    {
        public int ContractorId { get; set; }

        public decimal DocumentValue { get; set; }
    }
}

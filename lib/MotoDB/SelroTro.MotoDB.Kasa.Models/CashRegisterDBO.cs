namespace SelroTro.MotoDB.Kasa.Models
{
    /// <summary>
    /// Kasa wewnętrzna: identyfikator i nazwa.
    /// </summary>
    public class CashRegisterDBO
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}

namespace SelroTro.MotoDB.LogisticMinimum.Models
{
    /// <summary>
    /// Niewysłany dokument kontrahenta (otwarta rezerwacja RZ) z wartością netto pozycji.
    /// </summary>
    public class MLDocument
    {
        public int Id { get; set; }

        public decimal NetValue { get; set; }
    }
}

namespace SelroTro.MotoDB.Import
{
    /// <summary>Numery dokumentów wpłat niezapisanych (brak wierzytelności).</summary>
    public class ImportPaymentsResponse
    {
        public string[] NotImported { get; set; }
    }
}

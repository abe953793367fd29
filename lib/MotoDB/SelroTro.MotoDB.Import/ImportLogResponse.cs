namespace SelroTro.MotoDB.Import
{
    /// <summary>false: nie ma takiego zlecenia w kolejce.</summary>
    public class ImportLogResponse
    {
        public bool Success { get; set; }
    }
}

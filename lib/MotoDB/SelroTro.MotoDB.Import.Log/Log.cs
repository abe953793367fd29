namespace SelroTro.MotoDB.Import.Log
{
    /// <summary>Wynik synchronizacji zlecenia optima_kolejka (Id) przez program OptiSync; Message: błąd.</summary>
    public class Log
    {
        public int Id { get; set; }
        public bool Success { get; set; }
        public string Message { get; set; }
    }
}

namespace SelroTro.MotoDB.LogisticMinimum.Models
{
    /// <summary>
    /// Wynik sprawdzenia minimum logistycznego: nieosiągnięte, osiągnięte, kontrahent go nie ma.
    /// </summary>
    public enum MinLogicResponse
    {
        NotPossible,
        Possible,
        NotRequired
    }
}

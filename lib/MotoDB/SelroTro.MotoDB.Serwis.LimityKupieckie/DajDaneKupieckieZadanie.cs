namespace SelroTro.MotoDB.Serwis.LimityKupieckie
{
    /// <summary>Żądanie danych kupieckich (limitu) kontrahenta.</summary>
    public class DajDaneKupieckieZadanie : UwierzytelnienieZadanie
    {
    }
}

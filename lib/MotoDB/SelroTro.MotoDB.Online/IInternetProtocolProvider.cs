namespace SelroTro.MotoDB.Online
{
    /// <summary>
    /// Zamienia adres klienta z żądania na postać zapisywaną w logu.
    /// </summary>
    public interface IInternetProtocolProvider
    {
        string GetAddress(string address);
    }
}

namespace SelroTro.MotoDB.Serwis
{
    /// <summary>Odpowiedź portalu klienta; Sukces, dopóki nie podano błędu w Wiadomosc.</summary>
    public class SerwisOdpowiedz
    {
        public bool Sukces { get; set; } = true;
        public string Wiadomosc { get; set; }
    }
}

namespace SelroTro.MotoDB.Serwis.LimityKupieckie
{
    /// <summary>Limit kupiecki, jego wykorzystanie, pozostała kwota i przekroczenie; Sukces false z Wiadomosc przy błędzie.</summary>
    public class DajDaneKupieckieOdpowiedz
    {
        public bool Sukces { get; set; } = true;
        public string Wiadomosc { get; set; }
        public decimal LimitKupiecki { get; set; }
        public decimal LimitKupieckiWykorzystany { get; set; }
        public decimal LimitKupieckiPozostaly { get; set; }
        public decimal LimitKupieckiPrzekroczony { get; set; }
    }
}

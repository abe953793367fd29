namespace SelroTro.Ogolne
{
    /// <summary>Kierunek danych (CLOgolne.KierunekDane).</summary>
    public enum ZwrotnicaRodzaj { MOTONET }
}

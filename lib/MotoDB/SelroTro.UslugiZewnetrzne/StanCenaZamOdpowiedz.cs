namespace SelroTro.UslugiZewnetrzne
{
    /// <summary>Odpowiedź magazynu partnera: uwierzytelnienie, blokada ("" brak) i stany w kolejności pytania.</summary>
    public class StanCenaZamOdpowiedz
    {
        public bool Autoryzacja { get; set; }
        public string Blokada { get; set; }
        public StanCenaZam[] ListaStanCenaZam { get; set; }
    }
}

namespace SelroTro.MotoDB.Serwis
{
    /// <summary>Pozycja dokumentu w portalu klienta (w korekcie: zmiana).</summary>
    public class SerwisPozycja
    {
        public string Indeks { get; set; }
        public string Nazwa { get; set; }
        public decimal Ilosc { get; set; }
        public decimal Cena { get; set; }
        public int Vat { get; set; }
        public decimal Netto { get; set; }
    }
}

namespace SelroTro.MotoDB.Serwis.Faktury
{
    public class DajFakturyZadanie : StronaZadanie
    {
        /// <summary>"" wszystkie, "T" zapłacone, "N" niezapłacone.</summary>
        public string Status { get; set; }
    }
}

using System;

namespace SelroTro.MotoDB.Serwis
{
    /// <summary>Nagłówek dokumentu w portalu klienta; Powiazany: numer faktury korygowanej (korekta) albo faktury do WZ.</summary>
    public class SerwisDokument
    {
        public int Id { get; set; }
        public string Numer { get; set; }
        public DateTime Data { get; set; }
        public DateTime? TerminPlatnosci { get; set; }
        public string Powiazany { get; set; }
        public decimal Netto { get; set; }
        public decimal Brutto { get; set; }
    }
}

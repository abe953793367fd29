/*
 * Response with one invoice's header document and its line items.
 */
namespace SelroTro.MotoDB.Serwis.Faktury
{
    public class FakturaSzczegolyOdpowiedz : SerwisOdpowiedz
    {
        public SerwisDokument Naglowek { get; set; }
        public SerwisPozycja[] Pozycje { get; set; }
    }
}

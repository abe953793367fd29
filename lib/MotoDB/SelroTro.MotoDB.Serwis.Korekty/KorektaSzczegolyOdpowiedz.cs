/*
 * Response with one correction's header document and its line items.
 */
namespace SelroTro.MotoDB.Serwis.Korekty
{
    public class KorektaSzczegolyOdpowiedz : SerwisOdpowiedz
    {
        public SerwisDokument Naglowek { get; set; }
        public SerwisPozycja[] Pozycje { get; set; }
    }
}

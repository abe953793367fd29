/*
 * Response with one WZ header and its line items in PozycjeNierozliczone.
 */
namespace SelroTro.MotoDB.Serwis.Wz
{
    public class DajWzSzczegolyOdpowiedz : SerwisOdpowiedz
    {
        public SerwisDokument Wz { get; set; }
        public SerwisPozycja[] PozycjeNierozliczone { get; set; }
    }
}

/*
 * Response carrying correction documents alongside a separate count of them.
 */
namespace SelroTro.MotoDB.Serwis.Korekty
{
    public class DajKorektyOdpowiedz : SerwisOdpowiedz
    {
        public int IloscKorekt { get; set; }
        public SerwisDokument[] Korekty { get; set; }
    }
}

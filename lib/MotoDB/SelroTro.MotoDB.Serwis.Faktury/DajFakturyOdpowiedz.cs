/*
 * Response carrying invoice documents alongside a separate count of them.
 */
namespace SelroTro.MotoDB.Serwis.Faktury
{
    public class DajFakturyOdpowiedz : SerwisOdpowiedz
    {
        public int IloscFaktur { get; set; }
        public SerwisDokument[] Faktury { get; set; }
    }
}

/*
 * Response carrying WZ documents alongside a separate count of them.
 */
namespace SelroTro.MotoDB.Serwis.Wz
{
    public class DajWzListaOdpowiedz : SerwisOdpowiedz
    {
        public int IloscWz { get; set; }
        public SerwisDokument[] ListaWz { get; set; }
    }
}

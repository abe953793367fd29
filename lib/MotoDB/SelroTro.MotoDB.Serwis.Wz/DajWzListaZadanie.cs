/*
 * Request for the WZ list, adding no fields to StronaZadanie.
 */
namespace SelroTro.MotoDB.Serwis.Wz
{
    public class DajWzListaZadanie : StronaZadanie
    {
    }
}

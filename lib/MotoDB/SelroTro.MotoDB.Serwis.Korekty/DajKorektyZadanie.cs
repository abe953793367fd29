/*
 * Request for the correction list, adding no fields to StronaZadanie.
 */
namespace SelroTro.MotoDB.Serwis.Korekty
{
    public class DajKorektyZadanie : StronaZadanie
    {
    }
}

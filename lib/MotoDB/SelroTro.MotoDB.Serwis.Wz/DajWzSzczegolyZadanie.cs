/*
 * Authenticated request naming one WZ document by its id.
 */
namespace SelroTro.MotoDB.Serwis.Wz
{
    public class DajWzSzczegolyZadanie : UwierzytelnienieZadanie
    {
        public int WzId { get; set; }
    }
}

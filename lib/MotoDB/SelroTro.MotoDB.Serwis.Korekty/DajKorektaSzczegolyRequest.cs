/*
 * Authenticated request naming one correction document by its id.
 */
namespace SelroTro.MotoDB.Serwis.Korekty
{
    public class DajKorektaSzczegolyRequest : UwierzytelnienieZadanie
    {
        public int KorektaId { get; set; }
    }
}

/*
 * Authenticated request naming one invoice by its id.
 */
namespace SelroTro.MotoDB.Serwis.Faktury
{
    public class DajFakturaSzczegolyRequest : UwierzytelnienieZadanie
    {
        public int FakturaId { get; set; }
    }
}

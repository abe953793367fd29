/*
 * Authenticated request looking up a correction by its number text.
 */
namespace SelroTro.MotoDB.Serwis.Korekty
{
    public class WyszukajKorektaZadanie : UwierzytelnienieZadanie
    {
        public string NumerKorekty { get; set; }
    }
}

/*
 * Authenticated request looking up an invoice by its number text.
 */
namespace SelroTro.MotoDB.Serwis.Faktury
{
    public class WyszukajFakturaZadanie : UwierzytelnienieZadanie
    {
        public string NumerFaktury { get; set; }
    }
}

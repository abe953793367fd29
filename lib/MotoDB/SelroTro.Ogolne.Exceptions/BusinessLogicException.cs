namespace SelroTro.Ogolne.Exceptions
{
    /// <summary>
    /// Operacja niemożliwa z powodu reguły biznesowej; Message to opis dla użytkownika.
    /// </summary>
    public class BusinessLogicException : System.Exception
    {
        public BusinessLogicException(string message) : base(message)
        {
        }
    }
}

using System.Data;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Połączenia z bazą dla eksportów działających na jednym połączeniu (JPK, Xpertis).
    /// </summary>
    public static class SVDBManager
    {
        /// <summary>
        /// Otwarte połączenie według connection stringu "MotoDB" (jak SimpleConnectionHandler); zamyka je wołający.
        /// </summary>
        public static IDbConnection OpenConnection() => SimpleConnectionHandler.Otworz();
    }
}

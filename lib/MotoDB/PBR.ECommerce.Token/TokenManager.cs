/*
 * Issues and verifies signed shop tokens for active users. CreateToken checks the login and
 * password against uzytkownik, then Base64-encodes the expiry ticks and login and appends an HMAC
 * of that encoded text. DecodeToken recomputes the HMAC before it parses anything. Decoding does
 * not check expiry, so callers pass ExpirationDateUtc to IsTokenExpired themselves.
 */
using System;
using System.Configuration;
using System.Security.Cryptography;
using System.Text;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace PBR.ECommerce.Token
{
    /// <summary>
    /// Token sklepu: Base64("ticks wygaśnięcia UTC|login") + "." + Base64(HMAC-SHA256 kluczem ECommerceTokenKey z Web.config).
    /// </summary>
    public static class TokenManager
    {
        /// <summary>
        /// Tokens are valid for eight hours from the moment they are created.
        /// </summary>
        private static readonly TimeSpan CzasZycia = TimeSpan.FromHours(8);

        /// <summary>Token dla aktywnego użytkownika (uzytkownik, hasło md5), null przy złych danych.</summary>
        public static string CreateToken(string login, string pass)
        {
            if (Convert.ToInt32(new SimpleConnectionHandler().ZwrocWartosc("select count(*) from uzytkownik where login = @p0 and haslo = md5(@p1) and aktywny = 'T'", login, pass)) == 0)
                return null;
            string dane = Convert.ToBase64String(Encoding.UTF8.GetBytes((DateTime.UtcNow + CzasZycia).Ticks + "|" + login));
            return dane + "." + Podpis(dane);
        }

        /// <summary>Użytkownik i termin ważności z tokenu; null, gdy podpis się nie zgadza.</summary>
        public static DecodedToken DecodeToken(string token)
        {
            string[] czesci = token.Split('.');
            if (czesci.Length != 2 || czesci[1] != Podpis(czesci[0]))
                return null;
            // The split is capped at two parts, so a login containing '|' stays whole. For
            // example, "638000|a|b" gives ticks "638000" and login "a|b".
            string[] dane = Encoding.UTF8.GetString(Convert.FromBase64String(czesci[0])).Split(new[] { '|' }, 2);
            return new DecodedToken { UserName = dane[1], ExpirationDateUtc = new DateTime(long.Parse(dane[0]), DateTimeKind.Utc) };
        }

        /// <summary>
        /// A token whose expiry equals the current time already counts as expired.
        /// </summary>
        public static bool IsTokenExpired(DateTime expirationDateUtc) => expirationDateUtc <= DateTime.UtcNow;

        /// <summary>Czy login należy do aktywnego użytkownika.</summary>
        public static bool IsKnownUser(string userName) =>
            Convert.ToInt32(new SimpleConnectionHandler().ZwrocWartosc("select count(*) from uzytkownik where login = @p0 and aktywny = 'T'", userName)) > 0;

        private static string Podpis(string dane)
        {
            // The key is read from app settings on every call, so creating and verifying tokens
            // must use the same ECommerceTokenKey.
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(ConfigurationManager.AppSettings["ECommerceTokenKey"])))
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(dane)));
        }
    }
}

/*
 * Holds a shop token's user name and its UTC expiry time.
 */
using System;

namespace PBR.ECommerce.Token
{
    /// <summary>Zawartość tokenu sklepu.</summary>
    public class DecodedToken
    {
        public string UserName { get; set; }
        public DateTime ExpirationDateUtc { get; set; }
    }
}

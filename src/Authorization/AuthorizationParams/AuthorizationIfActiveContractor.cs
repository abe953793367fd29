/*
 * Decorator that forwards to the wrapped authorization and throws when the returned contractor is
 * marked inactive; an active contractor is passed back unchanged.
 */
using SelroTro.ProfiBiznesWS.Authorization.Models;

namespace SelroTro.ProfiBiznesWS.Authorization.AuthorizationParams
{
    public class AuthorizationIfActiveContractor : AuthorizationParams
    {
        public AuthorizationIfActiveContractor(Authorization auth) : base(auth)
        {
        }

        public override Contractor Authorize(string fiks, string motonet)
        {
            Contractor authorized = base.Authorize(fiks, motonet);
            // Active is true only when the aktywny column held exactly "T", so any other value
            // lands here.
            if (authorized.Active == false)
                throw new System.Exception($"Brak autoryzacji, kontrahent nieaktywny: : {fiks}|{motonet}");

            return authorized;
        }
    }
}

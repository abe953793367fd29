/*
 * Decorator that forwards to the wrapped authorization and throws when the returned contractor is
 * not in the MotoProfit program.
 */
using SelroTro.ProfiBiznesWS.Authorization.Models;
using System;

namespace SelroTro.ProfiBiznesWS.Authorization.AuthorizationParams
{
    public class AuthorizeIfMotoProfitContractor : AuthorizationParams
    {
        public AuthorizeIfMotoProfitContractor(Authorization auth) : base(auth)
        {
        }

        public override Contractor Authorize(string fiks, string motonet)
        {
            Contractor authorized = base.Authorize(fiks, motonet);
            // The message is the same one used for an unknown contractor, so the text alone does
            // not tell the two cases apart.
            if (authorized.MotoProfitProgram == false)
                throw new Exception($"Błąd autoryzacji użytkownika: : {fiks}|{motonet}");

            return authorized;
        }

    }
}

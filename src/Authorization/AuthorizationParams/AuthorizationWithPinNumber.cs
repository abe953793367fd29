/*
 * Decorator that authorizes through the wrapped chain and then requires the PIN given at
 * construction to match the contractor's stored PIN.
 */
using System;
using SelroTro.ProfiBiznesWS.Authorization.Models;

namespace SelroTro.ProfiBiznesWS.Authorization.AuthorizationParams
{
    public class AuthorizationWithPinNumber : AuthorizationParams
    {
        private readonly string pin;

        public AuthorizationWithPinNumber(Authorization auth, string PIN) : base(auth)
        {
            pin = PIN;
        }

        public override Contractor Authorize(string fiks, string motonet)
        {
            Contractor authorized = base.Authorize(fiks, motonet);
            // Fails when no PIN was supplied, when the stored PIN is null, or when the two differ
            // after trimming; the comparison is ordinal, so " 1234 " matches "1234" but "abc" does
            // not match "ABC".
            if (string.IsNullOrEmpty(pin) || authorized.PinNumber == null
                || string.Equals(authorized.PinNumber.Trim(), pin.Trim(), StringComparison.Ordinal) == false)
                throw new Exception($"Błąd autoryzacji użytkownika: : {fiks}|{motonet}");

            return authorized;
        }
    }
}

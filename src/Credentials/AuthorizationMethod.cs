/*
 * Offers the named authorization levels, each built by wrapping the ContractorAuthorization in
 * check decorators and calling Authorize on the outermost one. Every decorator calls the one it
 * wraps before its own test, so the checks run in the order they were wrapped: lookup, then
 * activity, then the specific flag or PIN. Each method assigns the built chain back into the auth
 * field.
 */
using SelroTro.ProfiBiznesWS.Authorization;
using SelroTro.ProfiBiznesWS.Authorization.AuthorizationParams;

namespace SelroTro.ProfiBiznesWS.Credentials
{
    public class AuthorizationMethod
    {
        ContractorAuthorization auth;

        public AuthorizationMethod()
        {
            auth = new ContractorAuthorization();
        }
       
        /// <summary>
        /// Only proves the contractor exists; inactive contractors pass.
        /// </summary>
        internal Authorization.Models.Contractor ContractorBasicAuth(string fiks, string motonet)
        {
            return auth.Authorize(fiks, motonet);
        }

        internal Authorization.Models.Contractor ContractorActiveAuth(string fiks, string motonet)
        {
            auth = new AuthorizationIfActiveContractor(auth);
            return auth.Authorize(fiks, motonet);
        }

        internal Authorization.Models.Contractor ContractorMotoProfitAuth(string fiks, string motonet)
        {
            // Activity is wrapped first, so an inactive contractor fails before the MotoProfit
            // flag is examined.
            auth = new AuthorizationIfActiveContractor(auth);
            auth = new AuthorizeIfMotoProfitContractor(auth);
            return auth.Authorize(fiks, motonet);   
        }

        internal Authorization.Models.Contractor ContractorWithPinAuth(string fiks, string motonet, string pin)
        {
            auth = new AuthorizationIfActiveContractor(auth);
            // The PIN is compared only after the contractor has been found and confirmed active.
            auth = new AuthorizationWithPinNumber(auth, pin);
            return auth.Authorize(fiks, motonet);
        }

        internal Authorization.Models.Contractor ContractorDownloadInvoiceAuth(string fiks, string motonet)
        {
            auth = new AuthorizationIfActiveContractor(auth);
            auth = new AuthorizationDownloadInvoice(auth);
            return auth.Authorize(fiks, motonet);
        }
    }
}

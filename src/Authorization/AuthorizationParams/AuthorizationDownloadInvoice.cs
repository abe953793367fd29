/*
 * Decorator that runs the wrapped authorization first and then rejects, by throwing, any
 * contractor whose DownloadInvoice flag is false; otherwise it returns the same contractor
 * unchanged.
 */
using System;
using SelroTro.ProfiBiznesWS.Authorization.Models;

namespace SelroTro.ProfiBiznesWS.Authorization.AuthorizationParams
{
    public class AuthorizationDownloadInvoice : AuthorizationParams
    {
        public AuthorizationDownloadInvoice(Authorization auth) : base(auth)
        {
        }
    
        public override Contractor Authorize(string fiks, string motonet)
        {
            Contractor authorized = base.Authorize(fiks, motonet);
            // Wrapped checks run before this test, so their exceptions surface before this flag is
            // read.
            if(authorized.DownloadInvoice == false)
                throw new Exception($"Błąd autoryzacji, brak dostępu do pobierania dokumentów : : {fiks}|{motonet}");

            return authorized;
        }
    }
}

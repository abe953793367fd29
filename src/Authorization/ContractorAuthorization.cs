/*
 * Innermost authorization step: it asks the contractor service for a match and throws when none
 * exists, so every decorator wrapped around it receives a non-null contractor.
 */
using SelroTro.ProfiBiznesWS.Authorization.Models;
using System;
using SelroTro.ProfiBiznesWS.Authorization.Service;

namespace SelroTro.ProfiBiznesWS.Authorization
{
    public class ContractorAuthorization : Authorization
    {
        IContractorAuthService _contractorService;

        public ContractorAuthorization()
        {
            // The concrete database-backed service is created here rather than passed in.
            _contractorService = new ContractorAuthService();
        }

        public override Contractor Authorize(string fiksNumber, string motonetNumber)
        {
            Contractor contractor = _contractorService.GetContractor(fiksNumber, motonetNumber);
            // Null means the lookup found no matching row.
            if (contractor == null)
                throw new Exception($"Błąd autoryzacji użytkownika: : {fiksNumber}|{motonetNumber}");

            return contractor;
        }
    }
}

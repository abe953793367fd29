/*
 * Lookup used by ContractorAuthorization; an implementation returns null when no contractor
 * matches.
 */
namespace SelroTro.ProfiBiznesWS.Authorization.Service
{
    public interface IContractorAuthService
    {
        Models.Contractor GetContractor(string fiks, string motonet);
    }
}

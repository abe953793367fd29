/*
 * Base for the check decorators: it holds another Authorization and forwards Authorize to it, so
 * each subclass calls base.Authorize to get the contractor before testing its own condition.
 */
using SelroTro.ProfiBiznesWS.Authorization.Models;

namespace SelroTro.ProfiBiznesWS.Authorization.AuthorizationParams
{
    public class AuthorizationParams : ContractorAuthorization
    {
        private readonly Authorization auth;

        /// <summary>
        /// Protected, so only the decorator subclasses can create one around an existing chain.
        /// </summary>
        protected AuthorizationParams(Authorization auth)
        {
            this.auth = auth;
        }

        public override Contractor Authorize(string fiksNumber, string motonetNumber)
        {
            return auth.Authorize(fiksNumber, motonetNumber);
        }
    }
}

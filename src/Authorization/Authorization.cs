/*
 * Defines the single operation every authorization step implements: turn a fiks and motonet number
 * pair into a Contractor or throw.
 */
using SelroTro.ProfiBiznesWS.Authorization.Models;

namespace SelroTro.ProfiBiznesWS.Authorization
{
    public abstract class Authorization
    {
        public abstract Contractor Authorize(string fiksNumber, string motonetNumber);
    }
}

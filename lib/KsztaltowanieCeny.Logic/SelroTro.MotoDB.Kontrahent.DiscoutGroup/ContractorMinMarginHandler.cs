/*
 * Passes reads and edits of a contractor's minimum margins through to ContractorMinMarginSource,
 * turning Edit's loosely typed contractor ID into an int first.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using SelroTro.MotoDB.Kontrahent.Models;
using SelroTro.Ogolne.Abstractions.Slowniki;

namespace SelroTro.MotoDB.Kontrahent.DiscoutGroup
{
    public class ContractorMinMarginHandler : IEditContractorDiscout<ProfileMargin>
    {
        private readonly ContractorMinMarginSource _zrodlo;

        public ContractorMinMarginHandler(ContractorMinMarginSource zrodlo)
        {
            _zrodlo = zrodlo;
        }

        public List<ProfileMargin> GetAllProfileMargins(int contractorId)
        {
            return _zrodlo.GetAllProfileMargins(contractorId);
        }

        /// <summary>
        /// contractorId przychodzi z SOAP bez typu, jako węzły XML z numerem, albo jako liczba.
        /// </summary>
        public bool Edit(ProfileMargin item, object contractorId)
        {
            // Node values are joined before conversion, so nodes "1" and "2" give 12; any other
            // value goes to Convert.ToInt32, which gives 0 for null.
            return _zrodlo.Edit(item, Convert.ToInt32(contractorId is XmlNode[] wezly ? string.Concat(Array.ConvertAll(wezly, w => w.Value)) : contractorId));
        }
    }
}

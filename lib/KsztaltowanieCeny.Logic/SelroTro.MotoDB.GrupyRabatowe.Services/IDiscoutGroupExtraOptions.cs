/*
 * Contract for the contractor's "for all" option: listing positions with its state, setting it on
 * one position, and changing the profile of all flagged positions.
 */
using System.Collections.Generic;
using SelroTro.MotoDB.Kontrahent.Models;
using SelroTro.Ogolne.Slowniki.Models.DiscoutGroupsUnit;

namespace SelroTro.MotoDB.GrupyRabatowe.Services
{
    public interface IDiscoutGroupExtraOptions
    {
        List<ContractorDiscout> GetAllPositionsWithMarkedForAllOption(int contractorId);

        bool UpdateContractorForAllField(int contractorId, DiscoutGroupPosition position, int profileNo, bool isOn);

        void UpdateProfileNoForAllFields(int contractorId, int profileNo);
    }
}

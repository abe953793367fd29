/*
 * Declares saving discount values into profiles and assigning a profile number to a contractor.
 */
using System.Collections.Generic;

namespace SelroTro.MotoDB.Slowniki.GrupyRabatowe.Abstract
{
    public interface IDiscoutProfilesHandler
    {
        void EditContractorProfile(int profileNo, int contractorId);

        void SaveDiscoutsIntoProfiles(List<DiscoutGroupsUnit> units);
    }
}

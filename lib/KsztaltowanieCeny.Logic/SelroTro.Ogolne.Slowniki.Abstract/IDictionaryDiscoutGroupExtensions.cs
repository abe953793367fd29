/*
 * Declares dictionary operations keyed by a discount-group position and a position type. They read
 * a profile's values, remove an entry, and save a new entry from its parent's value, with the
 * extra data given either as named decimals or as one string.
 */
using System.Collections.Generic;
using SelroTro.Ogolne.Slowniki.Models;
using SelroTro.Ogolne.Slowniki.Models.DiscoutGroupsUnit;

namespace SelroTro.Ogolne.Slowniki.Abstract
{
    public interface IDictionaryDiscoutGroupExtensions
    {
        List<DiscoutGroupUnitName> GetValuesFrom_slowniki_grupy_rabatowe(int profileId);

        void RemoveDiscoutGroupFromDictionary(DiscoutGroupPosition position, DictionaryPositionType positionType);

        bool SaveNewBasedOnParentValue(Dictionary<string, decimal> values, DictionaryPositionType positionType, DiscoutGroupPosition position);

        bool SaveNewBasedOnParentValue(string additionalData, DictionaryPositionType positionType, DiscoutGroupPosition position);
    }
}

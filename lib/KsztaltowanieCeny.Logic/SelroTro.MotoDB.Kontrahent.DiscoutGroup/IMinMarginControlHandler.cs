/*
 * Contract for placing a contractor's dictionary position under minimum margin control and taking
 * it off.
 */
using SelroTro.Ogolne.Slowniki.Models.DiscoutGroupsUnit;

namespace SelroTro.MotoDB.Kontrahent.DiscoutGroup
{
    public interface IMinMarginControlHandler
    {
        bool InsertUpdateDiscoutPosition(int contractorId, DiscoutGroupPosition position);

        bool RemovePosition(int contractorId, DiscoutGroupPosition position);
    }
}

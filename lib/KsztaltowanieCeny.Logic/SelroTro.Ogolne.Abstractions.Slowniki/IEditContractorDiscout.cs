/*
 * Edits an item for a contractor given as an untyped id, reporting success.
 */
namespace SelroTro.Ogolne.Abstractions.Slowniki
{
    public interface IEditContractorDiscout<T>
    {
        bool Edit(T item, object contractorId);
    }
}

/*
 * Lets callers ask whether something is synchronized and synchronize it.
 */
namespace SelroTro.Ogolne.Abstractions
{
    public interface ISynchronized
    {
        bool IsSynchronized();

        void Synchronize();
    }
}

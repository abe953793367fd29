/*
 * Type with no members; the page query takes a list of them.
 */
namespace PBR.Integrations.BaseLinker.Common.Sort
{
    public class SortDescriptor
    {
    }
}

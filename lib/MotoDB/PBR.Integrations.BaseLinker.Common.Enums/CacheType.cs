/*
 * Enum with a single None member, taken by the page query.
 */
namespace PBR.Integrations.BaseLinker.Common.Enums
{
    public enum CacheType { None }
}

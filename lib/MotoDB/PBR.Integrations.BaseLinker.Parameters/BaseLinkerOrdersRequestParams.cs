/*
 * Declares a parameter type with no members, so its instances carry no data.
 */
namespace PBR.Integrations.BaseLinker.Parameters
{
    public class BaseLinkerOrdersRequestParams
    {
    }
}

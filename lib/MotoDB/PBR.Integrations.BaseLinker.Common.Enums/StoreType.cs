/*
 * Stock source; only AlternativeProviders changes how GetStocks reads stock.
 */
namespace PBR.Integrations.BaseLinker.Common.Enums
{
    public enum StoreType { Local, SelroTro, AlternativeProviders }
}

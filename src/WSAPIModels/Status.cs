/*
 * Lookup result codes; NoContent is the first member and so the default value.
 */
namespace SelroTro.ProfiBiznesWS.WSAPIModels
{
    public enum Status
    {
        NoContent,
        Ok,
        NotFound
    }
}

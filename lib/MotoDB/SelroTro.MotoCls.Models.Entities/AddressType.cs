/*
 * Chooses common or fakt_ columns on update, and is stored as an int.
 */
namespace SelroTro.MotoCls.Models.Entities
{
    public enum AddressType { Common, Invoice }
}

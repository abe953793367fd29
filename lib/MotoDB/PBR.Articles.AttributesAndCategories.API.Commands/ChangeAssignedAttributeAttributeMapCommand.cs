/*
 * Asks to set an article's attribute; the attribute id may be null.
 */
namespace PBR.Articles.AttributesAndCategories.API.Commands
{
    public class ChangeAssignedAttributeAttributeMapCommand { public int ArtId; public int? AttributeId; public ChangeAssignedAttributeAttributeMapCommand(int a, int? t) { ArtId = a; AttributeId = t; } }
}

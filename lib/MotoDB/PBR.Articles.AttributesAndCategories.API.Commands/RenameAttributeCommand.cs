/*
 * Gives an attribute id and the new name to store.
 */
namespace PBR.Articles.AttributesAndCategories.API.Commands
{
    public class RenameAttributeCommand { public int Id; public string Name; public RenameAttributeCommand(int i, string n) { Id = i; Name = n; } }
}

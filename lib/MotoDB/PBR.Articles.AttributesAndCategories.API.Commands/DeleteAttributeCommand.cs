/*
 * Identifies the attribute to delete by its id.
 */
namespace PBR.Articles.AttributesAndCategories.API.Commands
{
    public class DeleteAttributeCommand { public int Id; public DeleteAttributeCommand(int i) => Id = i; }
}

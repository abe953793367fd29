/*
 * Asks to move attribute Id into category CategoryId.
 */
namespace PBR.Articles.AttributesAndCategories.API.Commands
{
    public class ChangeCategoryIdAttributeCommand { public int Id, CategoryId; public ChangeCategoryIdAttributeCommand(int i, int k) { Id = i; CategoryId = k; } }
}

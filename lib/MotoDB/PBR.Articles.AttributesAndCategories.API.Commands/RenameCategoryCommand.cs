/*
 * Gives a category id and the new name to store.
 */
namespace PBR.Articles.AttributesAndCategories.API.Commands
{
    public class RenameCategoryCommand { public int Id; public string Name; public RenameCategoryCommand(int i, string n) { Id = i; Name = n; } }
}

/*
 * Identifies the category to delete by its id.
 */
namespace PBR.Articles.AttributesAndCategories.API.Commands
{
    public class DeleteCategoryCommand { public int Id; public DeleteCategoryCommand(int i) => Id = i; }
}

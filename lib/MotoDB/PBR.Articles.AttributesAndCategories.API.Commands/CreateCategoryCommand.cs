/*
 * Names a new category; the second constructor argument is ignored.
 */
namespace PBR.Articles.AttributesAndCategories.API.Commands
{
    public class CreateCategoryCommand { public string Name; public CreateCategoryCommand(string n, int? _) => Name = n; }
}

/*
 * Names a new attribute and its category; the third constructor argument is ignored.
 */
namespace PBR.Articles.AttributesAndCategories.API.Commands
{
    public class CreateAttributeCommand { public string Name; public int CategoryId; public CreateAttributeCommand(string n, int k, int? _) { Name = n; CategoryId = k; } }
}

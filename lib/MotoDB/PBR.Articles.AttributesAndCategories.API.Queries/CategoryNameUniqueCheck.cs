/*
 * Carries the category name whose existence the handler checks.
 */
namespace PBR.Articles.AttributesAndCategories.API.Queries
{
    public class CategoryNameUniqueCheck { public string Name; public CategoryNameUniqueCheck(string n) => Name = n; }
}

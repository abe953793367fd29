/*
 * Carries an attribute name to check and an optional category id.
 */
namespace PBR.Articles.AttributesAndCategories.API.Queries
{
    public class AttributeNameUniqueCheck { public string Name; public int? CategoryId; public AttributeNameUniqueCheck(string n, int? k) { Name = n; CategoryId = k; } }
}

/*
 * Returns true when some category already has the given name, compared case-insensitively. A true
 * result therefore means the name is taken, not that it is unique.
 */
using PBR.Articles.AttributesAndCategories.API.Queries;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace PBR.Articles.AttributesAndCategories.API.Handlers
{
    public class CategoryUniqueNameQueryHandler
    {
        public bool Handle(CategoryNameUniqueCheck q) => (bool)new SimpleConnectionHandler().ZwrocWartosc("select exists (select from kategoria where lower(nazwa) = lower(@p0))", q.Name);
    }
}

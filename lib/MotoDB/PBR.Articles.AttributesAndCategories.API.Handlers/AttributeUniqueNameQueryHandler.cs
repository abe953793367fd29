using PBR.Articles.AttributesAndCategories.API.Queries;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace PBR.Articles.AttributesAndCategories.API.Handlers
{
    public class AttributeUniqueNameQueryHandler
    {
        /// <summary>Czy nazwa (bez względu na wielkość liter) jest zajęta w kategorii, a bez niej - w którejkolwiek.</summary>
        public bool Handle(AttributeNameUniqueCheck q) =>
            (bool)new SimpleConnectionHandler().ZwrocWartosc("select exists (select from atrybut where lower(nazwa) = lower(@p0) and kat_id = coalesce(@p1, kat_id))", q.Name, q.CategoryId);
    }
}

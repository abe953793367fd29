/*
 * Creates, renames and deletes categories in kategoria with one statement each. Creation returns
 * the kat_id generated by the insert. The other two commands return nothing and affect no row for
 * an unknown id.
 */
using PBR.Articles.AttributesAndCategories.API.Commands;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace PBR.Articles.AttributesAndCategories.API.Handlers
{
    public class ArticleCategoryCommandHandler
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();
        public int Handle(CreateCategoryCommand c) => (int)_polaczenie.ZwrocWartosc("insert into kategoria (nazwa) values (@p0) returning kat_id", c.Name);
        public void Handle(RenameCategoryCommand c) => _polaczenie.WykonajPolecenie("update kategoria set nazwa = @p1 where kat_id = @p0", c.Id, c.Name);
        public void Handle(DeleteCategoryCommand c) => _polaczenie.WykonajPolecenie("delete from kategoria where kat_id = @p0", c.Id);
    }
}

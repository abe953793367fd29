/*
 * Carries out create, rename, recategorize and delete commands for attributes, each as one
 * statement on atrybut. All of them use a handler held for the object's lifetime. Create returns
 * the atr_id generated by the insert; the other commands affect no row when the id is unknown.
 */
using PBR.Articles.AttributesAndCategories.API.Commands;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace PBR.Articles.AttributesAndCategories.API.Handlers
{
    public class ArticleAttributeCommandHandler
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();
        public int Handle(CreateAttributeCommand c) => (int)_polaczenie.ZwrocWartosc("insert into atrybut (nazwa, kat_id) values (@p0, @p1) returning atr_id", c.Name, c.CategoryId);
        public void Handle(RenameAttributeCommand c) => _polaczenie.WykonajPolecenie("update atrybut set nazwa = @p1 where atr_id = @p0", c.Id, c.Name);
        public void Handle(ChangeCategoryIdAttributeCommand c) => _polaczenie.WykonajPolecenie("update atrybut set kat_id = @p1 where atr_id = @p0", c.Id, c.CategoryId);
        public void Handle(DeleteAttributeCommand c) => _polaczenie.WykonajPolecenie("delete from atrybut where atr_id = @p0", c.Id);
    }
}

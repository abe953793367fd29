/*
 * Sets an article's single attribute in artykul_atrybut. A new article gets a row inserted; for an
 * art_id already present, its atr_id is replaced, so each article keeps at most one attribute.
 */
using PBR.Articles.AttributesAndCategories.API.Commands;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace PBR.Articles.AttributesAndCategories.API.Handlers.Article
{
    public class ArticleToAtributeCommandHandler
    {
        public void Handle(ChangeAssignedAttributeAttributeMapCommand c) =>
            new SimpleConnectionHandler().WykonajPolecenie("insert into artykul_atrybut values (@p0, @p1) on conflict (art_id) do update set atr_id = @p1", c.ArtId, c.AttributeId);
    }
}

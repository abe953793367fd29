/*
 * Looks up one article by art_id and returns its prefix, index and name as a SimpleArticle. It
 * returns null when no row matches, and a null name stays null.
 */
using System.Linq;

namespace SelroTro.MotoDB.Articles.Commands
{
    public class ArticleDBCommands
    {
        public PBR.Integrations.BaseLinker.Common.Entities.SimpleArticle GetSimpleArticle(int artId) => new Utilities.ConnectionHandler.SimpleConnectionHandler().ZwrocTabele("select prefiks, " +
            "indeks, nazwa from artykul where art_id = @p0", artId).Select().Select(w => new PBR.Integrations.BaseLinker.Common.Entities.SimpleArticle { Prefix = (string)w[0], Index = (string)w[1],
            Name = w[2] as string }).FirstOrDefault();
    }
}

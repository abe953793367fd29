using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelroTro.MotoCls.Printer.Models;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB.Printer.Services.Source
{
    /// <summary>
    /// Etykiety z kodami kreskowymi czekające w tabeli etykieta_wydruk (status 'N') na zewnętrzny program drukujący.
    /// </summary>
    public class PrinterHandlerSource
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        /// <summary>Artykuły spośród podanych, które mają kod kreskowy.</summary>
        public List<PrintLabelArticle> GetBarcodesFromDB(int[] artIds)
        {
            return _polaczenie.ZwrocTabele("select distinct art_id from kod_kreskowy where art_id = any(@p0)", artIds).Rows.Cast<DataRow>()
                .Select(w => new PrintLabelArticle { ArticleId = (int)w[0] }).ToList();
        }

        /// <summary>Kolejkuje etykietę (pierwszy kod kreskowy) każdego artykułu zlecenia, który ma kod.</summary>
        public void SaveLabelForFuturePrint(PrintLabel label)
        {
            _polaczenie.WykonajPolecenie("insert into etykieta_wydruk (uzyt_id, art_id, kod) select @p0, k.art_id, min(k.kod) from unnest(@p1) with ordinality a(id, n) " +
                "join kod_kreskowy k on k.art_id = a.id group by a.n, k.art_id",
                label.Userid, label.Articles.Select(a => a.ArticleId).ToArray());
        }
    }
}

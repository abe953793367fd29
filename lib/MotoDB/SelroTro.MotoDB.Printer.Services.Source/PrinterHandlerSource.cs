/*
 * Queue of barcode labels kept in the database for an external printing program.
 * SaveLabelForFuturePrint adds one row per requested article that has a barcode. The printing side
 * reads the pending rows with GetAllLabelsForPrint, looks up each article with GetArticleDetails,
 * and afterwards deletes the rows with RemovePrintedLabels for the same user and articles.
 */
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
        public List<BarcodeResult> GetBarcodesFromDB(int[] artIds)
        {
            // Articles without a barcode are left out, and an article with several codes appears
            // once per code, sorted by article and then code.
            return _polaczenie.ZwrocTabele("select art_id, kod from kod_kreskowy where art_id = any(@p0) order by 1, 2", artIds).Rows.Cast<DataRow>()
                .Select(w => new BarcodeResult { ArticleId = (int)w[0], Barcode = (string)w[1] }).ToList();
        }

        /// <summary>Kolejkuje etykietę (pierwszy kod kreskowy) każdego artykułu zlecenia, który ma kod.</summary>
        public void SaveLabelForFuturePrint(PrintLabel label)
        {
            // With ordinality numbers each array element, so grouping by position keeps repeats:
            // an article listed twice queues two labels, each with its smallest code.
            _polaczenie.WykonajPolecenie("insert into etykieta_wydruk (uzyt_id, art_id, kod) select @p0, k.art_id, min(k.kod) from unnest(@p1) with ordinality a(id, n) " +
                "join kod_kreskowy k on k.art_id = a.id group by a.n, k.art_id",
                label.Userid, label.Articles.Select(a => a.ArticleId).ToArray());
        }

        #region WSInne
        /// <summary>
        /// Only status 'N' rows are read, oldest first by etyk_id.
        /// </summary>
        public List<PrintLabelView> GetAllLabelsForPrint() => _polaczenie.ZwrocTabele("select uzyt_id, art_id, kod from etykieta_wydruk where status = 'N' order by etyk_id")
            .Rows.Cast<DataRow>().Select(w => new PrintLabelView { UserId = (int)w[0], ArticleId = (int)w[1], Barcode = (string)w[2] }).ToList();

        /// <summary>
        /// Returns null when no article matches; the article is shown as prefiks.indeks and the
        /// name may be null.
        /// </summary>
        public PrintArticleDAO GetArticleDetails(int articleId) => _polaczenie.ZwrocTabele("select prefiks || '.' || indeks, nazwa, cena_zbytu from artykul where art_id = @p0", articleId)
            .Rows.Cast<DataRow>().Select(w => new PrintArticleDAO { Article = (string)w[0], Name = w[1] as string, Price = (decimal)w[2] }).FirstOrDefault();

        /// <summary>
        /// Removes every row of that user for those articles whatever its status, including an
        /// article queued twice.
        /// </summary>
        public void RemovePrintedLabels(PrintLabel l) => _polaczenie.WykonajPolecenie("delete from etykieta_wydruk where uzyt_id = @p0 and art_id = any(@p1)", l.Userid, l.Articles.Select(a => a.ArticleId).ToArray());
        #endregion
    }
}

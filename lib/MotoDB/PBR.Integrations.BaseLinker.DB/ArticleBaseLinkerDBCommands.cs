/*
 * Maintains the artykul_baselinker link table between articles and BaseLinker products. Every read
 * goes through Wczytaj, which joins artykul so only existing articles appear, appends the caller's
 * where clause, and maps null product and parent ids back to 0; writes store 0 ids and empty SKUs
 * as null, so the two sides round-trip.
 */
using System.Collections.Generic;
using System.Linq;
using PBR.Integrations.BaseLinker.Common.Entities;

namespace PBR.Integrations.BaseLinker.DB
{
    /// <summary>Artykuły w BaseLinkerze (artykul_baselinker): produkt, wariant produktu parent_id, SKU, stany (JSON); Clear odłącza od produktu.</summary>
    public class ArticleBaseLinkerDBCommands
    {
        private readonly SelroTro.MotoDB.Utilities.ConnectionHandler.SimpleConnectionHandler _polaczenie = new SelroTro.MotoDB.Utilities.ConnectionHandler.SimpleConnectionHandler();

        public ArticleBaseLinker[] GetAllArticlesConnectedWithBaseLinker() => Wczytaj<ArticleBaseLinker>("product_id > 0").ToArray();
        /// <summary>
        /// The comparison is true only for a non-null, non-empty SKU.
        /// </summary>
        public ArticleBaseLinker[] GetAllBaseLinkerArticlesWithSKU() => Wczytaj<ArticleBaseLinker>("sku > ''").ToArray();
        public List<ArticleBaseLinker> GetArticle_BaseLinkerCommand() => Wczytaj<ArticleBaseLinker>("true");
        /// <summary>
        /// Pages are zero-based: page 2 of size 50 skips 100 rows and returns rows 101 to 150; a
        /// null search text makes the pattern match every row.
        /// </summary>
        public List<ArticleBaseLinker> GetArticle_BaseLinkerPageCommand(Common.Search.ArticleBaseLinkerSearchCriteria s, int strona, int ile, List<Common.Sort.SortDescriptor> x, Common.Enums.CacheType c) =>
            Wczytaj<ArticleBaseLinker>("concat(sku, ' ', prefiks, '.', indeks, ' ', nazwa) ilike concat('%', @p0, '%') order by art_id offset @p1 * @p2 limit @p2", s?.Text, strona, ile);
        /// <summary>
        /// Counts by loading every joined row into memory.
        /// </summary>
        public int GetArticle_BaseLinkerCountCommand() => Wczytaj<ArticleBaseLinker>("true").Count;
        public int DeleteArticle_BaseLinkerCommand(int artId) => _polaczenie.WykonajPolecenie("delete from artykul_baselinker where art_id = @p0", artId);
        /// <summary>
        /// Inserts a new link or, on an existing art_id, overwrites it only when update is true;
        /// with false the existing row stays unchanged.
        /// </summary>
        public int InsertOrUpdateArticle_BaseLinkerCommand(ArticleBaseLinkerBase p, bool update) => _polaczenie.WykonajPolecenie("insert into artykul_baselinker values (@p0, nullif(@p1, 0), nullif(@p2, 0), " +
            "nullif(@p3, '')) on conflict (art_id) do update set product_id = excluded.product_id, parent_id = excluded.parent_id, sku = excluded.sku where @p4", p.ArticleId, p.ProductId, p.ParentId, p.Sku, update);
        public ArticleBaseLinkerBase GetSingleArticle_BaseLinkerCommand(int artId) => Wczytaj<ArticleBaseLinkerBase>("art_id = @p0", artId).FirstOrDefault();
        public ArticleBaseLinkerBase GetSingleArticleBySKU_BaseLinkerCommand(string sku) => Wczytaj<ArticleBaseLinkerBase>("sku = @p0", sku).FirstOrDefault();
        public string GetSingleArticleStockConfig_BaseLinkerCommand(int artId) => _polaczenie.ZwrocWartosc("select stock_config from artykul_baselinker where art_id = @p0", artId) as string;
        /// <summary>
        /// Inserts only when art_id exists in artykul, otherwise nothing is written; an existing
        /// link keeps its product data and gets the new stock_config.
        /// </summary>
        public int SetSingleArticleStockConfig_BaseLinkerCommand(int artId, string json) => _polaczenie.WykonajPolecenie("insert into artykul_baselinker (art_id, stock_config) select art_id, @p1 " +
            "from artykul where art_id = @p0 on conflict (art_id) do update set stock_config = @p1", artId, json);
        /// <summary>
        /// Keeps the SKU and stock_config, so the article can still be found by SKU.
        /// </summary>
        public int ClearArticle_BaseLinkerCommand(ArticleBaseLinkerBase p) => _polaczenie.WykonajPolecenie("update artykul_baselinker set product_id = null, parent_id = null where art_id = @p0", p.ArticleId);
        public List<string> GetBaseLinkerProductsIds(int strona, int ile) => _polaczenie.ZwrocWiersze("select distinct product_id from artykul_baselinker where product_id > 0 order by 1 offset @p0 * @p1 limit @p1", strona, ile).ToList();
        /// <summary>
        /// Matches on parent_id too, so variants of each listed product come back with it.
        /// </summary>
        public ArticleBaseLinker[] GetBaseLinkerArticlesForGivenProducts(int[] productsIds) => Wczytaj<ArticleBaseLinker>("product_id = any(@p0) or parent_id = any(@p0)", productsIds).ToArray();

        private List<T> Wczytaj<T>(string warunek, params object[] p) where T : ArticleBaseLinkerBase, new() => _polaczenie.ZwrocTabele("select art_id, product_id, parent_id, sku from artykul_baselinker " +
            "join artykul using (art_id) where " + warunek, p).Select().Select(w => new T { ArticleId = (int)w[0], ProductId = w[1] as int? ?? 0, ParentId = w[2] as int? ?? 0, Sku = w[3] as string }).ToList();
    }
}

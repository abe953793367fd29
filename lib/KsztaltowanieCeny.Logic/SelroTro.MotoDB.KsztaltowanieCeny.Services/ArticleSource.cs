/*
 * Reads articles from artykul for price shaping, filtered by prefix, warehouse stock or
 * grupa_notowan group, along with their prices, purchase prices and stock, which reads 0 when the
 * article has no row in the warehouse. Every ArticleDTO list goes through Wybierz with a condition
 * fragment and its ordered parameters.
 */
using SelroTro.MotoDB.Exports.Accounting.Jpk;
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.Ogolne.Dto.KsztaltowanieCeny;

namespace SelroTro.MotoDB.KsztaltowanieCeny.Services
{
    /// <summary>Pusty prefiks - wszystkie; position - nazwa grupy notowań.</summary>
    public class ArticleSource
    {
        /// <summary>
        /// Grupa is left open: callers append the name parameter and a closing parenthesis.
        /// </summary>
        private const string Prefiks = "coalesce(@p0, '') in ('', prefiks)", Grupa = "art_id in (select art_id from grupa_notowan where nazwa = ";
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();
        public ArticleDTO[] GetArticles(FiltersDTO filters) => Wybierz(Prefiks, filters.Prefix);
        /// <summary>
        /// Any stock row in that warehouse counts, including one with zero stock.
        /// </summary>
        public ArticleDTO[] GetAllArticles(int warehouseID) => Wybierz("art_id in (select art_id from stan_magazynowy where nr_mag = @p0)", warehouseID);
        /// <summary>
        /// A null articleIds keeps the whole group; an empty array keeps none.
        /// </summary>
        public ArticleDTO[] GetAssignedArticles(string position, int[] articleIds) => Wybierz(Grupa + "@p0) and coalesce(art_id = any(@p1::int[]), true)", position, articleIds);
        /// <summary>
        /// Excludes articles in any grupa_notowan group, whatever its name.
        /// </summary>
        public ArticleDTO[] GetNotAssignedArticles(FiltersDTO filters) => Wybierz(Prefiks + " and art_id not in (select art_id from grupa_notowan)", filters.Prefix);
        /// <summary>Z pozycją tylko artykuły jej grupy.</summary>
        public PriceDTO[] GetArticles(int[] articleId, int warehouseID, string position) => MapowanieWierszy.Lista<PriceDTO>(_polaczenie.ZwrocTabele("select a.art_id as articleid, cena_zbytu as price, cena_zakupu as purchaseprice, " +
            "coalesce(stan, 0) as stock from artykul a left join stan_magazynowy s on s.art_id = a.art_id and nr_mag = @p1 where a.art_id = any(@p0) and (coalesce(@p2, '') = '' or a." + Grupa + "@p2)) order by 1",
            articleId, warehouseID, position)).ToArray();
        /// <summary>
        /// The inner join drops articles whose rot_id matches no rotation.
        /// </summary>
        public string[] GetAllArticlesRotations() => _polaczenie.ZwrocWiersze("select art_id, rot_id, r.nazwa from artykul join rotacja r using (rot_id) order by 1");
        private ArticleDTO[] Wybierz(string warunek, params object[] p) => MapowanieWierszy.Lista<ArticleDTO>(_polaczenie.ZwrocTabele(
            "select art_id as articleid, prefiks as prefix, indeks as index, nazwa as name, cena_zbytu as price from artykul where " + warunek + " order by prefiks, indeks", p)).ToArray();
    }
}

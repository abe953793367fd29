using System.Linq;
using SelroTro.MotoDB.Exports.Accounting.Jpk;
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.Ogolne.Dto.KsztaltowanieCeny;

namespace SelroTro.MotoDB.KsztaltowanieCeny.Services
{
    /// <summary>
    /// Artykuły kształtowania cen i ich przypisanie do grup notowań (grupa_notowan; pozycja - nazwa grupy).
    /// </summary>
    public class ArticleSource
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();
        /// <summary>
        /// Artykuły prefiksu filtra (pusty - wszystkie).
        /// </summary>
        public ArticleDTO[] GetArticles(FiltersDTO filters) => Wybierz("coalesce(@p0, '') in ('', prefiks)", filters.Prefix);
        /// <summary>
        /// Artykuły ze stanem w magazynie (stan_magazynowy.nr_mag).
        /// </summary>
        public ArticleDTO[] GetAllArticles(int warehouseID) => Wybierz("art_id in (select art_id from stan_magazynowy where nr_mag = @p0)", warehouseID);
        /// <summary>
        /// Artykuły grupy notowań (articleIds: null - wszystkie).
        /// </summary>
        public ArticleDTO[] GetAssignedArticles(string position, int[] articleIds) => Wybierz("art_id in (select art_id from grupa_notowan where nazwa = @p0) and (@p1::int[] is null or art_id = any(@p1::int[]))", position, articleIds);
        public ArticleDTO[] GetNotAssignedArticles(FiltersDTO filters) => Wybierz("coalesce(@p0, '') in ('', prefiks) and art_id not in (select art_id from grupa_notowan)", filters.Prefix);
        /// <summary>
        /// Ceny i stan w magazynie podanych artykułów, z pozycją (niepustą) - tylko tych z grupy notowań position.
        /// </summary>
        public PriceDTO[] GetArticles(int[] articleId, int warehouseID, string position) => MapowanieWierszy.Lista<PriceDTO>(_polaczenie.ZwrocTabele("select a.art_id as articleid, a.cena_zbytu as price, " +
            "a.cena_zakupu as purchaseprice, coalesce(s.stan, 0) as stock from artykul a left join stan_magazynowy s on s.art_id = a.art_id and s.nr_mag = @p1 where a.art_id = any(@p0) " +
            "and (coalesce(@p2, '') = '' or a.art_id in (select art_id from grupa_notowan where nazwa = @p2)) order by 1", articleId, warehouseID, position)).ToArray();
        /// <summary>
        /// Rotacje artykułów: art_id|rot_id|nazwa.
        /// </summary>
        public string[] GetAllArticlesRotations() => _polaczenie.ZwrocWiersze("select a.art_id, rot_id, r.nazwa from artykul a join rotacja r using (rot_id) order by 1");
        private ArticleDTO[] Wybierz(string warunek, params object[] p) => MapowanieWierszy.Lista<ArticleDTO>(_polaczenie.ZwrocTabele(
            "select art_id as articleid, prefiks as prefix, indeks as index, nazwa as name, cena_zbytu as price from artykul where " + warunek + " order by prefiks, indeks", p)).ToArray();
    }
}

/*
 * Answers three article queries with one shared SQL search over articles, left-joined to their
 * attribute and category. Each Handle fills only the parameters it needs, and the rest stay null,
 * which turns their conditions off. Rows are ordered by article id and mapped onto the projection
 * type the caller asks for.
 */
using System.Collections.Generic;
using PBR.Articles.AttributesAndCategories.API.Queries;
using PBR.Articles.AttributesAndCategories.Domain.Projections;
using SelroTro.MotoDB.Exports.Accounting.Jpk;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace PBR.Articles.AttributesAndCategories.API.Handlers.Article
{
    /// <summary>Artykuły: prefiks (pusty - wszystkie), początek indeksu, fragment nazwy, kategorie i atrybuty (brak - wszystkie), z atrybutem lub bez (null - wszystkie).</summary>
    public class ArticleQueryHandler
    {
        /// <summary>
        /// i and n are cast to text so that null parameters still type-check. concat turns a null
        /// into an empty string, so a null index matches every non-null indeks and a null name
        /// matches every row. concat(a.nazwa, '') also lets articles with a null name pass.
        /// </summary>
        private static List<T> Q<T>(string p, string i, string n, int[] k = null, int[] a = null, bool? z = null) where T : new() => MapowanieWierszy.Lista<T>(new SimpleConnectionHandler().ZwrocTabele(
            "select art_id id, prefiks prefix, indeks \"index\", a.nazwa name, atr_id attributeid, t.nazwa attributename, kat_id categoryid, k.nazwa categoryname from artykul a " +
            "left join artykul_atrybut using (art_id) left join atrybut t using (atr_id) left join kategoria k using (kat_id) where coalesce(@p0, '') in ('', prefiks) " +
            "and indeks ilike concat(@p1::text, '%') and concat(a.nazwa, '') ilike concat('%', @p2::text, '%') and (array_length(@p3::int[], 1) is null or kat_id = any(@p3)) " +
            "and (array_length(@p4::int[], 1) is null or atr_id = any(@p4)) and coalesce(@p5, atr_id is not null) = (atr_id is not null) order by 1", p, i, n, k, a, z));
        /// <summary>
        /// Only the prefix and z false are set, so this returns the articles of that prefix that
        /// have no attribute.
        /// </summary>
        public List<ArticleProjection> Handle(ReadNotLinkedArticlesQuery q) => Q<ArticleProjection>(q.Prefix, null, null, z: false);
        public List<ArticleProjection> Handle(ReadFilteredArticlesQuery q) => Q<ArticleProjection>(q.Filter.Prefix, q.Filter.Index, q.Filter.Name);
        public List<ArticleProjectionExtended> Handle(ReadExtendedArticlesFilteredQuery q) => Q<ArticleProjectionExtended>(q.Prefix, q.Index, q.Name, q.CategoriesIds, q.AttributesIds, q.Assigned);
    }
}
